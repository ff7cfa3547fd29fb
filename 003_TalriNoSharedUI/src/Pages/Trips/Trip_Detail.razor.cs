using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using TalriNo.Shared.Models;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Layout;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Pages.Trips.Components;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Trips
{
    /// <summary>
    /// One trip: its tabs (overview, itinerary, places without a day, other), the trip menu and the
    /// map of the layout. The trip is loaded into CurrentTripService on open (from the offline
    /// store with offline=1) and unloaded on leave; the tab and the day come from tab and page in
    /// the address and are written back there.
    /// </summary>
    [Route("/trips/{guid}")]
    [Layout(typeof(FullScreenMapLayout))]
    public partial class Trip_Detail : JSComponentBase
    {
        [Parameter] public string guid { get; set; } = "";

        [Parameter, SupplyParameterFromQuery(Name = "tab")]
        public int? tab { get; set; }

        [Parameter, SupplyParameterFromQuery(Name = "page")]
        public int? page { get; set; }

        [Parameter, SupplyParameterFromQuery(Name = "offline")]
        public int? offline { get; set; }

        [Inject] private iOfflineService OfflineService { get; set; } = default!;

        private MapComponent? mapComponent;
        private Tabs tabs = default!;
        private Trip_Itinerary? tripItinerary;
        private Trip_Edit tripEdit = default!;
        private Trip_Share tripShare = default!;
        private POI_BulkImport bulkImport = default!;
        private Poi_Create poiCreate = default!;
        private ConfirmDialog confirmDialog = default!;

        private string? loadedGuid;
        private bool isUserLogin;
        private bool mapNeedsUpdate;
        private string? scrollToElementId;
        private IDisposable? locationChangingRegistration;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            CurrentTripService.TripReloaded += OnReloadTrip;
            CurrentTripService.OnAddPoiFromMap += OnAddPoiFromMap;
            CurrentTripService.OnAddNewPoiToDay += OnAddNewPoiToDay;
            CurrentTripService.OnHighLightPoi += OnHighLightPoi;
            // Leaving the trip (not a change of tab or day in the address) asks the open editors.
            locationChangingRegistration = Navigation.RegisterLocationChangingHandler(OnLocationChanging);
        }

        protected override async Task OnParametersSetAsync()
        {
            // The query changes with every tab and day; only another trip is loaded again.
            if (guid == loadedGuid)
                return;
            loadedGuid = guid;
            CurrentTripService.UnloadTrip();

            if (offline == 1 && OfflineService.IsOfflineServiceAvailable())
            {
                var offlineTrip = await OfflineService.GetOfflineTripByGuidAsync(guid);
                if (offlineTrip != null)
                    await CurrentTripService.SetOfflineTrip(offlineTrip.TripJson);
            }
            else
            {
                await CurrentTripService.SetTrip(guid);
            }

            var trip = CurrentTripService.Trip;
            if (trip == null)
                return;

            var tabIndex = tab is >= 0 and <= (int)enmTripTabIndex.Other ? (enmTripTabIndex)tab.Value : enmTripTabIndex.Overview;
            CurrentTripService.TripUIParams = new TripUIParams
            {
                tripTabIndex = tabIndex,
                SelectDayIndex = page >= 0 && page < trip.Days.Count ? page : (trip.Days.Count > 0 ? 0 : null)
            };

            await UserSettingService.SetLastTripGuid(trip.Guid);
            isUserLogin = await UserSettingService.IsUserLogin();
            mapNeedsUpdate = true;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (mapNeedsUpdate && CurrentTripService.Trip != null)
            {
                mapNeedsUpdate = false;
                CurrentTripService.UpdateMap();
                ZoomMapToTab();
            }
            if (scrollToElementId != null)
            {
                var elementId = scrollToElementId;
                scrollToElementId = null;
                await JSRuntime.InvokeVoidAsync("window.sharedui.scrollToElement", elementId);
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Joining is offered to a signed-in user who was invited, or who opens a shared trip.
        /// </summary>
        private bool CanJoin => isUserLogin && CurrentTripService.LoadedOfflineVersion == false
            && CurrentTripService.Trip?.Role is enmPermissionRole.prNone or enmPermissionRole.Trip_ConfirmedPassiveCompanion;

        private bool IsTab(enmTripTabIndex tabIndex) => CurrentTripService.TripUIParams.tripTabIndex == tabIndex;

        private void OnTabChange(enmTripTabIndex tabIndex)
        {
            CurrentTripService.TripUIParams.tripTabIndex = tabIndex;
            if (CurrentTripService.Trip?.Days.Count > 0)
                CurrentTripService.TripUIParams.SelectDayIndex ??= 0;
            RefreshURLParams();
            ZoomMapToTab();
        }

        /// <summary>
        /// The whole trip for the overview and the other tab, the selected day on the itinerary,
        /// the places without a day on their tab.
        /// </summary>
        private void ZoomMapToTab()
        {
            var trip = CurrentTripService.Trip;
            var uiParams = CurrentTripService.TripUIParams;
            if (trip == null)
                return;
            if (uiParams.tripTabIndex == enmTripTabIndex.Itinerary && uiParams.SelectDayIndex is int dayIndex && dayIndex < trip.Days.Count)
                CurrentTripService.ZoomMap(new ZoomParam { Type = ZoomType.Day, Object = trip.Days[dayIndex] });
            else if (uiParams.tripTabIndex == enmTripTabIndex.PoisWithoutDay)
                CurrentTripService.ZoomMap(new ZoomParam { Type = ZoomType.Day });
            else
                CurrentTripService.ZoomMap(new ZoomParam { Type = ZoomType.Trip });
        }

        /// <summary>
        /// After a reload the map is redrawn, the tab the reload asked for is shown and the address
        /// follows; a selected place is scrolled to.
        /// </summary>
        private void OnReloadTrip()
        {
            var uiParams = CurrentTripService.TripUIParams;
            if (CurrentTripService.Trip?.Days.Count > 0)
                uiParams.SelectDayIndex ??= 0;
            CurrentTripService.UpdateMap();
            if (uiParams.SelectedPoiId != null)
                scrollToElementId = "poi-" + uiParams.SelectedPoiId;
            RefreshURLParams();
            InvokeAsync(async () =>
            {
                StateHasChanged();
                if (uiParams.tripTabIndex != null)
                    await tabs.ShowTabByIndexAsync((int)uiParams.tripTabIndex);
            });
        }

        private async ValueTask OnLocationChanging(LocationChangingContext context)
        {
            var target = Navigation.ToAbsoluteUri(context.TargetLocation).GetLeftPart(UriPartial.Path);
            var current = Navigation.ToAbsoluteUri(Navigation.Uri).GetLeftPart(UriPartial.Path);
            if (target != current && !await CurrentTripService.EnableExit())
                context.PreventNavigation();
        }

        /// <summary>
        /// "Add place here" on the map: on the itinerary the place goes to the day shown, elsewhere
        /// it starts without a day.
        /// </summary>
        private void OnAddPoiFromMap(GPS gps)
        {
            var trip = CurrentTripService.Trip;
            if (trip == null || !CurrentTripService.UserCanEditTrip())
                return;
            bool onDay = IsTab(enmTripTabIndex.Itinerary) && trip.Days.Count > 0;
            InvokeAsync(() => poiCreate.ShowModal(trip, null, !onDay, gps));
        }

        private void OnAddNewPoiToDay(int? dayId, GPS gps)
        {
            var trip = CurrentTripService.Trip;
            if (trip == null || !CurrentTripService.UserCanEditTrip())
                return;
            InvokeAsync(() => poiCreate.ShowModal(trip, trip.Days.FirstOrDefault(d => d.Id == dayId), true, gps));
        }

        /// <summary>
        /// A marker or a route clicked on the map: its tab and day are shown, the place (or the
        /// route to it) is scrolled to and highlighted.
        /// </summary>
        private void OnHighLightPoi(int poiId, HighlightType highlightType)
        {
            var trip = CurrentTripService.Trip;
            var poi = trip?.Pois.FirstOrDefault(p => p.Id == poiId);
            if (trip == null || poi == null)
                return;
            // The trip's own list of places carries the day only by its id.
            var day = trip.Days.FirstOrDefault(d => d.Id == poi.DayId);
            var uiParams = CurrentTripService.TripUIParams;
            uiParams.SelectedPoiId = poiId;
            scrollToElementId = (highlightType == HighlightType.Geometry ? "poiroute-" : "poi-") + poiId;
            InvokeAsync(async () =>
            {
                var dayIndex = day?.OrderIndex();
                await tabs.ShowTabByIndexAsync((int)(dayIndex != null ? enmTripTabIndex.Itinerary : enmTripTabIndex.PoisWithoutDay));
                if (dayIndex != null && dayIndex != uiParams.SelectDayIndex && tripItinerary != null)
                    await tripItinerary.SetTabToActiveDay(dayIndex.Value);
                CurrentTripService.HighlightMap(poiId, highlightType, true);
                StateHasChanged();
            });
        }

        private async Task EditTrip() => await tripEdit.ShowModal();

        private async Task ShareTrip() => await tripShare.ShowModal();

        private async Task BulkImport() => await bulkImport.ShowModal(CurrentTripService.Trip!);

        private async Task JoinTrip() => await CurrentTripService.JoinToTrip(true);

        private async Task DeleteTrip()
        {
            var options = new ConfirmDialogOptions
            {
                YesButtonText = UI._Delete,
                NoButtonText = UI._Cancel,
                IsVerticallyCentered = true
            };
            if (await confirmDialog.ShowAsync(UI.Trip_ConfirmDelete_Title,
                    string.Format(UI.Trip_ConfirmDelete_Message, CurrentTripService.Trip!.Name), options)
                && await CurrentTripService.DeleteCurrentTrip())
            {
                Navigation.NavigateTo("trips");
            }
        }

        private async Task SaveOffline()
        {
            var documents = await CurrentTripService.DocumentsOfTrip();
            var checkLists = await CurrentTripService.CheckListsOfTrip();
            await OfflineService.SaveTripAsync(CurrentTripService.Trip!, documents, checkLists!);
            NotificationService.AddNotification(enmNotificationType.Info, UI.Trip_SavedOffline_Title, UI.Trip_SavedOffline_Text);
        }

        protected override async ValueTask DisposeAsyncCore(bool disposing)
        {
            if (disposing)
            {
                CurrentTripService.TripReloaded -= OnReloadTrip;
                CurrentTripService.OnAddPoiFromMap -= OnAddPoiFromMap;
                CurrentTripService.OnAddNewPoiToDay -= OnAddNewPoiToDay;
                CurrentTripService.OnHighLightPoi -= OnHighLightPoi;
                locationChangingRegistration?.Dispose();
                CurrentTripService.UnloadTrip();
            }
            await base.DisposeAsyncCore(disposing);
        }
    }
}
