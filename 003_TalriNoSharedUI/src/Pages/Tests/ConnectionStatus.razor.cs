/*
 * Test page showing whether iClientService reports the client as online, and its signal strength,
 * kept current through the service's OnlineStatusChanged event. OnInitialized subscribes and fills
 * both fields before the first render. The button reruns the same read on demand. Dispose removes
 * the handler, so the service no longer calls into a discarded page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Tests
{
    [Route("/tests/connection-status")]
    public class ConnectionStatus : ComponentBase, IDisposable
    {
        [Inject] private iClientService ClientService { get; set; } = default!;

        private string statusMessage = "Checking...";
        /// <summary>
        /// Holds what GetSignalStrength last returned; it is 0 only until the read in
        /// OnInitialized.
        /// </summary>
        private int signalStrength;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container my-5");
            builder.AddMarkupContent(2, "<h1 class=\"mb-4\">Connection Status</h1>");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "mb-3");
            builder.OpenElement(5, "h2");
            builder.AddContent(6, "Status: ");
            builder.AddContent(7, statusMessage);
            builder.CloseElement();
            builder.OpenElement(9, "h3");
            builder.AddContent(10, "Signal Strength: ");
            builder.AddContent(11, signalStrength);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "class", "btn btn-primary");
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CheckConnectionStatus));
            builder.AddContent(16, "Check Connection Status");
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // This subscription is paired with the removal in Dispose.
            ClientService.OnlineStatusChanged += UpdateConnectionStatus;
            CheckConnectionStatus();
        }

        private void UpdateConnectionStatus()
        {
            statusMessage = ClientService.IsOnline() ? "Online" : "Offline";
            signalStrength = ClientService.GetSignalStrength();
            // InvokeAsync runs the re-render on the renderer's context, so this works whichever
            // thread raises the event.
            InvokeAsync(StateHasChanged);
        }

        private void CheckConnectionStatus()
        {
            UpdateConnectionStatus();
        }

        public void Dispose()
        {
            ClientService.OnlineStatusChanged -= UpdateConnectionStatus;
        }
    }
}
