/*
 * Carries a password reset: the user Id and the token as required text, plus the new password.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs
{
    public class ResetPasswordDto : BaseDto
    {
        [Required]
        [DataType(DataType.Text)]
        public string? UserId { get; set; }

        [Required]
        [DataType(DataType.Text)]
        public string? Token { get; set; }

        /// <summary>
        /// Defaults to empty, which [Required] rejects, so a value must be set.
        /// </summary>
        [Required]
        [DataType(DataType.Password)]
        public string NewPassword { get; set; } = string.Empty;
    }
}
