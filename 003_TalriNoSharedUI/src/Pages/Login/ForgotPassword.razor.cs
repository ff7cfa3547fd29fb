/*
 * Sends a reset password request for the address held in forgotPasswordDto through the
 * authentication service. It keeps either a success flag or the returned error message for the
 * page to show.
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
    [Route("/login/forgotpassword")]
    [Layout(typeof(Layout.SystemLayout))]

    public partial class ForgotPassword : JSComponentBase
    {
        public ForgotPasswordDto forgotPasswordDto { get; set; } = new ForgotPasswordDto();

        private bool successSend;

        public bool ShowAuthError { get; set; }
        public String Error { get; set; }
        /// <summary>
        /// Hides any earlier error before the request is sent. A failure sets Error and shows it
        /// again, while a success only sets successSend and leaves the old Error text as it was.
        /// </summary>
        private async Task HandleSend()
        {
            // send email          
            ShowAuthError = false;

            // call service to send the reset password email 
            var result = await AccountService.ForgotPassword(forgotPasswordDto);
            if (result.Flag)
            {
                successSend = true;
            }
            else
            {
                Error = result.Message;
                ShowAuthError = true;
            }
        }
        

        #region Services

        [Inject] private IAuthenticationService AccountService { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private AuthenticationStateProvider authStateProvider { get; set; }

        #endregion
    }
}
