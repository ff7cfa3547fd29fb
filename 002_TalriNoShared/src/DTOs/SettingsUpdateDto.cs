/*
 * Carries the one field this form changes, the required NickName.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs
{
    public class SettingsUpdateDto : BaseDto
    {
        [Required]
        public string NickName { get; set; } = "";
    }
}
