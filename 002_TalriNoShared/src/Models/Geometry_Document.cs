/*
 * Stores a geometry file attached to one point of interest, keeping its content as text in Data
 * together with its file name and MIME type.
 */
using NetTopologySuite.Geometries;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace TalriNo.Shared.Models
{
    public class Geometry_Document : BaseDbObject
    {
        public int PoiId { get; set; }
        [JsonIgnore]
        public Poi? Poi { get; set; }


        public string Data { get; set; } = "";
        public string FileName { get; set; } = "";
        public string MimeType { get; set; } = "";
        public Geometry_Document()
        {

        }
    }
}
