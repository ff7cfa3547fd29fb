/*
 * Carries an edited checklist's name, description, public flag and the switches for quantity and
 * weight columns, with its Id and ConcurrencyCheck. The copying constructor fills each field from
 * the checklist, and ClientValidate only checks that the name is not blank.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class CheckListUpdateDto : BaseDto
    {
        public CheckListUpdateDto()
        {
        }

        public CheckListUpdateDto(CheckList checkList)
        {
            Id = checkList.Id;
            // Copied as read, so the update goes back with the token of the version it edits.
            ConcurrencyCheck = checkList.ConcurrencyCheck;
            Name = checkList.Name;
            Description = checkList.Description;
            UseQuantity = checkList.UseQuantity;
            UseWeight = checkList.UseWeight;
            IsPublic = checkList.IsPublic;
        }

        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        [Required]
        public string Name { get; set; } = "";
        /// <summary>
        /// Description may be null; only Name is required.
        /// </summary>
        public string? Description { get; set; }
        public bool UseQuantity { get; set; }
        public bool UseWeight { get; set; }
        public bool IsPublic { get; set; }

        /// <summary>
        /// Name must not be empty.
        /// </summary>
        public List<ValidationMessage> ClientValidate()
        {
            List<ValidationMessage> result = new List<ValidationMessage>();
            // Whitespace counts as empty: "  " gives one message, "Packing" gives none.
            if (string.IsNullOrWhiteSpace(this.Name))
            {
                result.Add(new ValidationMessage("Fill in the Name!"));
            }
            return result;
        }
    }
}
