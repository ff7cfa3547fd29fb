/*
 * Carries an edited trip's name, description, start date, routing options, status and publication,
 * with its Id and ConcurrencyCheck and an optional NewUserRight. Unlike TripInsert it has no day
 * count and no owner. ClientValidate rejects a blank name.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class TripUpdate : BaseDto
    {
        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        [Required]
        public string Name { get; set; } = "";
        public string? Description { get; set; }
        [Required]
        public DateOnly DateOfStart { get; set; }
        public bool RouteNewlyAddedPois { get; set; }
        public enmPoiRouteTransportType DefaultRoutingTransportType { get; set; }
        public bool DefaultRouteToPreviousDay { get; set; }
        public bool UseRouteForTrip { get; set; }
        public enmTripStatus Status { get; set; }
        public enmTripPublication Publication { get; set; }
        /// <summary>
        /// Nullable, so an update may carry no right at all.
        /// </summary>
        public Right? NewUserRight { get; set; }

        /// <summary>
        /// Name must not be empty.
        /// </summary>
        public List<ValidationMessage> ClientValidate()
        {
            List<ValidationMessage> result = new List<ValidationMessage>();
            // Whitespace counts as empty: "  " gives one message, "Alps" gives none.
            if (string.IsNullOrWhiteSpace(this.Name))
            {
                result.Add(new ValidationMessage("Fill in the Name!"));
            }
            return result;
        }
    }
}
