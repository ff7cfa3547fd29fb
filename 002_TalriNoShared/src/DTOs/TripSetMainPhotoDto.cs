using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class TripSetMainPhotoDto : BaseDto
    {
        [Required]
        public int TripId { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        /// <summary>
        /// FileGuid of the photo; null clears the main photo.
        /// </summary>
        public string? MainPhotoGuid { get; set; }
    }
}
