/*
 * Shows the check lists of a trip, loading them when the component initializes. If the trip was
 * loaded offline and the offline service is available, the lists come from local storage.
 * Otherwise they come from the server while online, and when offline the user is sent to the trip
 * list. Copying a template or moving a row calls the server and then reloads the lists.
 * HasAnyCheckLists looks at both the offline and the online results.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Threading.Tasks;
using TalriNo.Shared.DataViews;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.Shared;
using TalriNo.Shared.Filters;
using TalriNo.SharedUI.Services;
using TalriNo.SharedUI.Resources;
using TalriNo.Shared.DTOs;
using System.Collections.Generic;
using System.Linq;
using TalriNo.SharedUI.Components;
using TalriNo.Shared.OfflineModels;
using TalriNo.SharedUI.Components.ResponsiveMenu;
using System;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.Shared.Notifications;

namespace TalriNo.SharedUI.Pages.CheckLists;

public partial class CheckListsInTrip : JSComponentBaseWithService
{
    [Parameter]
    public int? TripId { get; set; }

    CollapsibleSection collapsibleSection;
    DataViewResult<CheckListRow> checkLists;
    List<OfflineCheckList> offlineCheckLists; 
    AddCheckList addCheckList { get; set; }
    SelectCheckListTemplate selectCheckListTemplate { get; set; }
    [Inject]
    iOfflineService OfflineService { get; set; }


    protected override async Task OnInitializedAsync()
    {
        await LoadCheckLists();
    }

    async Task AddCheckList()
    {
        await addCheckList.ShowModal(CurrentTripService.Trip);
    }

    async Task AddCheckListFromTemplate()
    {
        await selectCheckListTemplate.ShowModal(null, TalriNo.Shared.Models.enmCheckListType.cltTemplate);
    }

    async Task OnReturnSelectedCheckListTemplate(int? selectedChLTemplateId)
    {
        // A null or non-positive id skips the copy entirely.
        if (selectedChLTemplateId.HasValue && selectedChLTemplateId.Value > 0)
        {
            // The lists are reloaded only when the copy returns true, so a failed copy leaves the
            // shown list as it was.
            if (await CurrentCheckListService.CopyCheckListShared(selectedChLTemplateId.Value, CurrentTripService.Trip.Id, NotificationService, TalriNoService) == true)
            {
                await LoadCheckLists();
            }
        }
    }
    async Task LoadCheckLists()
    {
        // Offline data is used only when both conditions hold. Otherwise the server path is taken,
        // or navigation away when there is no connection.
        if (CurrentTripService.LoadedOfflineVersion.Value && OfflineService.IsOfflineServiceAvailable())
        {
            offlineCheckLists = await OfflineService.GetOfflineCheckListsByTripGuidAsync(CurrentTripService.Trip.Guid);
        }
        else
        {
            if (clientService.IsOnline())
            {
                await LoadCheckListsOnline();
            }
            else
            {
                Navigation.NavigateTo("/trips", false, false);
            }
        }
    }
    async Task LoadCheckListsOnline()
    {
        var request = new DataViewRequestFilter<CheckListFilter>();
        var filter = new CheckListFilter();
        if (!CurrentTripService.UserCanEditTrip())
        {
            // Users who cannot edit the trip get only the public check lists.
            filter.IsPublic = true;
        }
        filter.TripId = TripId;
        request.Filter = filter;
        request.PageIndex = 1;
        // One page of at most 1000 rows, sorted by the order field ascending.
        request.PageSize = 1000;
        request.SortName = "order";
        request.SortAsc = true;

        checkLists = await TalriNoService.GetCheckLists(request);
    }
    async Task MoveCheckList(CheckListRow checkList, int newIndex)
    {
        try
        {
            // A negative target is dropped without a server call. No upper bound is checked here.
            if (newIndex < 0)
                return;

            // Carries the row's ConcurrencyCheck value from when it was loaded, alongside the new
            // position.
            var dto = new CheckListMoveToPositionDto()
                    {
                        ConcurrencyCheck = checkList.ConcurrencyCheck,
                        Id = checkList.Id,
                        TripId = CurrentTripService.Trip.Id,
                        Order = newIndex
                    };

            var saveResult = await TalriNoService.CheckListMoveToPositionAsync(dto);
            // A non-null Object means success, and the lists are then reloaded from the server. A
            // null Object means failure, and its validation results are grouped under "Errors".
            if (saveResult.Object != null)
            {
                await LoadCheckListsOnline();
            }
            else
            {
                var result = new NotificationGroup("Errors",enmNotificationType.Error, saveResult.validationResults.Cast<INotification>().ToList());
                NotificationService.AddNotificationGroup(result);
            }
        }
        catch (Exception ex)
        {
            // Exceptions become an error notification and are not rethrown to the caller.
            NotificationService.AddNotification(enmNotificationType.Error, "Errors", ex.Message);
        }
    }


    /// <summary>
    /// True when either source has at least one row.
    /// </summary>
    bool HasAnyCheckLists => (offlineCheckLists != null && offlineCheckLists.Any()) || (checkLists != null && checkLists.Data.Any());
}
