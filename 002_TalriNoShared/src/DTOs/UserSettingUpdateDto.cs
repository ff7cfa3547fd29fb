
/*
 * Carries a user's last map, trip, day and online trip-list filter for an update, plus a
 * row-version value.
 */
namespace TalriNo.Shared.DTOs
{
    public class UserSettingUpdateDto : BaseDto
    {
        public byte[]? ConcurrencyCheck { get; set; }
        public int? LastMap { get; set; }
        public string? LastTrip { get; set; }
        public int? LastDay { get; set; }
        public string? LastOnlineTripListFilter { get; set; }
    }
}
