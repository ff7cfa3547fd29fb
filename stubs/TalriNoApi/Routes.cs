// Part of TalriNoApi, the stand-in for the unreachable TalriNo API server (see Program.cs).
using System.Globalization;
using System.Text.Json;
using System.Xml;
using System.Xml.Linq;
using TalriNo.Shared.Managers;
using TalriNo.Shared.Models;

namespace TalriNoApi;

/// <summary>
/// The part of the store that routes between pois. No routing engine is reachable here, so a leg
/// is a straight line (a GeoJSON LineString) from the previous routable poi, its length the
/// great-circle distance and its duration that length at a speed per transport type. What the
/// client lets the user enter stays as entered: length and duration for the route type
/// <c>own</c> and for <c>RouteToPrevPoi_OwnLengthDuration</c>, the duration "as the crow flies".
/// A <c>space</c> leg is linked but has no line and no values. A GPX track used for routing
/// gives the leg its line and values; one used for statistics counts into the sums.
/// </summary>
public sealed partial class Store
{
    /// <summary>Assumed average speeds, km/h.</summary>
    private static readonly Dictionary<enmPoiRouteTransportType, double> Speeds = new()
    {
        [enmPoiRouteTransportType.car] = 60,
        [enmPoiRouteTransportType.foot] = 4.5,
        [enmPoiRouteTransportType.airplane] = 700,
        [enmPoiRouteTransportType.bus] = 45,
        [enmPoiRouteTransportType.train] = 70,
        [enmPoiRouteTransportType.tram] = 20,
        [enmPoiRouteTransportType.subway] = 35,
        [enmPoiRouteTransportType.taxi] = 50,
        [enmPoiRouteTransportType.motorcycle] = 60,
        [enmPoiRouteTransportType.bike] = 15,
        [enmPoiRouteTransportType.scooter] = 18,
        [enmPoiRouteTransportType.boat] = 20,
        [enmPoiRouteTransportType.other] = 30,
        [enmPoiRouteTransportType.cableway] = 15,
        [enmPoiRouteTransportType.ski] = 10,
    };

    /// <summary>Seconds to cover the length at the transport type's speed; null for none (space).</summary>
    public static int? DurationOf(int? length, enmPoiRouteTransportType transport) =>
        length != null && Speeds.TryGetValue(transport, out var speed) ? (int)Math.Round(length.Value / (speed / 3.6)) : null;

    /// <summary>Great-circle distance in metres.</summary>
    public static double Distance(double lat1, double lon1, double lat2, double lon2)
    {
        static double Rad(double degrees) => degrees * Math.PI / 180;
        var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2)
            + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
        return 2 * 6371000 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
    }

    private static bool Placed(Poi poi) => poi.Latitude != 0 || poi.Longitude != 0;

    private static bool TrackIsRoute(Poi poi) => poi.GeometryUsing == enmGeometryUsing.routing && poi.Geometry != null;

    /// <summary>Routes every day's pois again and sums the legs per day and for the trip.</summary>
    partial void OnChanged(Trip trip)
    {
        Sort(trip);
        foreach (var poi in trip.Pois.Where(p => p.DayId == null)) Route(poi, null);
        for (var i = 0; i < trip.Days.Count; i++)
        {
            var day = trip.Days[i];
            Poi? previous = null;
            foreach (var poi in day.Pois)
            {
                if (poi.RouteType == enmPoiRouteType.not_route || !trip.UseRouteForTrip)
                {
                    Route(poi, null);
                    continue;
                }
                // The first routable poi of a day starts from the last one of the days before,
                // when the day says so (002's Trip.GetLastRoutablePoiFromDay walks back).
                previous ??= day.RouteToPreviousDay && i > 0 ? trip.GetLastRoutablePoiFromDay(trip.Days[i - 1]) : null;
                Route(poi, previous);
                previous = poi;
            }
            day.RouteSums = Sums(day.Pois, null, day.Id);
        }
        trip.RouteSums = Sums(trip.Pois, trip.Id, null);
        // A main photo that left with its poi or day is no longer the trip's.
        if (Photos(trip).All(p => p.FileGuid != trip.MainPhotoGuid)) trip.MainPhotoGuid = null;
    }

    /// <summary>Sets the poi's leg from the given poi, or clears it when there is none.</summary>
    private static void Route(Poi poi, Poi? from)
    {
        poi.RoutToPrevPoi = from;
        poi.RoutToPrevPoiId = from?.Id;
        poi.RouteToPrevPoi_Geometry = null;
        var ownLength = poi.RouteToPrevPoi_OwnLengthDuration || poi.RouteType == enmPoiRouteType.own;
        var ownDuration = ownLength || poi.RouteType == enmPoiRouteType.asTheCrowFlies;
        if (from == null || poi.RouteType == enmPoiRouteType.space)
        {
            if (!ownLength) poi.RouteToPrevPoi_Length = null;
            if (!ownDuration) poi.RouteToPrevPoi_Duration = null;
            return;
        }
        int? length = null;
        if (TrackIsRoute(poi))
        {
            poi.RouteToPrevPoi_Geometry = GeometryManager.ConvertGpxToGeoJson(poi.Geometry!);
            length = poi.GeometryRouteToPrevPoi_Length;
            if (!ownDuration)
                poi.RouteToPrevPoi_Duration = poi.GeometryRouteToPrevPoi_Duration
                    ?? DurationOf(length, poi.GeometryRouteTransportType ?? poi.RouteTransportType);
        }
        else if (Placed(poi) && Placed(from))
        {
            poi.RouteToPrevPoi_Geometry = JsonSerializer.Serialize(new
            {
                type = "LineString",
                coordinates = new[] { new[] { from.Longitude, from.Latitude }, new[] { poi.Longitude, poi.Latitude } },
            });
            length = (int)Math.Round(Distance(from.Latitude, from.Longitude, poi.Latitude, poi.Longitude));
            if (!ownDuration) poi.RouteToPrevPoi_Duration = DurationOf(length, poi.RouteTransportType);
        }
        else if (!ownDuration)
            poi.RouteToPrevPoi_Duration = null;
        if (!ownLength) poi.RouteToPrevPoi_Length = length;
    }

    /// <summary>Length and duration per transport type of the routed legs and the tracks used for statistics.</summary>
    private List<RouteSum> Sums(IEnumerable<Poi> pois, int? tripId, int? dayId) =>
        pois.Where(p => p.RoutToPrevPoiId != null)
            .Select(p => (Type: TrackIsRoute(p) ? p.GeometryRouteTransportType ?? p.RouteTransportType : p.RouteTransportType,
                Length: p.RouteToPrevPoi_Length ?? 0, Duration: p.RouteToPrevPoi_Duration ?? 0))
            .Concat(pois.Where(p => p.GeometryUsing == enmGeometryUsing.statistics && p.Geometry != null)
                .Select(p => (Type: p.GeometryRouteTransportType ?? p.RouteTransportType,
                    Length: p.GeometryRouteToPrevPoi_Length ?? 0, Duration: p.GeometryRouteToPrevPoi_Duration ?? 0)))
            .GroupBy(leg => leg.Type)
            .Select(g => (g.Key, Length: g.Sum(leg => leg.Length), Duration: g.Sum(leg => leg.Duration)))
            .Where(sum => sum.Length > 0 || sum.Duration > 0)
            .OrderBy(sum => sum.Key)
            .Select(sum => New(new RouteSum { TripId = tripId, DayId = dayId, RouteType = sum.Key, RouteLengthSum = sum.Length, RouteDurationSum = sum.Duration }))
            .ToList();

    /// <summary>
    /// What a GPX file tells of its track: the length of its track segments and routes (metres),
    /// the time from its first to its last timed point (seconds) and the first time. Null when
    /// the text is no GPX with points.
    /// </summary>
    public static (int? Length, int? Duration, DateTimeOffset? Start)? Track(string gpx)
    {
        if (!GeometryManager.ValidateGeometry(gpx)) return null;
        XDocument doc;
        try { doc = XDocument.Parse(gpx); }
        catch (XmlException) { return null; }
        double? length = null;
        foreach (var line in doc.Root!.Descendants().Where(e => e.Name.LocalName is "trkseg" or "rte"))
        {
            var points = line.Elements().Where(e => e.Name.LocalName is "trkpt" or "rtept")
                .Select(e => (Lat: Number(e.Attribute("lat")?.Value), Lon: Number(e.Attribute("lon")?.Value)))
                .Where(p => p.Lat != null && p.Lon != null).ToList();
            for (var i = 1; i < points.Count; i++)
                length = (length ?? 0) + Distance(points[i - 1].Lat!.Value, points[i - 1].Lon!.Value, points[i].Lat!.Value, points[i].Lon!.Value);
        }
        var times = doc.Root.Descendants().Where(e => e.Name.LocalName is "trkpt" or "rtept")
            .Select(e => e.Elements().FirstOrDefault(t => t.Name.LocalName == "time")?.Value)
            .Select(t => DateTimeOffset.TryParse(t, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var time) ? time : (DateTimeOffset?)null)
            .Where(t => t != null).Select(t => t!.Value).ToList();
        return ((int?)(length == null ? null : (int)Math.Round(length.Value)),
            times.Count > 1 ? (int)(times.Max() - times.Min()).TotalSeconds : null,
            times.Count > 0 ? times.Min() : null);
    }

    private static double? Number(string? text) =>
        double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : null;
}
