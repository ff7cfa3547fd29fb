/*
 * Per-user settings row, linked by ApplicationUserId, that remembers the last map, trip and day
 * used and the last online trip list filter.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.Models
{
    public class UserSetting : BaseDbObject
    {
        [Required]
        public string ApplicationUserId { get; set; } = "";
        public ApplicationUser? User { get; set; }


        public int? LastMap { get; set; }

        public string? LastTrip { get; set; }
        public int? LastDay { get; set; }

        public string? LastOnlineTripListFilter { get; set; }
    }
}
