/*
 * Optional trip view selection: tab, day index and point of interest.
 */
namespace TalriNo.SharedUI.Services;

public class TripUIParams
{
    public enmTripTabIndex? tripTabIndex { get; set; }
    public int? SelectDayIndex { get; set; }
    public int? SelectedPoiId { get; set; }
}
