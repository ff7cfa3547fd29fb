using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class DayInsert : BaseDto
    {
        [Required]
        public int TripId { get; set; }
        /// <summary>
        /// Index the new day takes; Days.Count appends.
        /// </summary>
        [Required]
        public int Order { get; set; }
        public bool RouteToPreviousDay { get; set; }
    }
}
