/*
 * Lists trip status filter choices whose display names come from the Model resource keys given in
 * each Display attribute; values start at 1, so a default zero matches no member.
 */
using System.ComponentModel.DataAnnotations;
using System.Resources;
using TalriNo.Shared.Resources;

namespace TalriNo.Shared.Filters
{
    public enum enmStatusFilter
    {
        [Display(Name = "TripStatusFilter_TripsAndInspirations", ResourceType = typeof(Model))]
        sfTripsAndInspirations = 0x01,
        [Display(Name = "TripStatusFilter_Trips", ResourceType = typeof(Model))]
        sfTrips = 0x02,
        [Display(Name = "TripStatusFilter_Inspirations", ResourceType = typeof(Model))]
        sfInspirations = 0x03,
        [Display(Name = "TripStatusFilter_Archive", ResourceType = typeof(Model))]
        sfArchive = 0x04,

    }
}
