/*
 * Carries a checklist group's new Name together with its Id and ConcurrencyCheck. The copying
 * constructor fills all three from the group being edited, and ClientValidate lets the form stop
 * an empty name before it is sent.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class CheckListGroupUpdateDto : BaseDto
    {
        public CheckListGroupUpdateDto()
        {
        }

        public CheckListGroupUpdateDto(CheckListGroup checkListGroup)
        {
            Id = checkListGroup.Id;
            // Copied as it was read, so it goes back to the server with the edit.
            ConcurrencyCheck = checkListGroup.ConcurrencyCheck;
            Name = checkListGroup.Name;
        }

        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        [Required]
        public string Name { get; set; } = "";

        /// <summary>
        /// Name must not be empty.
        /// </summary>
        public List<ValidationMessage> ClientValidate()
        {
            List<ValidationMessage> result = new List<ValidationMessage>();
            // Whitespace counts as empty: "  " gives one message, "a" gives none.
            if (string.IsNullOrWhiteSpace(this.Name))
            {
                result.Add(new ValidationMessage("Fill in the Name!"));
            }
            return result;
        }
    }
}
