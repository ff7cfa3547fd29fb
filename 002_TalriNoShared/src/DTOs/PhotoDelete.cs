/*
 * Names a photo to delete by its file Guid, with optional trip or POI ids.
 */
namespace TalriNo.Shared.DTOs
{
    public class PhotoDelete : BaseDto
    {
        public string FileGuid { get; set; }
        public int? TripId { get; set; }
        public int? PoiId { get; set; }

        public List<ValidationMessage> ClientValidate()
        {
            return new List<ValidationMessage>();
        }
    }
}
