/*
 * Blazor page at /trips that lists the signed-in user's trips, 30 per page, newest start date
 * first, fetched through TalriNoService while the client is online. Initialization reads the
 * authentication state, restores the last saved status filter from UserSettingService and loads
 * the first page. When offline and an offline service is available, it navigates to the offline
 * control page instead. Later status-filter changes or page changes reload the list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;
using TalriNo.Shared.Models;
using TalriNo.Shared.OfflineModels;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.Filters;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Trips
{
    [Route("/trips")]
    public partial class Trips : BaseAPIComponent, IDisposable
    {
        private int filter_privatePublic = 0;
        [Inject] private iTalriNoService TalriNoService { get; set; }
        [Inject] private iOfflineService? OfflineService { get; set; }

        DataViewResult<TripRow>? trips = null;
        string message = "";
        bool showNotLoginPage;

        List<OfflineTrip> offlineTrips = default!;

        ClaimsPrincipal user = default!;

        private int activePageNumber = 1;

        bool _isInitialized = false;
        /// <summary>
        /// The setter ignores unchanged values. Until _isInitialized is true it only stores the
        /// value, so restoring the saved filter during initialization neither triggers a second
        /// load nor saves the filter back.
        /// </summary>
        private enmStatusFilter _tripStatus = enmStatusFilter.sfTripsAndInspirations;
        private enmStatusFilter tripStatus
        {
            get => _tripStatus;
            set
            {
                if (_tripStatus == value) return;
                _tripStatus = value;

                if (_isInitialized && clientService.IsOnline())
                {
                    activePageNumber = 1;
                    // The setter is synchronous, so the reload and the filter save run through
                    // InvokeAsync without being awaited. StateHasChanged then re-renders once both
                    // have finished.
                    InvokeAsync(async () =>
                    {

                        await LoadTripsOnline();
                        await UserSettingService.SetLastOnlineTripListFilter(new OnlineTripListFilter()
                            { TripStatus = tripStatus });
                        StateHasChanged();
                    });
                }
            }
        }


        protected override void OnInitialized()
        {
            // Every fresh visit to the page records page 1 as the last list page.
            UserSettingService.SetLastListPage(1);   
        }



        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            var auth = await AuthenticationStateProvider.GetAuthenticationStateAsync();
            user = auth.User;

            if (clientService.IsOnline())
            {
                var lastListFilter = await UserSettingService.GetLastOnlineTripListFilter();
                tripStatus = lastListFilter.TripStatus;
                await LoadTripsOnline();
            }
            else
            {
                if (OfflineService?.IsOfflineServiceAvailable() == true)
                    NavigationManagerExtensions.NavigateTo_OfflineControlWithError(Navigation);
            }
            // This is set last so that the filter restored above did not start its own load.
            _isInitialized = true;
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Keeps the current status filter and loads only the requested page.
        /// </summary>
        private async Task OnPageChange(int newPageNumber)
        {
            activePageNumber = newPageNumber;
            await LoadTripsOnline();
        }



        /// <summary>
        /// Requests own and visitor trips for the current status and page. An unauthenticated user
        /// only sets showNotLoginPage. Any exception's text goes to message, and trips keeps its
        /// previous value.
        /// </summary>
        private async Task LoadTripsOnline()
        {
            try
            {
                if (user.Identity != null && user.Identity.IsAuthenticated)
                {
                    DataViewRequestFilter<TripFilter> request = new()
                    {
                        Filter = new TripFilter
                        {
                            Publication = enmPublicationFilter.pfOwnAndVisitor,
                             Status = tripStatus
                        },
                        PageIndex = activePageNumber,
                        PageSize = 30,
                        SortName = "dateofstart",
                        SortAsc = false
                    };

                    trips = await TalriNoService.GetTrips(request);
                    return;
                }
                else
                {
                    showNotLoginPage = true;
                }
            }
            catch (Exception e)
            {
                message = e.Message;
            }
        }
    }
}
