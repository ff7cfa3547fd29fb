/*
 * Edits a POI's route from the previous POI, found by Id and an optional row version. It carries
 * length, duration, comment, transport and route types, and an own-length-and-duration flag.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class PoiUpdateRoute : BaseDto
    {
        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        /// <summary>
        /// Kilometer
        /// </summary>
        public int? RouteToPrevPoi_Length { get; set; }
        /// <summary>
        /// Sekunden
        /// </summary>
        public int? RouteToPrevPoi_Duration { get; set; }
        public string? RouteToPrevPoi_Comment { get; set; }
        /// <summary>
        /// These types are nullable, unlike the flag below, so a request may leave either one
        /// unset.
        /// </summary>
        public enmPoiRouteTransportType? RouteTransportType { get; set; }
        public enmPoiRouteType? RouteType { get; set; }
        public bool RouteToPrevPoi_OwnLengthDuration { get; set; }

        /// <summary>
        /// Returns a new empty list on every call.
        /// </summary>
        public List<ValidationMessage> ClientValidate()
        {
            return new List<ValidationMessage>();
        }
    }
}
