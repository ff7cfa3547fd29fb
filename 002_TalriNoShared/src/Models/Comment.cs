/*
 * Holds a titled comment attached to a trip, with a public flag and a string order key. Its
 * position is read from where it sits in the loaded trip's Comments list.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
namespace TalriNo.Shared.Models
{
    public class Comment: BaseDbObject, IOrdering
    {
        [System.ComponentModel.DataAnnotations.Required]
        public int TripId { get; set; }
        [JsonIgnore]
        public Trip? Trip { get; set; }
        public string? Description { get; set; }
        /// <summary>
        /// Finds this comment by Id in Trip.Comments and returns its index. It is null when Trip or
        /// its Comments are not loaded.
        /// </summary>
        public int? OrderIndex() => Trip?.Comments?.IndexOf(Trip.Comments.FirstOrDefault(d => d.Id == Id));

        public bool IsPublic { get; set; }

        [Required]
        public string Title { get; set; } = "";

        [Required]
        public string Order { get; set; } = "";

        public Comment()
        {

        }
    }
}
