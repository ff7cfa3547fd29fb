/*
 * Holds the sign-up form. Data annotations check it: every field is required, Email must look like
 * an address, and ConfirmPassword must equal Password.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs
{
    public class CreateAccountDto : BaseDto
    {
        [Required]
        public string UserName { get; set; } = "";
        [Required]
        [EmailAddress]
        public string Email { get; set; } = "";
        [Required]
        [DataType(DataType.Password)]
        public string Password { get; set; } = "";
        /// <summary>
        /// [Compare] fails validation when this differs from Password.
        /// </summary>
        [Required]
        [DataType(DataType.Password)]
        [Compare(nameof(Password))]
        public string ConfirmPassword { get; set; } = "";
    }
}
