/*
 * Gives route legs and route totals a shared read-only shape with default formatting methods,
 * which callers reach through the IRoutingInfo type.
 */
namespace TalriNo.Shared.Models
{
    public interface IRoutingInfo
    {
        public enmPoiRouteTransportType TransportType { get; }
        public int? Length { get; }
        public int? Duration { get; }
        public string? Comment { get; }
        public string LengthFormated()
        {
            return TextHelper.FormatKmFromMeter(Length);
        }
        public string DurationFormated()
        {
            // A null or zero duration gives an empty string.
            if (Duration == null || Duration == 0) return "";
            return TextHelper.FormatHoursFromSeconds(Duration);
        }
    }
}
