/*
 * Holds a password change: the old password, the new one and its repetition, which [Compare]
 * requires to equal NewPassword; all three are required.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs
{
    public class PasswordUpdateDto : BaseDto
    {
        [Required]
        [DataType(DataType.Password)]
        public string OldPassword { get; set; } = "";
        [Required]
        [DataType(DataType.Password)]
        public string NewPassword { get; set; } = "";
        [Required]
        [DataType(DataType.Password)]
        [Compare(nameof(NewPassword))]
        public string ConfirmPassword { get; set; } = "";
    }
}
