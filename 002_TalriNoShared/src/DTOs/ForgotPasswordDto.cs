/*
 * One required field that may hold either the user name or the e-mail address.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs
{
    public class ForgotPasswordDto : BaseDto
    {
        [Required]
        public string UserNameOrEmail { get; set; } = "";
    }
}
