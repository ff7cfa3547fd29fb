/*
 * Carries a document's new name and public flag with its Id, ConcurrencyCheck and trip Id. The
 * constructor copies from the document, and ClientValidate rejects a blank name.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class DocumentUpdateDto : BaseDto
    {
        public DocumentUpdateDto()
        {
        }

        /// <summary>
        /// TripId comes from the caller, not from the document.
        /// </summary>
        public DocumentUpdateDto(Document document, int tripId)
        {
            Id = document.Id;
            ConcurrencyCheck = document.ConcurrencyCheck;
            TripId = tripId;
            Name = document.Name;
            IsPublic = document.IsPublic;
        }

        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        public int TripId { get; set; }
        [Required]
        public string Name { get; set; } = "";
        public bool IsPublic { get; set; }

        /// <summary>
        /// Name must not be empty.
        /// </summary>
        public List<ValidationMessage> ClientValidate()
        {
            List<ValidationMessage> result = new List<ValidationMessage>();
            // Whitespace counts as empty: "  " gives one message, "Map.pdf" gives none.
            if (string.IsNullOrWhiteSpace(this.Name))
            {
                result.Add(new ValidationMessage("Fill in the Name!"));
            }
            return result;
        }
    }
}
