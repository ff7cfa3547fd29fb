/*
 * Asks for a copy of a POI for a trip, optionally into a given day. Photos and description are
 * copied only when their flags, false by default, are set.
 */
using System.Collections.Generic;

namespace TalriNo.Shared.DTOs
{
    public class PoiCopyDto : BaseDto
    {
        public int TripId { get; set; }
        public int PoiId { get; set; }
        public int? DayId { get; set; }
        public bool CopyPhotos { get; set; } = false;
        public bool CopyDescription { get; set; } = false;

        public List<ValidationMessage> ClientValidate()
        {
            return new List<ValidationMessage>();
        }
    }
}
