using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class PoiUpdate : BaseDto, IGPS
    {
        public PoiUpdate()
        {
        }

        /// <summary>
        /// Copies the editable fields from an existing Poi. This class has no route transport type,
        /// so none is copied.
        /// </summary>
        public PoiUpdate(Poi poi)
        {
            Id = poi.Id;
            // Copied so the update carries the version it was loaded with.
            ConcurrencyCheck = poi.ConcurrencyCheck;
            Title = poi.Title;
            Description = poi.Description;
            Latitude = poi.Latitude;
            Longitude = poi.Longitude;
            Time = poi.Time;
            PoiType = poi.PoiType;
            RouteType = poi.RouteType;
            Geometry = poi.Geometry;
            RemovePoiFromTripOverview = poi.RemovePoiFromTripOverview;
        }

        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }

        [Required]
        public string Title { get; set; } = "";
        public string? Description { get; set; }
        /// <summary>
        /// Non-nullable here, unlike in PoiInsert; unset values are 0.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public TimeOnly? Time { get; set; }
        [Required]
        public enmPoiType PoiType { get; set; } = enmPoiType.ptBasic;
        [Required]
        public enmPoiRouteType RouteType { get; set; }

        /// <summary>
        /// Wird für Actionplan benötigt, wo die Poi zwar aufgehoben wird
        /// aber noch die Möglichkeit zum Rückgängig machen hat.
        /// Normalerweise bleibt das False!
        /// </summary>
        public bool RemovePoiFromTripOverview { get; set; } = false;

        /// <summary>
        /// Bei ptBasic mit RouteType.None -> Infos über die Geometrie im Arrayformat
        /// </summary>
        public string? Geometry { get; set; }

        /// <summary>
        /// Always returns an empty list; no fields are checked.
        /// </summary>
        public List<ValidationMessage> ClientValidate()
        {
            return new List<ValidationMessage>();
        }
    }
}
