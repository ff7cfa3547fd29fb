/*
 * Signs a user in and then navigates onward. On load it asks the client service whether the API
 * version matches, and moves to the bad version page when it does not. HandleLogin clears stored
 * user settings and logs in through the authentication service. It then reads the new
 * authentication state to hand the user's name to the layout service, and navigates to a local
 * return URL or to the base page. A failed login raises an error notification instead.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Authentication;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Login
{
    [Route("/login")]
    [Layout(typeof(Layout.SystemLayout))]

    public partial class Login : JSComponentBase
    {
        #region Variables

        public LoginAccountDto User { get; set; } = new LoginAccountDto();

        public bool ShowPassword { get; set; }

        [Parameter, SupplyParameterFromQuery(Name = "returnUrl")]
        public String ReturnUrl { get; set; }
        #endregion

        private void ShowPasswordEvent()
        {
            ShowPassword = !ShowPassword;
        }

        protected override async Task OnInitializedAsync()
        {
            var resultAPIVersion = await clientService.CheckAPIVersion();
            // A null result gives no verdict on the version and the page stays; only an explicit
            // false redirects.
            if (resultAPIVersion != null)
            {
                if (resultAPIVersion == false)
                {
                    NavManager.NavigateTo("badversion", false, false);
                }
            }
        }

        private async Task HandleLogin()
        {
            // Stored user settings are cleared before the login is attempted, whatever its
            // outcome.
            UserSettingService.ResetUserSetting();

            // call service to login account 
            var loginResult = await AccountService.LoginAccount(User);
            if (loginResult.Flag)
            {
                // Get authentication state
                var authState = await authStateProvider.GetAuthenticationStateAsync();
                // The name is passed to the layout service only when the returned principal is
                // authenticated; the navigation below happens either way.
                var user = authState.User;

                // Check if user is authenticated
                if (user.Identity.IsAuthenticated)
                {
                    // Subscribe the nickname to the layout service
                    layoutService.NickNameHasChanged(user.Identity.Name);
                }


                // navitate to Home page
                if (!string.IsNullOrEmpty(ReturnUrl))
                {
                    // local relative urls like "trip/details/3"
                    // external urls are not allowed, nor scheme-relative ones like "//host/path"

                    if (Uri.IsWellFormedUriString(ReturnUrl, UriKind.Relative) && !ReturnUrl.StartsWith("//")) NavManager.NavigateTo(ReturnUrl, false, false);
                    else NavManager.NavigateTo("./", false, false);
                }
                else NavManager.NavigateTo("./", false, false);
            }
            else
            {
                // The error title comes from the UI resources and the detail from the service's
                // message; the user stays on the login page.
                NotificationService.AddNotification(enmNotificationType.Error, UI.Login_LoginError, loginResult.Message);
            }
        }

        #region Services

        [Inject] private ILayoutService layoutService { get; set; }
        [Inject] private IAuthenticationService AccountService { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private AuthenticationStateProvider authStateProvider { get; set; }
        #endregion

    }
}
