/*
 * Test page that shows, on demand, the current user's authentication state and claims, and the
 * online state reported by iClientService. Nothing is loaded when the page opens. The first button
 * reads the AuthenticationStateProvider and fills authMessage, claims and surname. The second
 * button asks clientService once for its status. Each click's EventCallback re-renders the page
 * with the new values.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Tests
{
    [Route("/tests/claims-principle-data")]
    public class ClaimsPrincipalData : ComponentBase
    {
        [Inject] private iClientService clientService { get; set; } = default!;
        [Inject] private AuthenticationStateProvider AuthenticationStateProvider { get; set; } = default!;

        /// <summary>
        /// Starts empty, so the list is not rendered until an authenticated read supplies claims.
        /// </summary>
        private IEnumerable<Claim> claims = Enumerable.Empty<Claim>();
        private string? authMessage;
        private string? surname;
        /// <summary>
        /// Stays Unknown until the refresh button is first pressed.
        /// </summary>
        private string onlineStatus = "Unknown";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1>ClaimsPrincipal Data</h1>");

            builder.OpenElement(1, "button");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetClaimsPrincipalData));
            builder.AddContent(3, "Get ClaimsPrincipal Data");
            builder.CloseElement();

            builder.OpenElement(5, "p");
            builder.AddContent(6, authMessage);
            builder.CloseElement();

            // Count() enumerates the claims on each render; an empty sequence leaves the list out
            // entirely.
            if (claims.Count() > 0)
            {
                builder.OpenElement(7, "ul");
                foreach (var claim in claims)
                {
                    builder.OpenElement(8, "li");
                    builder.AddContent(9, claim.Type);
                    builder.AddContent(10, ": ");
                    builder.AddContent(11, claim.Value);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.OpenElement(12, "p");
            // Null when the user has no surname claim, which leaves this paragraph empty.
            builder.AddContent(13, surname);
            builder.CloseElement();

            builder.AddMarkupContent(15, "<h2>Online Status</h2>");

            builder.OpenElement(16, "button");
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshOnlineStatus));
            builder.AddContent(18, "Refresh Online Status");
            builder.CloseElement();

            builder.OpenElement(20, "p");
            builder.AddContent(21, "Current status: ");
            builder.AddContent(22, onlineStatus);
            builder.CloseElement();
        }

        private async Task GetClaimsPrincipalData()
        {
            var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
            var user = authState.User;

            // An unauthenticated read only changes the message. Claims and surname keep whatever
            // an earlier authenticated read stored.
            if (user.Identity is not null && user.Identity.IsAuthenticated)
            {
                authMessage = $"{user.Identity.Name} is authenticated.";
                claims = user.Claims;
                // Takes the first claim of type ClaimTypes.Surname, or null if there is none.
                surname = user.FindFirst(c => c.Type == ClaimTypes.Surname)?.Value;
            }
            else
            {
                authMessage = "The user is NOT authenticated.";
            }
        }

        private void RefreshOnlineStatus()
        {
            // Reads the status once per click; this page does not subscribe to later changes.
            if (clientService.IsOnline())
            {
                onlineStatus = "Online";
            }
            else
            {
                onlineStatus = "Offline";
            }
        }
    }
}
