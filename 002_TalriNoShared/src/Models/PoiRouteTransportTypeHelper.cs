/*
 * Fixes one order for the transport types as a shared list, holding the same sixteen values in the
 * same order as the cases of Poi.GetDefaultRouteTypeForRouteTransportType.
 */
namespace TalriNo.Shared.Models
{
    public static class PoiRouteTransportTypeHelper
    {
        /// <summary>
        /// Readonly fixes only the reference; the list itself can still be modified, which would
        /// change it for every user.
        /// </summary>
        public static readonly List<enmPoiRouteTransportType> PoiRouteTransportTypeOrderedList = new List<enmPoiRouteTransportType>()
        {
            enmPoiRouteTransportType.space,
            enmPoiRouteTransportType.car,
            enmPoiRouteTransportType.foot,
            enmPoiRouteTransportType.airplane,
            enmPoiRouteTransportType.bus,
            enmPoiRouteTransportType.train,
            enmPoiRouteTransportType.tram,
            enmPoiRouteTransportType.subway,
            enmPoiRouteTransportType.taxi,
            enmPoiRouteTransportType.motorcycle,
            enmPoiRouteTransportType.bike,
            enmPoiRouteTransportType.scooter,
            enmPoiRouteTransportType.boat,
            enmPoiRouteTransportType.cableway,
            enmPoiRouteTransportType.ski,
            enmPoiRouteTransportType.other
        };
    }
}
