/*
 * Renders the home page: a fixed intro with slogans and an image, then a row of buttons whose
 * contents depend on whether the client is online and whether the user is signed in. On
 * initialisation and on each online-status change, ReloadPage reads the online state, checks the
 * API version and, when online, fetches the last-opened trip id. An explicit version mismatch
 * redirects to the bad-version page. The "open last trip" button stays disabled until that load
 * finishes with a non-empty id. The component subscribes to the client service's status event
 * while it lives and unsubscribes in Dispose.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages
{
    [Route("/")]
    public class Home : ComponentBase, IDisposable
    {
        /// <summary>
        /// Supplies the online status, the status-change event and the API version check that drive
        /// ReloadPage.
        /// </summary>
        [Inject]
        private iClientService clientService { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }

        [Inject]
        IUserSettingService UserSettingService { get; set; }

        /// <summary>
        /// These fields are written by ReloadPage and read by BuildRenderTree. isOnline picks the
        /// button row, and the other two decide whether the last-trip button shows a spinner or is
        /// enabled.
        /// </summary>
        private bool isOnline = true;
        private bool isLastTripGuidLoading = true;
        private string? lastTripGuid;
        private bool CanGoToLastTrip => !isLastTripGuidLoading && !string.IsNullOrEmpty(lastTripGuid);

        /// <summary>
        /// Incremented after each reload that an online-status change triggers.
        /// </summary>
        private int KeyCounter { get; set; }

        /// <summary>
        /// The subscription is made before the first load, so a status change during the awaited
        /// reload also triggers a reload.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            clientService.OnlineStatusChanged += OnOnlineStatusChanged;
            await ReloadPage();
        }
        /// <summary>
        /// Resets the loading state first, so the button shows the spinner and stays disabled while
        /// the awaits below run. When the client is offline, it skips the version check and the
        /// trip lookup, and lastTripGuid stays null.
        /// </summary>
        private async Task ReloadPage()
        {
            isOnline = clientService.IsOnline();
            isLastTripGuidLoading = true;
            lastTripGuid = null;

            // Kontrola verze API
            if (clientService.IsOnline())
            {
                // The result is a nullable bool. Only an explicit false redirects; null (no
                // answer) and true both leave the user here.
                var clientApiVersionOK = await clientService.CheckAPIVersion();

                if (clientApiVersionOK.HasValue && clientApiVersionOK == false)
                {
                    // The relative URI resolves against the app base to the /badversion route,
                    // which uses the blank layout.
                    Navigation.NavigateTo("badversion", forceLoad: false);
                }

                lastTripGuid = await UserSettingService.GetLastTripGuid();
            }

            // Loading is marked finished whether or not the online branch ran, so an offline
            // client ends with a disabled button and no spinner.
            isLastTripGuidLoading = false;

            // Needed when the reload comes from the status event, because Blazor only re-renders
            // by itself after lifecycle methods and UI event handlers.
            StateHasChanged();
        }

        /// <summary>
        /// Blazor calls this when the component is removed because it implements IDisposable.
        /// Removing the handler stops the service from keeping a reference to this instance and
        /// from calling reloads on it.
        /// </summary>
        public void Dispose()
        {
            clientService.OnlineStatusChanged -= OnOnlineStatusChanged;
        }

        /// <summary>
        /// This is async void because the event delegate returns void, so the reload cannot be
        /// awaited by whoever raises the event.
        /// </summary>
        private async void OnOnlineStatusChanged()
        {
            await ReloadPage();
            StateHasChanged();
            KeyCounter++;
        }

        /// <summary>
        /// Builds a relative route from the id; for example, an id of "abc" navigates to
        /// "trips/abc". The empty check repeats the button's disabled rule, so an empty id never
        /// produces "trips/".
        /// </summary>
        private async Task GoToLastTrip()
        {
            if (!string.IsNullOrEmpty(lastTripGuid))
            {
                Navigation.NavigateTo($"trips/{lastTripGuid}", forceLoad: false);
            }
        }

        /// <summary>
        /// Emits an inline style block and the intro section, then exactly one of two button rows,
        /// chosen by isOnline as set by the last reload.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0,
                "<style>\r\n" +
                "    .intro-section {\r\n" +
                "        display: flex;\r\n" +
                "        align-items: center;\r\n" +
                "        justify-content: center;\r\n" +
                "        text-align: center;\r\n" +
                "        flex-direction: column;\r\n" +
                "    }\r\n\r\n" +
                "        .intro-section img {\r\n" +
                "            max-width: 100%;\r\n" +
                "            height: auto;\r\n" +
                "            margin: 20px 0;\r\n" +
                "        }\r\n\r\n" +
                "        .intro-section .slogan {\r\n" +
                "            font-size: 1.8rem;\r\n" +
                "            color: #343a40;\r\n" +
                "        }\r\n\r\n" +
                "    .slogan-top {\r\n" +
                "        margin-bottom: 10px;\r\n" +
                "    }\r\n\r\n" +
                "    .slogan-bottom {\r\n" +
                "        margin-top: 10px;\r\n" +
                "    }\r\n" +
                "</style>\r\n\r\n");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "container-fluid intro-section");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col");
            builder.OpenElement(7, "p");
            builder.AddAttribute(8, "class", "slogan slogan-top");
            builder.AddContent(9, UI.Home_DejSiKoblihu);
            builder.CloseElement();
            // "_content/TalriNo.SharedUI/" is the static web asset path for files shipped in this
            // Razor class library.
            builder.AddMarkupContent(10, "\r\n            <img src=\"_content/TalriNo.SharedUI/img/hpImg.png\" alt=\"Kobliha\" width=\"250px\">\r\n            ");
            builder.OpenElement(11, "p");
            builder.AddAttribute(12, "class", "slogan slogan-bottom");
            builder.AddContent(13, UI.Home_NaplanujVylety);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (isOnline)
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "row");
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "col button-group");

                // AuthorizeView renders the Authorized or NotAuthorized fragment from the cascaded
                // authentication state. The context argument is not used by either fragment.
                builder.OpenComponent<AuthorizeView>(18);
                builder.AddAttribute(19, "Authorized", (RenderFragment<AuthenticationState>)(context => authorized =>
                {
                    authorized.OpenElement(20, "button");
                    authorized.AddAttribute(21, "class", "btn btn-primary m-2");
                    authorized.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToLastTrip));
                    // Disabled while loading or when no id was found. For example, once loading
                    // ends with lastTripGuid = null, CanGoToLastTrip is false and the button stays
                    // disabled.
                    authorized.AddAttribute(23, "disabled", !CanGoToLastTrip);
                    if (isLastTripGuidLoading)
                    {
                        // While loading, the button shows a spinner and a fixed loading label in
                        // place of the resource text.
                        authorized.AddMarkupContent(24, "<span class=\"spinner-border spinner-border-sm\" role=\"status\" aria-hidden=\"true\"></span>\r\n                                ");
                        authorized.AddMarkupContent(25, "<span class=\"ms-2\">Načítání…</span>");
                    }
                    else
                    {
                        authorized.AddContent(26, UI.Home_OtevritPosledniVylet);
                    }
                    authorized.CloseElement();

                    authorized.AddMarkupContent(27, "\r\n                        ");
                    authorized.OpenElement(28, "a");
                    authorized.AddAttribute(29, "class", "btn btn-dark m-2");
                    // Relative link to the user's trip list, which is only offered when online.
                    authorized.AddAttribute(30, "href", "trips");
                    authorized.AddContent(31, UI.Home_SeznamMychVyletu);
                    authorized.CloseElement();
                }));
                // Anonymous users only get a link to the login route.
                builder.AddAttribute(32, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => anonymous =>
                {
                    anonymous.OpenElement(33, "a");
                    anonymous.AddAttribute(34, "class", "btn btn-primary m-2");
                    anonymous.AddAttribute(35, "href", "login");
                    anonymous.AddContent(36, UI.Login_Submit);
                    anonymous.CloseElement();
                }));
                builder.CloseComponent();

                // This link sits outside AuthorizeView, so every online visitor sees the public
                // trips button whether signed in or not.
                builder.AddMarkupContent(37, "\r\n                ");
                builder.OpenElement(38, "a");
                builder.AddAttribute(39, "class", "btn btn-dark m-2");
                builder.AddAttribute(40, "href", "publictrips");
                builder.AddContent(41, UI.List_of_public_trips);
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // The offline row keeps the same structure with its own sequence numbers. It links
                // to offline trips instead of the online list, has no public trips link, and uses
                // the resource label beside the spinner while loading.
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "row");
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "col button-group");

                builder.OpenComponent<AuthorizeView>(46);
                builder.AddAttribute(47, "Authorized", (RenderFragment<AuthenticationState>)(context => authorized =>
                {
                    authorized.OpenElement(48, "button");
                    authorized.AddAttribute(49, "class", "btn btn-primary m-2");
                    authorized.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToLastTrip));
                    // When ReloadPage skipped its online branch, lastTripGuid is null after
                    // loading, so this button ends disabled.
                    authorized.AddAttribute(51, "disabled", !CanGoToLastTrip);
                    if (isLastTripGuidLoading)
                    {
                        authorized.AddMarkupContent(52, "<span class=\"spinner-border spinner-border-sm\" role=\"status\" aria-hidden=\"true\"></span>\r\n                                ");
                        authorized.OpenElement(53, "span");
                        authorized.AddAttribute(54, "class", "ms-2");
                        authorized.AddContent(55, UI.Home_OtevritPosledniVylet);
                        authorized.CloseElement();
                    }
                    else
                    {
                        authorized.AddContent(56, UI.Home_OtevritPosledniVylet);
                    }
                    authorized.CloseElement();

                    authorized.AddMarkupContent(57, "\r\n                        ");
                    authorized.OpenElement(58, "a");
                    authorized.AddAttribute(59, "class", "btn btn-dark m-2");
                    authorized.AddAttribute(60, "href", "offlinetrips");
                    authorized.AddContent(61, UI.Home_SeznamOfflineVyletu);
                    authorized.CloseElement();
                }));
                builder.AddAttribute(62, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => anonymous =>
                {
                    anonymous.OpenElement(63, "a");
                    anonymous.AddAttribute(64, "class", "btn btn-primary m-2");
                    anonymous.AddAttribute(65, "href", "login");
                    anonymous.AddContent(66, UI.Login_Submit);
                    anonymous.CloseElement();
                }));
                builder.CloseComponent();

                builder.CloseElement();
                builder.CloseElement();
            }

            // Closes the outer intro-section container opened at sequence 1, after whichever
            // button row was rendered.
            builder.CloseElement();
        }

        /// <summary>
        /// Always throws an HttpRequestException with a fixed message and has no other effect.
        /// </summary>
        public void Navigate()
        {
            throw new HttpRequestException("This is a test error.");
        }
    }
}
