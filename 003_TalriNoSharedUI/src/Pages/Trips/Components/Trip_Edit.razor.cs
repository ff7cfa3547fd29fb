/*
 * Edits the current trip in a modal dialog. ShowModal copies the trip's fields, including its
 * concurrency value, into a new TripUpdate and opens the modal. Update sends that object through
 * CurrentTripService and closes the modal only when the call succeeds. While the modal is visible,
 * the exit handler blocks leaving.
 */
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Pages.Trips.Components;

public partial class Trip_Edit : ProtectCloseComponentBase
{
    //Ext
    private DefaultModal modal = null!;
    private LoadingBox loadingBox = null!;

    // Vars.
    TripUpdate tu { get; set; } = null!;

    public async Task ShowModal() {
        // Built anew on each opening, so edits left from a cancelled session are discarded.
        tu = new() {
            Id = CurrentTripService.Trip.Id,
            ConcurrencyCheck = CurrentTripService.Trip.ConcurrencyCheck,
            Name = CurrentTripService.Trip.Name,
            Description = CurrentTripService.Trip.Description,
            DateOfStart = CurrentTripService.Trip.DateOfStart,
            RouteNewlyAddedPois = CurrentTripService.Trip.RouteNewlyAddedPois,
            DefaultRoutingTransportType = CurrentTripService.Trip.DefaultRoutingTransportType,
            DefaultRouteToPreviousDay = CurrentTripService.Trip.DefaultRouteToPreviousDay,
            UseRouteForTrip = CurrentTripService.Trip.UseRouteForTrip,
            Publication = CurrentTripService.Trip.Publication,
            NewUserRight = CurrentTripService.Trip.NewUserRight,
            Status = CurrentTripService.Trip.Status,
        };
        
        await modal.ShowAsync();
    }

    private async Task Cancel() {
        await modal.HideAsync();
    }

    private async Task Update() {
        loadingBox.Start();
        var result = await CurrentTripService.UpdateTrip(tu);
        loadingBox.Stop();

        // On failure the modal stays open with the entered values, allowing another attempt or
        // Cancel.
        if (result == true) {
            await modal.HideAsync();
        }
    }
    protected override async Task<bool> BeforeExitHandler() {

        // Returning false stops the exit while the dialog is still visible.
        if (modal.IsModalVisible) {
            ShowDefaultExitNotification();
            return false;
        }

        return true;

    }
}
