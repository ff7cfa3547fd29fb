/*
 * Carries a user's Id, the new e-mail address and the token for confirming a change of address;
 * all three are required.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs
{
    public class ConfirmationNewEmailDto : BaseDto
    {
        [Required]
        public string UserId { get; set; } = "";
        [Required]
        public string NewEmail { get; set; } = "";
        [Required]
        public string Token { get; set; } = "";
    }
}
