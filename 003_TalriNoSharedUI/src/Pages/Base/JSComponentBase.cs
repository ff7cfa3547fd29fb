using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace TalriNo.SharedUI.Pages.Base
{
    /// <summary>
    /// Base of the components that call the global script (window.sharedui...). Each instance gets
    /// its own Id, used as the element id and as a CSS class, so it starts with a letter. Derived
    /// classes release their own resources in DisposeAsyncCore and call the base.
    /// </summary>
    public abstract class JSComponentBase : BaseAPIComponent, IAsyncDisposable
    {
        [Inject] protected IJSRuntime JSRuntime { get; set; } = default!;

        public string Id { get; protected set; } = "c" + Guid.NewGuid().ToString("N");

        public ElementReference Element { get; set; }

        public async ValueTask DisposeAsync()
        {
            await DisposeAsyncCore(true);
            GC.SuppressFinalize(this);
        }

        protected virtual ValueTask DisposeAsyncCore(bool disposing)
        {
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Writes the message to the browser console without waiting for it.
        /// </summary>
        protected void LogToBrowserConsole(string message)
        {
            _ = JSRuntime.InvokeVoidAsync("console.log", message);
        }

        /// <summary>
        /// Puts the current trip's tab and selected day into the address bar.
        /// </summary>
        protected void RefreshURLParams()
        {
            UrlManager.ReplaceUrl(Navigation, CurrentTripService.TripUIParams);
        }
    }
}
