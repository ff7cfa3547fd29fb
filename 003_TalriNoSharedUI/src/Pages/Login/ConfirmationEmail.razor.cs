/*
 * Confirms a registered user's email address from the user id and token carried in the link's
 * query string. OnInitialized turns missing query values into empty strings. The first render then
 * decodes the URL-safe Base64 token, sends both values to the authentication service, and records
 * either success or the error message. IsConfirmed is raised only after the call settles, so the
 * markup can tell a pending confirmation from a finished one.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using TalriNo.Shared.DTOs;
using TalriNo.SharedUI.Authentication;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Login
{
    [Route("/login/confirmationemail")]
    [Layout(typeof(Layout.SystemLayout))]

    public partial class ConfirmationEmail : JSComponentBase
    {
        // This is the token that we get from the confirmation email body that we sent
        // when the user registered
        [Parameter, SupplyParameterFromQuery(Name = "userid")]
        public String userId { get; set; }
        [Parameter, SupplyParameterFromQuery(Name = "token")]
        public String token { get; set; }

        /// <summary>
        /// Set only when the service reports success; it stays false on a failed call or an
        /// exception.
        /// </summary>
        private bool successSend;
        public bool IsConfirmed { get; set; }
        public ConfirmationEmailDto confirmationEmailDto { get; set; }
        public bool ShowAuthError { get; set; }
        public String Error { get; set; }

        #region Methods

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // A link without userid or token leaves these null, so they are replaced with empty
            // strings before the DTO is built and the token is decoded.
            userId = userId ?? "";
            token = token ?? "";
            ShowAuthError = false;
            IsConfirmed = false;
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The confirmation runs on the first render only, so later re-renders do not send it
            // again.
            if (firstRender)
            {
                try
                {
                    confirmationEmailDto = new ConfirmationEmailDto() { UserId = userId, Token = Microsoft.IdentityModel.Tokens.Base64UrlEncoder.Decode(token) };
                    // call service to get the result 
                    var responseResult = await AccountService.ConfirmationEmail(confirmationEmailDto);
                    if (responseResult.Flag)
                    {
                        successSend = true;
                    }
                    else
                    {
                        Error = responseResult.Message;
                        ShowAuthError = true;
                    }
                }
                catch (Exception ex)
                {
                    // A damaged link or a failed call is shown as the error.
                    Error = ex.Message;
                    ShowAuthError = true;
                }

                // Set on both the success and the failure path, once the service call or the
                // exception has settled.
                IsConfirmed = true;
                // These fields change after rendering has already happened, so a new render is
                // requested explicitly to show the result.
                StateHasChanged();
            }
            base.OnAfterRenderAsync(firstRender);
        }       

        #endregion

        #region Services

        [Inject] private IAuthenticationService AccountService { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private AuthenticationStateProvider authStateProvider { get; set; }

        #endregion
    }
}
