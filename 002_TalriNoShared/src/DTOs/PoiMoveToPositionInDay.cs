/*
 * Sets a POI's required Order value, identifying the POI by Id with an optional row version.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs
{
    public class PoiMoveToPositionInDay : BaseDto
    {
        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        [Required]
        public int Order { get; set; }

    }
}
