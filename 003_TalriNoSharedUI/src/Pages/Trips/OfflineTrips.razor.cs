using Microsoft.AspNetCore.Components;
using TalriNo.Shared.OfflineModels;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Trips
{
    /// <summary>
    /// The trips saved on this device for use without a connection: each opens from the offline
    /// store (trips/{guid}?offline=1) and can be deleted from it.
    /// </summary>
    [Route("/offlinetrips")]
    public partial class OfflineTrips : BaseAPIComponent
    {
        [Inject] private iOfflineService OfflineService { get; set; } = default!;

        List<OfflineTrip>? offlineTrips = null;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            offlineTrips = OfflineService.IsOfflineServiceAvailable() ? await OfflineService.GetOfflineTripsAsync() : new();
        }

        private async Task DeleteOfflineTrip(OfflineTrip trip)
        {
            await OfflineService.DeleteOfflineTripAsync(trip);
            offlineTrips = await OfflineService.GetOfflineTripsAsync();
        }
    }
}
