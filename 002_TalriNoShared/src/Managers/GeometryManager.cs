using System.Globalization;
using System.Text.Json;
using System.Xml.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Converters;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.Managers
{
    /// <summary>
    /// GPX handling for pois: tracks and routes become lines, waypoints points; GeoJSON is written
    /// through NetTopologySuite.
    /// </summary>
    public static class GeometryManager
    {
        private static readonly GeometryFactory factory = new GeometryFactory(new PrecisionModel(), 4326);

        private static readonly JsonSerializerOptions geoJsonOptions = new JsonSerializerOptions
        {
            Converters = { new GeoJsonConverterFactory() }
        };

        /// <summary>
        /// GeoJSON geometry of the GPX text, or null when the text is no GPX or holds no point.
        /// </summary>
        public static string? ConvertGpxToGeoJson(string gpx)
        {
            var geometry = ReadGpx(gpx);
            return geometry == null ? null : JsonSerializer.Serialize(geometry, geoJsonOptions);
        }

        /// <summary>
        /// True when the data is a GPX document with at least one track, route or waypoint point.
        /// </summary>
        public static bool ValidateGeometry(string data)
        {
            return ReadGpx(data) != null;
        }

        /// <summary>
        /// Centre of the box around all placed pois of the trip; null when no poi has a position.
        /// </summary>
        public static GPS? CalculateGPSCenter(Trip trip)
        {
            var points = (trip.Pois ?? new List<Poi>())
                .Where(p => p.Latitude != 0 || p.Longitude != 0)
                .Select(p => new Coordinate(p.Longitude, p.Latitude))
                .ToArray();
            if (points.Length == 0)
                return null;

            var center = factory.CreateMultiPointFromCoords(points).EnvelopeInternal.Centre;
            return new GPS(center.Y, center.X);
        }

        /// <summary>
        /// Lines for each track segment and route, points for the waypoints; a single part is
        /// returned alone, several as a collection.
        /// </summary>
        private static Geometry? ReadGpx(string? gpx)
        {
            if (string.IsNullOrWhiteSpace(gpx))
                return null;
            XDocument doc;
            try
            {
                doc = XDocument.Parse(gpx);
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
            if (doc.Root == null || doc.Root.Name.LocalName != "gpx")
                return null;

            var parts = new List<Geometry>();
            foreach (var line in doc.Root.Descendants().Where(e => e.Name.LocalName == "trkseg" || e.Name.LocalName == "rte"))
            {
                var coordinates = line.Elements().Where(e => e.Name.LocalName == "trkpt" || e.Name.LocalName == "rtept")
                    .Select(ReadCoordinate).Where(c => c != null).Select(c => c!).ToArray();
                if (coordinates.Length >= 2)
                    parts.Add(factory.CreateLineString(coordinates));
                else if (coordinates.Length == 1)
                    parts.Add(factory.CreatePoint(coordinates[0]));
            }
            foreach (var wpt in doc.Root.Elements().Where(e => e.Name.LocalName == "wpt"))
            {
                var coordinate = ReadCoordinate(wpt);
                if (coordinate != null)
                    parts.Add(factory.CreatePoint(coordinate));
            }

            if (parts.Count == 0)
                return null;
            if (parts.Count == 1)
                return parts[0];
            if (parts.All(p => p is LineString))
                return factory.CreateMultiLineString(parts.Cast<LineString>().ToArray());
            return factory.CreateGeometryCollection(parts.ToArray());
        }

        private static Coordinate? ReadCoordinate(XElement point)
        {
            if (double.TryParse((string?)point.Attribute("lat"), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse((string?)point.Attribute("lon"), NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
            {
                return new Coordinate(lon, lat);
            }
            return null;
        }
    }
}
