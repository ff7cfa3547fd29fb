/*
 * Holds a new comment for a trip: required TripId and Title, optional Description and a public
 * flag. ClientValidate checks only the title.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class CommentInsertDto : BaseDto
    {
        [Required]
        public int TripId { get; set; }
        [Required]
        public string Title { get; set; } = "";
        public string? Description { get; set; }
        public bool IsPublic { get; set; }

        /// <summary>
        /// Title must not be empty.
        /// </summary>
        public List<ValidationMessage> ClientValidate()
        {
            List<ValidationMessage> result = new List<ValidationMessage>();
            // Null, empty or whitespace-only Title gives the one message; otherwise the list is
            // empty.
            if (string.IsNullOrWhiteSpace(this.Title))
            {
                result.Add(new ValidationMessage("Fill in the Title!"));
            }
            return result;
        }
    }
}
