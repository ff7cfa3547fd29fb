using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class CheckListMoveToPositionDto : BaseDto
    {
        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        [Required]
        public int TripId { get; set; }
        /// <summary>
        /// Index among the trip's checklists; past the end appends.
        /// </summary>
        [Required]
        public int Order { get; set; }
    }
}
