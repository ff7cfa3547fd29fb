/*
 * Holds what the form sends to create a checklist, for a trip or as a template depending on
 * TripId, with its type, name and flags. Only the name is checked on the client.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class CheckListInsertDto : BaseDto
    {
        [Required]
        public enmCheckListType CheckListType { get; set; }
        [Required]
        public string Name { get; set; } = "";
        public string? Description { get; set; }
        /// <summary>
        /// IsPublic, UseQuantity and UseWeight default to false.
        /// </summary>
        public bool IsPublic { get; set; }
        public bool UseQuantity { get; set; }
        public bool UseWeight { get; set; }
        /// <summary>
        /// Set for a trip's checklist, null for a template.
        /// </summary>
        public int? TripId { get; set; }

        /// <summary>
        /// Name must not be empty.
        /// </summary>
        public List<ValidationMessage> ClientValidate()
        {
            List<ValidationMessage> result = new List<ValidationMessage>();
            // A null, empty or whitespace-only Name yields the single message; any other name
            // yields an empty list.
            if (string.IsNullOrWhiteSpace(this.Name))
            {
                result.Add(new ValidationMessage("Fill in the Name!"));
            }
            return result;
        }
    }
}
