/*
 * Builds Mapy.cz links: a map centred on one point with zoom 16 and a marker, and a route link for
 * a list of points. Unlike the Google Maps class, every coordinate is written longitude first,
 * then latitude.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalriNo.Shared.Models;
using System.Globalization;

namespace TalriNo.Shared.Managers
{
    public class OpenPoiOnWebSite_MapyCz : OpenPoiOnWebSite
    {
        public override string Title => "Mapy.cz";

        /// <summary>
        /// The arguments are passed as lon, lat, so center reads longitude,latitude, the reverse of
        /// the Google Maps link.
        /// </summary>
        public override string CreateUrl(IGPS gps)
        {
            var lat = gps.Latitude;
            var lon = gps.Longitude;

            // Použijeme CultureInfo.InvariantCulture k zajištění konzistentního formátování desetinného čísla (tečka jako oddělovač)
            string url = string.Format(
                CultureInfo.InvariantCulture,
                "https://mapy.cz/fnc/v1/showmap?center={0},{1}&zoom=16&marker=true",
                lon, lat
            );

            return url;
        }

        public override bool SupportPOIList => true;

        public override string OpenPOIListOnWebSite(List<IGPS> gpsList)
        {
            if (gpsList == null || gpsList.Count == 0)
            {
                throw new ArgumentException("Seznam GPS souřadnic je prázdný.", nameof(gpsList));
            }

            // Omezení směrovacích částí (startovní bod, volitelná destinace a až 15 waypointů)
            if (gpsList.Count > 17)
            {
                // Only the first 17 points are kept and the rest are dropped. With 20 points, p0
                // is the start, p16 is the end and p1..p15 are the 15 waypoints.
                gpsList = gpsList.Take(17).ToList();
            }

            // The route is requested on the traffic map set.
            string mapset = "traffic";
            string startCoord = string.Format(CultureInfo.InvariantCulture, "{0},{1}", gpsList.First().Longitude, gpsList.First().Latitude);

            // Inicializace URL pro směrování pomocí /fnc/v1/route
            string url = $"https://mapy.cz/fnc/v1/route?mapset={mapset}&start={startCoord}";

            // Přidání cílového bodu, pokud existuje více než jeden bod
            if (gpsList.Count >= 2)
            {
                // This runs only with two or more points, so a single point yields a route URL
                // with a start and no end or waypoints.
                var endCoord = gpsList.Last();
                string endCoordinate = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0},{1}",
                    endCoord.Longitude, endCoord.Latitude
                );
                url += $"&end={endCoordinate}";
            }

            // Přidání mezilehlých waypointů, pokud existují
            if (gpsList.Count > 2)
            {
                // Inner points are joined with a semicolon, not the pipe used for Google Maps. For
                // example, with three points only p1 becomes a waypoint.
                var waypoints = gpsList.Skip(1).Take(gpsList.Count - 2);
                string waypointCoords = string.Join(";", waypoints.Select(gps =>
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "{0},{1}",
                        gps.Longitude, gps.Latitude))
                );

                // Přidání waypointů do URL
                url += $"&waypoints={waypointCoords}";
            }

            return url;
        }
    }
}
