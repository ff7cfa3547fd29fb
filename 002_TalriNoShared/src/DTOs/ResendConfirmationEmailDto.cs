/*
 * Names one user, by user name or email, for a resent confirmation email.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs
{
    public class ResendConfirmationEmailDto : BaseDto
    {
        [Required]
        public string? UserNameOrEmail { get; set; }
    }
}
