/*
 * Grants a user a role, with an optional pending FutureRole, on one object identified by
 * ObjectType and a typed foreign key. Only the trip kind is handled.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace TalriNo.Shared.Models
{
    public class PermissionToObject : BaseDbObject
    {
        [Required]
        public enmObjectType ObjectType { get; set; }
        [NotMapped]
        [JsonIgnore]
        public int ObjectId
        {
            get
            {
                if (ObjectType == enmObjectType.otTrip) return (int)TripId;
                throw new NotImplementedException();
            }
            set
            {
                if (ObjectType == enmObjectType.otTrip) TripId = value;
                else throw new NotImplementedException();
            }
        }

        [JsonIgnore]
        [ForeignKey("UserId")]
        public ApplicationUser User { get; set; } = null;

        [Required]
        public string UserId { get; set; } = string.Empty;
        [Required]
        public enmPermissionRole Role { get; set; }
        public enmPermissionRole? FutureRole { get; set; }
        public int? TripId { get; set; }
        [JsonIgnore]
        public Trip Trip { get; set; }
    }
}
