/*
 * Holds the sign-in form's user name and password, both required; DataType.Password marks the
 * password as a password field.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs
{
    public class LoginAccountDto : BaseDto
    {
        [Required]
        public string UserName { get; set; } = "";
        [Required]
        [DataType(DataType.Password)]
        public string Password { get; set; } = "";
    }
}
