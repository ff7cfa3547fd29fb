/*
 * Turns routing on or off for one POI, identified by Id and an optional row version, and can also
 * set its transport and route types.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class PoiRouting : BaseDto
    {
        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        [Required]
        public bool Routable { get; set; }
        /// <summary>
        /// Both types are nullable, so a request may leave them unset.
        /// </summary>
        public enmPoiRouteTransportType? RouteTransportType { get; set; }
        public enmPoiRouteType? RouteType { get; set; }

        public List<ValidationMessage> ClientValidate()
        {
            return new List<ValidationMessage>();
        }
    }
}
