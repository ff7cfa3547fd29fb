using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class CommentMoveToPositionDto : BaseDto
    {
        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        /// <summary>
        /// Index among the trip's comments; past the end appends.
        /// </summary>
        [Required]
        public int Order { get; set; }
    }
}
