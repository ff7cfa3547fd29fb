using Microsoft.AspNetCore.Components;
using TalriNo.Shared.DTOs;
using TalriNo.SharedUI.Authentication;
using TalriNo.SharedUI.Pages.Base;

namespace TalriNo.SharedUI.Pages.Login
{
    /// <summary>
    /// New account: user name, e-mail and password twice. The server mails a confirmation link
    /// (login/confirmationemail); the account can log in once the address is confirmed.
    /// </summary>
    [Route("/login/register")]
    [Layout(typeof(Layout.SystemLayout))]

    public partial class Register : JSComponentBase
    {
        public CreateAccountDto createAccountDto { get; set; } = new CreateAccountDto();

        private bool successSend;

        public bool ShowPassword { get; set; }
        public bool ShowAuthError { get; set; }
        public String Error { get; set; } = "";

        private void ShowPasswordEvent()
        {
            ShowPassword = !ShowPassword;
        }

        /// <summary>
        /// Called only when validation passes; a refusal (e.g. a taken user name) shows the server
        /// message and keeps the form.
        /// </summary>
        private async Task HandleRegister()
        {
            ShowAuthError = false;

            var result = await AccountService.CreateAccount(createAccountDto);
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
