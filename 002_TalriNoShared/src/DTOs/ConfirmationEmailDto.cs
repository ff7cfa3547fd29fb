using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs
{
    public class ConfirmationEmailDto : BaseDto
    {
        [Required]
        public string UserId { get; set; } = "";
        /// <summary>
        /// The token from the e-mailed link, decoded from Base64Url.
        /// </summary>
        [Required]
        public string Token { get; set; } = "";
    }
}
