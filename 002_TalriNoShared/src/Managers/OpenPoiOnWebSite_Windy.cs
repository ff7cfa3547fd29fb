/*
 * Builds a Windy weather link for one point, placing latitude and longitude as separate path
 * segments. The invariant culture makes a decimal point appear regardless of the user's locale.
 */
using TalriNo.Shared.Models;
using System.Globalization;

namespace TalriNo.Shared.Managers
{
    public class OpenPoiOnWebSite_Windy : OpenPoiOnWebSite
    {
        public override string Title => "Windy - počasí";

        public override string CreateUrl(IGPS gps)
        {
            var lat = gps.Latitude;
            var lon = gps.Longitude;

            // Použijeme CultureInfo.InvariantCulture k zajištění konzistentního formátování desetinného čísla (tečka jako oddělovač)
            string url = string.Format(
                CultureInfo.InvariantCulture,
                "https://www.windy.com/{0}/{1}",
                lat, lon
            );

            return url;
        }
    }
}
