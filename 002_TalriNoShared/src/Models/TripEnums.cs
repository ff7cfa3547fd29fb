/*
 * Defines trip status and publication enums with Display keys in the Model resources.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.Models
{
    /// <summary>
    /// Starts at 1, so a zero status matches no member.
    /// </summary>
    public enum enmTripStatus
    {
        [Display(Name = "TripStatus_Trip", ResourceType = typeof(Resources.Model))]
        tsTrip = 1,
        [Display(Name = "TripStatus_Inspiration", ResourceType = typeof(Resources.Model))]
        tsInspiration = 2,
        [Display(Name = "TripStatus_Archive", ResourceType = typeof(Resources.Model))]
        tsArchive = 3,
    }

    /// <summary>
    /// Definuje viditelnost trip dat
    /// </summary>
    public enum enmTripPublication
    {
        /// <summary>
        /// tpPrivate is zero, the default value, so a publication never set reads as private.
        /// </summary>
        [Display(Name = "TripPublication_Private", ResourceType = typeof(Resources.Model))]
        tpPrivate = 0x00,
        [Display(Name = "TripPublication_Public", ResourceType = typeof(Resources.Model))]
        tpPublic = 0x01,
        /// <summary>
        /// Values run 0 to 3 without gaps, so a cast from an int outside that range yields an
        /// unnamed value.
        /// </summary>
        [Display(Name = "TripPublication_WithLink", ResourceType = typeof(Resources.Model))]
        tpWithLink = 0x02,
        [Display(Name = "TripPublication_ForInvited", ResourceType = typeof(Resources.Model))]
        tpForInvited = 0x03,
    }
}
