/*
 * Passes the form's model to the authentication service's resend call and sets a success flag on
 * success, or keeps the form and shows the server's message on a refusal.
 */
using Microsoft.AspNetCore.Components;
using TalriNo.Shared.DTOs;
using TalriNo.SharedUI.Authentication;
using TalriNo.SharedUI.Pages.Base;

namespace TalriNo.SharedUI.Pages.Login
{
    /// <summary>
    /// Sends the confirmation e-mail of an account again, for a user name or an e-mail address.
    /// </summary>
    [Route("/login/resendconfirmationemail")]
    [Layout(typeof(Layout.SystemLayout))]

    public partial class ResendConfirmationEmail : JSComponentBase
    {
        public ResendConfirmationEmailDto resendConfirmationEmailDto { get; set; } = new ResendConfirmationEmailDto();

        /// <summary>
        /// Set only on success and never cleared, so it stays true for the life of the page.
        /// </summary>
        private bool successSend;

        public bool ShowAuthError { get; set; }
        public String Error { get; set; } = "";

        private async Task HandleSend()
        {
            // Cleared first, so that an earlier refusal is not still shown while the new request
            // is running.
            ShowAuthError = false;

            var result = await AccountService.ResendConfirmationEmail(resendConfirmationEmailDto);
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

        [Inject] private IAuthenticationService AccountService { get; set; } = default!;

        #endregion
    }
}
