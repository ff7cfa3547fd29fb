/*
 * Asks to move a day, named by Id and ConcurrencyCheck, to a new index among its trip's days.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class DayMoveToPosition : BaseDto
    {
        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        /// <summary>
        /// Index among the trip's days.
        /// </summary>
        [Required]
        public int Order { get; set; }
    }
}
