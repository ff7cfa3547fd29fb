using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class PoiInsert : BaseDto
    {
        /// <summary>
        /// Bei Route nicht nötig, weil bei Erstellung mit Geometrie nicht bekannt.
        /// </summary>
        public int? DayId { get; set; }

        /// <summary>
        /// Nur bei Route nötig, weil noch geroutet werden muss.
        /// Bei Poi nicht nötig!
        /// </summary>
        public int? TripId { get; set; }
        /// <summary>
        /// Defaults to an empty string, which ClientValidate rejects.
        /// </summary>
        [Required]
        public string Title { get; set; } = "";
        public string? Description { get; set; }
        /// <summary>
        /// nur bei PoiType.ptBasic
        /// </summary>
        public double? Latitude { get; set; }
        /// <summary>
        /// nur bei PoiType.ptBasic
        /// </summary>
        public double? Longitude { get; set; }
        /// <summary>
        /// nur bei PoiType.ptBasic
        /// </summary>
        public TimeOnly? Time { get; set; }
        /// <summary>
        /// Defaults to ptBasic, the type that uses Latitude, Longitude and Time.
        /// </summary>
        [Required]
        public enmPoiType PoiType { get; set; } = enmPoiType.ptBasic;
        [Required]
        public enmPoiRouteTransportType RouteTransportType { get; set; }
        [Required]
        public enmPoiRouteType RouteType { get; set; }

        /// <summary>
        /// nur bei PoiType.ptBasic mit RouteType==None
        /// </summary>
        public string? Geometry { get; set; }

        /// <summary>
        /// Only Title is checked: null, empty or whitespace adds one message. An empty list means
        /// the input passed.
        /// </summary>
        public List<ValidationMessage> ClientValidate()
        {
            List<ValidationMessage> result = new List<ValidationMessage>();
            if (string.IsNullOrWhiteSpace(this.Title))
            {
                result.Add(new ValidationMessage("Fill in the Title!"));
            }
            return result;
        }
    }
}
