/*
 * Moves a POI, given by Id and optional row version, to a day; DayId is nullable.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs
{
    public class PoiMoveToDay : BaseDto
    {
        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        public int? DayId { get; set; }

    }
}
