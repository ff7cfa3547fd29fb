/*
 * Batches edits to a trip's or POI's photo gallery. Each item names a photo by file Guid and can
 * flag it as deleted or change its description.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs
{
    public class PhotoGalleryUpdateDto : BaseDto
    {
        public int? TripId { get; set; }
        public int? PoiId { get; set; }
        public List<PhotoGalleryUpdateItemDto> Items { get; set; }

        public PhotoGalleryUpdateDto()
        {
            // Starts with an empty list, so callers can add items without a null check.
            Items = new List<PhotoGalleryUpdateItemDto>();
        }

        public List<ValidationMessage> ClientValidate()
        {
            return new List<ValidationMessage>();
        }
    }

    public class PhotoGalleryUpdateItemDto
    {
        public string FileGuid { get; set; } = string.Empty;
        public byte[]? ConcurrencyCheck { get; set; }
        public bool IsDeleted { get; set; }
        public string? Description { get; set; }
    }
}
