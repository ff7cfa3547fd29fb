/*
 * Holds what the form sends to create a trip: name, description, start date, length in days,
 * routing defaults, status and owner. The defaults give a one-day trip starting today, routed by
 * car, with status tsTrip; ClientValidate checks only the name.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class TripInsert : BaseDto
    {
        [Required]
        public string Name { get; set; } = "";
        public string? Description { get; set; }
        [Required]
        public DateOnly DateOfStart { get; set; } = DateOnly.FromDateTime(DateTime.Today);
        /// <summary>
        /// Validation accepts 1 to 365 days; 0 or 366 fail.
        /// </summary>
        [Range(1, 365)]
        public int NumberOfDays { get; set; } = 1;
        public enmPoiRouteTransportType DefaultRoutingTransportType { get; set; } = enmPoiRouteTransportType.car;
        public bool RouteNewlyAddedPois { get; set; }
        public bool UseRouteForTrip { get; set; }
        public bool DefaultRouteToPreviousDay { get; set; }
        public enmTripStatus Status { get; set; } = enmTripStatus.tsTrip;
        /// <summary>
        /// Owner; the server takes it from the token.
        /// </summary>
        public string ApplicationUserId { get; set; } = "";

        /// <summary>
        /// Name must not be empty.
        /// </summary>
        public List<ValidationMessage> ClientValidate()
        {
            List<ValidationMessage> result = new List<ValidationMessage>();
            // A blank or whitespace-only Name yields one message; any other name yields an empty
            // list.
            if (string.IsNullOrWhiteSpace(this.Name))
            {
                result.Add(new ValidationMessage("Fill in the Name!"));
            }
            return result;
        }
    }
}
