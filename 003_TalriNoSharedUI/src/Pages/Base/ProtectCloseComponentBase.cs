using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Pages.Base
{
    /// <summary>
    /// Base of the dialogs that may stop the user leaving the trip while they are open: while the
    /// component lives, BeforeExitHandler answers CurrentTripService.OnBeforeExit.
    /// </summary>
    public abstract class ProtectCloseComponentBase : JSComponentBase
    {
        protected override void OnInitialized()
        {
            base.OnInitialized();
            CurrentTripService.OnBeforeExit += BeforeExitHandler;
        }

        protected override async ValueTask DisposeAsyncCore(bool disposing)
        {
            if (disposing)
            {
                CurrentTripService.OnBeforeExit -= BeforeExitHandler;
            }
            await base.DisposeAsyncCore(disposing);
        }

        /// <summary>
        /// True allows leaving; derived dialogs return false while they are open.
        /// </summary>
        protected virtual Task<bool> BeforeExitHandler()
        {
            return Task.FromResult(true);
        }

        protected void ShowDefaultExitNotification()
        {
            NotificationService.AddNotification(enmNotificationType.Warning, UI.Trip_ExitHandler_Title, UI.Trip_ExitHandler_Text);
        }
    }
}
