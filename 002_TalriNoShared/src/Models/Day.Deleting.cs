using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalriNo.Shared.Models
{
    public partial class Day
    {
        /// <summary>
        /// Not stored; set during deletion so routing lookups skip this day.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public bool IsDeleting { get; set; } = false;
    }
}
