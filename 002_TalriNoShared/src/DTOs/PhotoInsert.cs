/*
 * Carries a new photo's raw bytes and its Order position for a trip or POI. ClientValidate returns
 * an empty list on every call.
 */
namespace TalriNo.Shared.DTOs
{
    public class PhotoInsert : BaseDto
    {
        public int? TripId { get; set; }
        public int? PoiId { get; set; }
        public byte[] Data { get; set; }
        public int Order { get; set; }

        public List<ValidationMessage> ClientValidate()
        {
            return new List<ValidationMessage>();
        }
    }
}
