/*
 * Carries an edited comment's title, description and public flag with its Id and ConcurrencyCheck.
 * The copying constructor takes every field from the comment, and ClientValidate rejects a blank
 * title before sending.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class CommentUpdateDto : BaseDto
    {
        public CommentUpdateDto()
        {
        }

        public CommentUpdateDto(Comment comment)
        {
            Id = comment.Id;
            // Copied as read, so it goes back with the edit.
            ConcurrencyCheck = comment.ConcurrencyCheck;
            Title = comment.Title;
            Description = comment.Description;
            IsPublic = comment.IsPublic;
        }

        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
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
            // Whitespace counts as empty: "  " gives one message, "Day one" gives none.
            if (string.IsNullOrWhiteSpace(this.Title))
            {
                result.Add(new ValidationMessage("Fill in the Title!"));
            }
            return result;
        }
    }
}
