/*
 * Identity user with an enabled flag, true by default, and an optional nickname for display.
 */
using Microsoft.AspNetCore.Identity;

namespace TalriNo.Shared.Models
{
	public class ApplicationUser : IdentityUser
	{
		public bool Enabled { get; set; } = true;

		public string NickName { get; set; }

		public string PublicUserName { 
			get {
				// A null or empty nickname counts as unset, so UserName is shown instead.
				if (string.IsNullOrEmpty(NickName)) {
					return UserName;
				}
				else {
					return NickName;
				}
			}
		}
	}
}
