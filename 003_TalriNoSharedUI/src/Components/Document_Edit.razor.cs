/*
 * Edits one document of the current trip. On start it builds an update DTO from the given Document
 * and the current trip's id, and subscribes to the trip service's before-exit event; disposal
 * unsubscribes it. Saving shows the loading box, sends the DTO, closes the editor through
 * CancelEdit and reloads the trip on the Other tab.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Components
{
    public partial class Document_Edit : JSComponentBase
    {
      
        LoadingBox? loadingBox;

        [Parameter] public Document Document { get; set; }
        [Parameter] public EventCallback CancelEdit { get; set; }

        private DocumentUpdateDto du { get; set; } = default!;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // CurrentTripService.Trip must already be set here, because its Id is read while the
            // DTO is built.
            du = new DocumentUpdateDto(Document, CurrentTripService.Trip.Id);
            CurrentTripService.OnBeforeExit += BeforeExitHandler;
        }


        protected override async ValueTask DisposeAsyncCore(bool disposing)
        {
            // The handler is removed only when disposing is true, so the trip service stops
            // calling into this component.
            if (disposing)
                CurrentTripService.OnBeforeExit -= BeforeExitHandler;

            await base.DisposeAsyncCore(disposing);
        }

        private async Task<bool> BeforeExitHandler()
        {
            NotificationService.AddNotification(TalriNo.Shared.Notifications.enmNotificationType.Warning, Resources.UI.Trip_ExitHandler_Title, Resources.UI.Trip_ExitHandler_Text);
            // Every exit request gets the warning notification and the answer false while this
            // editor is subscribed.
            return false;
        }

       
        private async Task UpdateDocumentPrivate()
        {
            loadingBox.Start();
            try
            {
                // When the user does not own the trip, the document is always saved as public,
                // whatever the form held.
                if (!CurrentTripService.UserOwnTrip())
                    du.IsPublic = true;



                await CurrentTripService.UpdateDocument(du);

      

                // CancelEdit runs only after the update call returns. If UpdateDocument throws,
                // the editor stays open and the trip is not reloaded.
                await CancelEdit.InvokeAsync();

                CurrentTripService.ReloadTrip(new TripUIParams { tripTabIndex = enmTripTabIndex.Other });
            }
            finally
            {
                // This sits in finally, so the loading box stops even when the update or the
                // reload throws.
                loadingBox.Stop();
            }

        }

        private async Task CancelDocumentEdit()
        {
            await CancelEdit.InvokeAsync();
        }


    }
}
