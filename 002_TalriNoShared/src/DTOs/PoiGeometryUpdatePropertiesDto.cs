/*
 * Sets a POI's geometry properties and carries no geometry payload. The values are usage,
 * transport type, and optional length, duration and start, sent alongside the POI's optional row
 * version.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class PoiGeometryUpdatePropertiesDto
    {
        [Required]
        public int PoiId { get; set; }
        public byte[]? PoiConcurrencyCheck { get; set; }
        public enmGeometryUsing GeometryUsing { get; set; }
        public enmPoiRouteTransportType GeometryRouteTransportType { get; set; }
        /// <summary>
        /// in Meters
        /// </summary>
        public int? GeometryLength { get; set; }
        /// <summary>
        /// in Seconds
        /// </summary>
        public int? GeometryDuration { get; set; }
        /// <summary>
        /// with Time
        /// </summary>
        public DateTimeOffset? GeometryStart { get; set; }
        /// <summary>
        /// Returns a new empty list on every call, so this check never reports a message.
        /// </summary>
        public List<ValidationMessage> ClientValidate()
        {
            return new List<ValidationMessage>();
        }
    }
}
