/*
 * Models a point of interest in a trip, optionally assigned to a day, with coordinates, optional
 * attached geometry and the routing leg from the previous point. It implements IRoutingInfo by
 * mapping the RouteToPrevPoi fields onto the interface, so formatted length and duration describe
 * the leg arriving at this point. Its position comes from the list that holds it: the day's Pois
 * when it has a day, otherwise the trip's PoisWithoutDay.
 */
using NetTopologySuite.Geometries;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using TalriNo.Shared.Managers;

namespace TalriNo.Shared.Models
{
    public class Poi : BaseDbObject, IGPS, IOrdering, IObjectWithPhotoGallery, IRoutingInfo
    {
        [Required]
        public int TripId { get; set; }
        [JsonIgnore]
        public Trip? Trip { get; set; }

        public int? DayId { get; set; }
        [JsonIgnore]
        public Day? Day { get; set; }
        public string? Description { get; set; }

        [Required]
        public string Title { get; set; } = "";

        [Required]
        public enmPoiType PoiType { get; set; } = enmPoiType.ptBasic;

        [Required]
        public string Order { get; set; } = "";

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public TimeOnly? Time { get; set; }

        public string? Geometry { get; set; }

        public enmPoiRouteTransportType? GeometryRouteTransportType { get; set; }
        public int? GeometryRouteToPrevPoi_Length { get; set; }
        public int? GeometryRouteToPrevPoi_Duration { get; set; }
        public DateTimeOffset? GeometryStart { get; set; }
        public enmGeometryUsing? GeometryUsing { get; set; }

        /// <summary>
        /// Returns null when no Geometry is stored, otherwise the result of
        /// GeometryManager.ConvertGpxToGeoJson on it.
        /// </summary>
        public string? GeoJson()
        {
            if (Geometry != null)
            {
                return GeometryManager.ConvertGpxToGeoJson(Geometry);
            }
            return null;
        }
        /// <summary>
        /// Matches this point by Id and returns its zero-based index; with Day set, the result is
        /// null if Day.Pois is not loaded.
        /// </summary>
        public int? OrderIndex()
        {
            if (Day != null)
            {
                return Day?.Pois?.IndexOf(Day.Pois.FirstOrDefault(d => d.Id == Id));
            }
            else
            {
                // Without a Day this needs Trip loaded, since Trip is dereferenced directly.
                return Trip.PoisWithoutDay.IndexOf(Trip.PoisWithoutDay.FirstOrDefault(d => d.Id == Id));
            }
        }

        public int? PhotoGalleryId { get; set; }
        public PhotoGallery? PhotoGallery { get; set; }

        public enmPoiRouteTransportType RouteTransportType { get; set; }
        public enmPoiRouteType RouteType { get; set; }

        /// <summary>
        /// Explicit implementations keep the interface names off the public surface; callers
        /// holding a Poi see RouteTransportType and the RouteToPrevPoi_ properties.
        /// </summary>
        enmPoiRouteTransportType IRoutingInfo.TransportType => RouteTransportType;

        [ForeignKey("RoutToPrevPoi")]
        public int? RoutToPrevPoiId { get; set; }
        [JsonIgnore]
        public Poi? RoutToPrevPoi { get; set; }
        public string? RouteToPrevPoi_Geometry { get; set; }
        public int? RouteToPrevPoi_Length { get; set; }
        int? IRoutingInfo.Length => RouteToPrevPoi_Length;

        string? IRoutingInfo.Comment => RouteToPrevPoi_Comment;

        public int? RouteToPrevPoi_Duration { get; set; }
        int? IRoutingInfo.Duration => RouteToPrevPoi_Duration;

        public string? RouteToPrevPoi_Comment { get; set; }

        public bool RouteToPrevPoi_OwnLengthDuration { get; set; }

        public bool RemovePoiFromTripOverview { get; set; } = false;

        /// <summary>
        /// Through IObjectWithPhotoGallery the trip is required, so an unloaded Trip throws instead
        /// of returning null.
        /// </summary>
        Trip IObjectWithPhotoGallery.Trip => Trip ?? throw new Exception("Trip is not loaded.");

        /// <summary>
        /// This is neither stored nor serialized, so its value lives only on the in-memory object.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public Poi? tempOldNextPoi { get; set; }

        public override List<ValidationMessage> ClientValidate()
        {
            return base.ClientValidate();
        }
        /// <summary>
        /// Picks the routing mode a transport type starts with. Bus, train, tram, subway, taxi and
        /// motorcycle share car_fast with car; bike and scooter use bike_road; foot and ski use
        /// foot_fast; airplane, boat and cableway go as the crow flies; other uses own. Null input
        /// and any value not listed return null.
        /// </summary>
        public static enmPoiRouteType? GetDefaultRouteTypeForRouteTransportType(enmPoiRouteTransportType? routeTransportType)
        {
            if (routeTransportType == null) return null;
            switch (routeTransportType.Value)
            {
                case enmPoiRouteTransportType.space:
                    return enmPoiRouteType.space;
                case enmPoiRouteTransportType.car:
                    return enmPoiRouteType.car_fast;
                case enmPoiRouteTransportType.foot:
                    return enmPoiRouteType.foot_fast;
                case enmPoiRouteTransportType.airplane:
                    return enmPoiRouteType.asTheCrowFlies;
                case enmPoiRouteTransportType.bus:
                    return enmPoiRouteType.car_fast;
                case enmPoiRouteTransportType.train:
                    return enmPoiRouteType.car_fast;
                case enmPoiRouteTransportType.tram:
                    return enmPoiRouteType.car_fast;
                case enmPoiRouteTransportType.subway:
                    return enmPoiRouteType.car_fast;
                case enmPoiRouteTransportType.taxi:
                    return enmPoiRouteType.car_fast;
                case enmPoiRouteTransportType.motorcycle:
                    return enmPoiRouteType.car_fast;
                case enmPoiRouteTransportType.bike:
                    return enmPoiRouteType.bike_road;
                case enmPoiRouteTransportType.scooter:
                    return enmPoiRouteType.bike_road;
                case enmPoiRouteTransportType.boat:
                    return enmPoiRouteType.asTheCrowFlies;
                case enmPoiRouteTransportType.cableway:
                    return enmPoiRouteType.asTheCrowFlies;
                case enmPoiRouteTransportType.ski:
                    return enmPoiRouteType.foot_fast;
                case enmPoiRouteTransportType.other:
                    return enmPoiRouteType.own;
                default:
                    return null;
            }
        }
    }
}
