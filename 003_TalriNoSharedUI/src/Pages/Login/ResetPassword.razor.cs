using Microsoft.AspNetCore.Components;
using TalriNo.Shared.DTOs;
using TalriNo.SharedUI.Authentication;
using TalriNo.SharedUI.Pages.Base;

namespace TalriNo.SharedUI.Pages.Login
{
    /// <summary>
    /// The page that the forgotten-password e-mail links to: sets a new password with the link's
    /// user id and token.
    /// </summary>
    [Route("/login/resetpassword")]
    [Layout(typeof(Layout.SystemLayout))]

    public partial class ResetPassword : JSComponentBase
    {
        [Parameter, SupplyParameterFromQuery(Name = "userid")]
        public String userId { get; set; } = "";
        /// <summary>
        /// Base64Url-encoded in the link, like the confirmation e-mail's token.
        /// </summary>
        [Parameter, SupplyParameterFromQuery(Name = "token")]
        public String token { get; set; } = "";

        public ResetPasswordDto resetPasswordDto { get; set; } = new ResetPasswordDto();

        private bool successSend;

        public bool ShowPassword { get; set; }
        public bool ShowAuthError { get; set; }
        public String Error { get; set; } = "";

        private void ShowPasswordEvent()
        {
            ShowPassword = !ShowPassword;
        }

        /// <summary>
        /// The link's values go into the model before the form validates it.
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            resetPasswordDto.UserId = userId ?? "";
            resetPasswordDto.Token = Microsoft.IdentityModel.Tokens.Base64UrlEncoder.Decode(token ?? "");
        }

        private async Task HandleReset()
        {
            ShowAuthError = false;

            var result = await AccountService.ResetPassword(resetPasswordDto);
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
