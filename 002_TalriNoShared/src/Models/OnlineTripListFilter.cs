/*
 * Holds the trip list filter and round-trips it through JSON with System.Text.Json.
 */
using TalriNo.Shared.Filters;

namespace TalriNo.Shared.Models
{
    public class OnlineTripListFilter
    {
        public enmStatusFilter TripStatus { get; set; } = enmStatusFilter.sfTripsAndInspirations;

        public string ToJson()
        {
            return System.Text.Json.JsonSerializer.Serialize(this);
        }
        /// <summary>
        /// Copies only TripStatus into this instance; a JSON null leaves it unchanged, while
        /// malformed text throws.
        /// </summary>
        public void FromJson(string json)
        {
            var model = System.Text.Json.JsonSerializer.Deserialize<OnlineTripListFilter>(json);
            if (model != null)
            {
                TripStatus = model.TripStatus;
            }
        }
    }
}
