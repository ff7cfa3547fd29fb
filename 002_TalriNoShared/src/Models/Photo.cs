/*
 * Stores one photo of a gallery with its content type, relative file name, a GUID made for each
 * new instance, a string order key, and an optional location and capture time.
 */
using NetTopologySuite.Geometries;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace TalriNo.Shared.Models
{
    public class Photo : BaseDbObject, IOrdering
    {
        public int PhotoGalleryId { get; set; }
        [JsonIgnore]
        public PhotoGallery? PhotoGallery { get; set; }
        public string? Description { get; set; }

        public string FileGuid { get; set; } = Guid.NewGuid().ToString();
        public string ContentType { get; set; } = "";
        [Required]
        public string Order { get; set; } = "";
        public string RelativeFileName { get; set; } = "";

        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        /// <summary>
        /// PhotosForWholeTrip sorts the combined photos by this value.
        /// </summary>
        public DateTime? DateOfOrigin { get; set; }

        public Photo()
        {

        }
    }
}
