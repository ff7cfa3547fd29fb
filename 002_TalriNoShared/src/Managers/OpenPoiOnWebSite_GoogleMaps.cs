/*
 * Builds Google Maps links for the OpenPoiOnWebSite family: a search link for one point and a
 * driving-directions link for a list of points. Coordinates are written in latitude,longitude
 * order with invariant formatting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalriNo.Shared.Models;
using System.Globalization;

namespace TalriNo.Shared.Managers
{
    public class OpenPoiOnWebSite_GoogleMaps : OpenPoiOnWebSite
    {
        public override string Title => "Google maps";

        public override string CreateUrl(IGPS gps)
        {
            var lat = gps.Latitude;
            var lon = gps.Longitude;

            // Použijeme CultureInfo.InvariantCulture k zajištění konzistentního formátování desetinného čísla (tečka jako oddělovač)
            string url = string.Format(
                CultureInfo.InvariantCulture,
                "https://www.google.com/maps/search/?api=1&query={0},{1}",
                lat, lon
            );

            return url;
        }

        public override bool SupportPOIList => true;

        /// <summary>
        /// The first point becomes the origin, the last becomes the destination, and any points
        /// between them become waypoints in list order. A single point gives the same origin and
        /// destination.
        /// </summary>
        public override string OpenPOIListOnWebSite(List<IGPS> gpsList)
        {
            if (gpsList == null || gpsList.Count == 0)
            {
                // A null or empty list is rejected here, before First() and Last() would fail on
                // it.
                throw new ArgumentException("Seznam GPS souřadnic je prázdný.", nameof(gpsList));
            }

            // Výchozí a cílové souřadnice
            string origin = string.Format(CultureInfo.InvariantCulture, "{0},{1}", gpsList.First().Latitude, gpsList.First().Longitude);
            // With four points p0..p3, origin=p0 and destination=p3, and the block below adds
            // waypoints=p1|p2.
            string destination = string.Format(CultureInfo.InvariantCulture, "{0},{1}", gpsList.Last().Latitude, gpsList.Last().Longitude);

            // Inicializace URL s připojením parametru travelmode pro řízení automobilem (default: driving)
            string url = $"https://www.google.com/maps/dir/?api=1&origin={origin}&destination={destination}&travelmode=driving";

            // Pokud existují mezilehlé waypointy (více než 2 body), přidáme je do URL
            if (gpsList.Count > 2)
            {
                // Skip(1).Take(Count - 2) drops both end points, so only the inner points are
                // joined with the pipe separator.
                var waypoints = gpsList.Skip(1).Take(gpsList.Count - 2);
                string waypointCoords = string.Join("|",
                    waypoints.Select(gps =>
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "{0},{1}",
                            gps.Latitude, gps.Longitude))
                );

                url += $"&waypoints={waypointCoords}";
            }

            return url;
        }
    }
}
