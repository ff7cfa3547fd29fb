/*
 * Holds a route length and duration total per transport type, tied optionally to a trip or a day,
 * and exposes them through IRoutingInfo.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace TalriNo.Shared.Models
{
    public class RouteSum : BaseDbObject, IRoutingInfo
    {
        public int? TripId { get; set; }
        [JsonIgnore]
        public Trip? Trip { get; set; }

        public int? DayId { get; set; }
        [JsonIgnore]
        public Day? Day { get; set; }
        public enmPoiRouteTransportType RouteType { get; set; }
        enmPoiRouteTransportType IRoutingInfo.TransportType => RouteType;

        public int RouteLengthSum { get; set; }
        int? IRoutingInfo.Length => RouteLengthSum;

        public int RouteDurationSum { get; set; }
        int? IRoutingInfo.Duration => RouteDurationSum;
        /// <summary>
        /// Totals have no comment, so this always returns null; a zero RouteDurationSum formats as
        /// an empty string.
        /// </summary>
        public string? Comment => null;

        public RouteSum()
        {

        }
    }
}
