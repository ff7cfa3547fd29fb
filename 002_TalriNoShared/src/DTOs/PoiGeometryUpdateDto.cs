/*
 * Uploads new geometry for a POI as a string payload with file name and MIME type. It also carries
 * the POI's optional row version and the geometry's usage and route transport type.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class PoiGeometryUpdateDto
    {
        public string Data { get; set; } = "";
        public string FileName { get; set; } = "";
        public string MimeType { get; set; } = "";
        [Required]
        public int PoiId { get; set; }
        public byte[]? PoiConcurrencyCheck { get; set; }
        public enmGeometryUsing GeometryUsing { get; set; }
        public enmPoiRouteTransportType GeometryRouteTransportType { get; set; }

        public List<ValidationMessage> ClientValidate()
        {
            return new List<ValidationMessage>();
        }
    }
}
