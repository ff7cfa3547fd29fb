/*
 * Finishes an email change from a link. The user id, new address and token come from the query
 * string, and the token is Base64Url-decoded before all three go to the authentication service in
 * a ConfirmationNewEmailDto. The call runs once, after the first render, so the page first shows a
 * loading box. When the call finishes, IsConfirmed switches the view, and ShowAuthError picks
 * between an error alert with the message and a success note with a link to trips.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using TalriNo.Shared.DTOs;
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Authentication;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Layout;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Pages.Base;
using Microsoft.IdentityModel.Tokens;

namespace TalriNo.SharedUI.Pages.Settings
{
    [Layout(typeof(SystemLayout))]
    [Route("/settings/confirmationchangeemail")]
    public class ConfirmationChangeEmail : JSComponentBase
    {
        /// <summary>
        /// Filled from the matching query key. A key missing from the URL leaves the property null
        /// until OnInitialized replaces it.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery(Name = "userid")]
        public string userId { get; set; }
        [Parameter]
        [SupplyParameterFromQuery(Name = "newemail")]
        public string newEmail { get; set; }
        [Parameter]
        [SupplyParameterFromQuery(Name = "token")]
        public string token { get; set; }

        bool successSend = false;

        [Inject] IAuthenticationService AccountService { get; set; }
        [Inject] NavigationManager NavManager { get; set; }
        [Inject]
        private AuthenticationStateProvider authStateProvider { get; set; }

        public bool IsConfirmed { get; set; }

        public ConfirmationNewEmailDto confirmationNewEmailDto { get; set; }

        public bool ShowAuthError { get; set; }
        public string Error { get; set; }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Empty strings instead of null mean the DTO and the decoder receive a string even
            // when the link omits a key.
            userId ??= "";
            token ??= "";
            newEmail ??= "";
            ShowAuthError = false;
            IsConfirmed = false;
        }

        /// <summary>
        /// The work starts after the first render, so the loading box is already on screen while
        /// the service call is awaited. Later renders skip this block, so one page instance sends
        /// the confirmation once.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                try
                {
                    // Tokens travel in URL-safe Base64 ('-' and '_' in place of '+' and '/',
                    // padding dropped). Decoding restores the token text, and input that is not
                    // valid Base64Url throws into the catch below.
                    confirmationNewEmailDto = new ConfirmationNewEmailDto()
                    {
                        UserId = userId,
                        NewEmail = newEmail,
                        Token = Base64UrlEncoder.Decode(token),

                    };

                    var result = await AccountService.ConfirmationNewEmail(confirmationNewEmailDto);

                    // A negative Flag is an expected failure, so its message goes to the alert
                    // without any exception.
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
                catch (Exception ex)
                {
                    // A damaged link or a failed call is shown as the error.
                    Error = ex.Message;
                    ShowAuthError = true;
                }

                // Set on both outcomes so the loading box gives way to either the alert or the
                // success text.
                IsConfirmed = true;
                // Needed because state changed inside OnAfterRenderAsync does not trigger a new
                // render on its own.
                StateHasChanged();
            }

            base.OnAfterRenderAsync(firstRender);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card ");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-body");
            builder.OpenElement(4, "h1");
            builder.AddContent(5, UI.ConfirmationEmail_ConfirmEmailChange);
            builder.CloseElement();
            builder.AddMarkupContent(6, "<hr>");
            // Three views: loading until IsConfirmed is set, then the alert when ShowAuthError is
            // set, and otherwise the success message.
            if (!IsConfirmed)
            {
                builder.OpenComponent<LoadingBox>(7);
                builder.AddComponentParameter(8, "start", true);
                // An empty block 200px high is passed as the loading box's child content.
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(10, "<div style=\"height:200px;\"></div>");
                }));
                builder.CloseComponent();
            }
            else if (ShowAuthError)
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "alert alert-danger");
                builder.OpenElement(13, "h4");
                builder.AddAttribute(14, "class", "alert-heading");
                builder.AddContent(15, UI.ConfirmationEmail_Error);
                builder.CloseElement();
                builder.OpenElement(17, "p");
                // Error holds either the service's message or an exception's message, depending on
                // which path failed.
                builder.AddContent(18, Error);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "mb-3");
                builder.AddContent(21, UI.ConfirmationEmail_EmailChangedSuccessfully);
                builder.CloseElement();
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "mb-3");
                builder.OpenElement(25, "a");
                builder.AddAttribute(26, "href", "trips");
                builder.AddAttribute(27, "class", "btn btn-primary");
                builder.AddContent(28, UI.ConfirmationEmail_GoToMyTrips);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
