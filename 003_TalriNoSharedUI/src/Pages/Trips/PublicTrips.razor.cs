using Microsoft.AspNetCore.Components;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.Filters;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Trips
{
    /// <summary>
    /// The public trips of all users, 30 per page, newest first; signing in is not needed.
    /// Offline with an offline store, the user is sent to the offline control as from the trips.
    /// </summary>
    [Route("/publictrips")]
    public partial class PublicTrips : BaseAPIComponent
    {
        [Inject] private iTalriNoService TalriNoService { get; set; } = default!;
        [Inject] private iOfflineService? OfflineService { get; set; }

        DataViewResult<TripRow>? trips = null;

        private int activePageNumber = 1;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            if (clientService.IsOnline())
                await LoadTripsOnline();
            else if (OfflineService?.IsOfflineServiceAvailable() == true)
                NavigationManagerExtensions.NavigateTo_OfflineControlWithError(Navigation);
        }

        private async Task OnPageChange(int newPageNumber)
        {
            activePageNumber = newPageNumber;
            await LoadTripsOnline();
        }

        private async Task LoadTripsOnline()
        {
            trips = await TalriNoService.GetTrips(new DataViewRequestFilter<TripFilter>
            {
                Filter = new TripFilter { Publication = enmPublicationFilter.pfPublic },
                PageIndex = activePageNumber,
                PageSize = 30,
                SortName = "dateofstart",
                SortAsc = false
            });
        }
    }
}
