/*
 * Renders a password-change page with fields for the current, new and confirmation passwords. Each
 * field is bound into one PasswordUpdateDto and has its own show/hide toggle. The three toggle
 * flags are independent, so revealing one field leaves the others masked. When the EditForm
 * accepts the DTO under its data-annotation rules, HandleUpdate passes it to the authentication
 * service. It then either notifies success and moves to the settings page, or shows the service's
 * error message while keeping the entered values.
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
using TalriNo.SharedUI.Layout;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Pages.Base;

namespace TalriNo.SharedUI.Pages.Settings
{
    [Layout(typeof(SystemLayout))]
    [Route("/settings/changepassword")]
    public class ChangePassword : JSComponentBase
    {
        [Inject] NavigationManager NavManager { get; set; }

        [Inject]
        private IAuthenticationService AccountService { get; set; }

        [Inject]
        private AuthenticationStateProvider authStateProvider { get; set; }

        /// <summary>
        /// This is the EditForm model and the target of all three binders. One instance lives as
        /// long as the page, so a failed attempt keeps what the user typed.
        /// </summary>
        PasswordUpdateDto pu = new PasswordUpdateDto();
        /// <summary>
        /// Each Show* flag controls only the input whose type attribute reads it: ShowOldPassword
        /// the current password, ShowPassword the new one, ShowConfirmPassword the confirmation.
        /// </summary>
        public bool ShowOldPassword { get; set; }
        public bool ShowConfirmPassword { get; set; }
        public bool ShowPassword { get; set; }

        /// <summary>
        /// Each toggle handler is wired to a span's onclick through an EventCallback bound to this
        /// component, which re-renders after the flip. A second click returns the field to masked.
        /// </summary>
        private void ShowPasswordEvent()
        {
            ShowPassword = !ShowPassword;

        }
        private void ShowConfirmPasswordEvent()
        {
            ShowConfirmPassword = !ShowConfirmPassword;

        }
        private void ShowOldPasswordEvent()
        {
            ShowOldPassword = !ShowOldPassword;

        }
        /// <summary>
        /// Runs only after OnValidSubmit, so whatever rules PasswordUpdateDto declares have passed
        /// before the service sees the DTO.
        /// </summary>
        private async Task HandleUpdate()
        {
            
            var response = await this.AccountService.PasswordUpdate(pu);

            // Flag is the service's success signal. On success the page navigates away, so the
            // entered passwords are not displayed again.
            if (response.Flag)
            {
                NotificationService.AddNotification(enmNotificationType.Success, UI.ChangePassword_SuccessTitle, UI.ChangePassword_SuccessMessage);
                Navigation.NavigateTo("settings");
            }
            else
            {
                // The notice body is response.Message as returned, so the wording the user reads
                // comes from the service.
                NotificationService.AddNotification(enmNotificationType.Error, UI.ChangePassword_ErrorTitle,response.Message);
            }
        }

        /// <summary>
        /// The render tree is written by hand. Each sequence number must stay fixed for its source
        /// position so re-renders diff the same frames, and gaps between numbers are allowed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-body");
            builder.OpenElement(4, "h1");
            builder.AddContent(5, UI.ChangePassword_Title);
            builder.CloseElement();
            builder.AddMarkupContent(6, "<hr>");
            // pu is assigned when the component is created, so this branch renders the form from
            // the first pass.
            if (pu != null)
            {
                builder.OpenComponent<EditForm>(7);
                builder.AddComponentParameter(8, "Model", pu);
                builder.AddComponentParameter(9, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleUpdate));
                builder.AddComponentParameter(10, "class", "mt-3");
                // Child content receives the EditContext. The validator placed first wires the
                // DTO's data annotations to that context, so the ValidationSummary below can list
                // failures.
                builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(12);
                    form.CloseComponent();

                    form.OpenElement(14, "div");
                    form.AddAttribute(15, "class", "form-group");
                    form.OpenElement(16, "div");
                    form.AddAttribute(17, "class", "input-group mb-3");
                    form.OpenElement(18, "input");
                    // Switching the type between password and text changes only visibility. The
                    // shown value still comes from pu.OldPassword.
                    form.AddAttribute(19, "type", ShowOldPassword ? "text" : "password");
                    form.AddAttribute(20, "class", "form-control");
                    form.AddAttribute(21, "placeholder", UI.ChangePassword_CurrentPassword);
                    form.AddAttribute(22, "aria-label", UI.ChangePassword_PasswordAria);
                    form.AddAttribute(23, "aria-describedby", "Password");
                    // value shows pu.OldPassword, and onchange writes the input back when the
                    // browser commits a change, on blur or Enter rather than per keystroke.
                    // SetUpdatesAttributeName ties the two so the renderer does not overwrite the
                    // user's text with an older value.
                    form.AddAttribute(24, "value", BindConverter.FormatValue(pu.OldPassword));
                    form.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, value => pu.OldPassword = value, pu.OldPassword));
                    form.SetUpdatesAttributeName("value");
                    form.CloseElement();
                    form.OpenElement(27, "span");
                    form.AddAttribute(28, "class", "input-group-text cursorStyle");
                    form.AddAttribute(29, "id", "Password");
                    form.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowOldPasswordEvent));
                    form.AddContent(31, ShowOldPassword ? UI.Password_Hide : UI.Password_Show);
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();

                    form.OpenElement(33, "div");
                    form.AddAttribute(34, "class", "form-group");
                    form.OpenElement(35, "div");
                    form.AddAttribute(36, "class", "input-group mb-3");
                    form.OpenElement(37, "input");
                    // Same pattern as the current-password block, driven here by ShowPassword and
                    // bound to pu.NewPassword.
                    form.AddAttribute(38, "type", ShowPassword ? "text" : "password");
                    form.AddAttribute(39, "class", "form-control");
                    form.AddAttribute(40, "placeholder", UI.ChangePassword_NewPassword);
                    form.AddAttribute(41, "aria-label", UI.ChangePassword_PasswordAria);
                    form.AddAttribute(42, "aria-describedby", "Password");
                    form.AddAttribute(43, "value", BindConverter.FormatValue(pu.NewPassword));
                    form.AddAttribute(44, "onchange", EventCallback.Factory.CreateBinder(this, value => pu.NewPassword = value, pu.NewPassword));
                    form.SetUpdatesAttributeName("value");
                    form.CloseElement();
                    form.OpenElement(46, "span");
                    form.AddAttribute(47, "class", "input-group-text cursorStyle");
                    form.AddAttribute(48, "id", "Password");
                    form.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPasswordEvent));
                    form.AddContent(50, ShowPassword ? UI.Password_Hide : UI.Password_Show);
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();

                    form.OpenElement(52, "div");
                    form.AddAttribute(53, "class", "form-group");
                    form.OpenElement(54, "div");
                    form.AddAttribute(55, "class", "input-group mb-3");
                    form.OpenElement(56, "input");
                    // The confirmation field repeats the pattern with its own ShowConfirmPassword
                    // flag and pu.ConfirmPassword.
                    form.AddAttribute(57, "type", ShowConfirmPassword ? "text" : "password");
                    form.AddAttribute(58, "class", "form-control");
                    form.AddAttribute(59, "placeholder", UI.ChangePassword_ConfirmPassword);
                    form.AddAttribute(60, "aria-label", UI.ChangePassword_ConfirmPasswordAria);
                    form.AddAttribute(61, "aria-describedby", "Confirm-Password");
                    form.AddAttribute(62, "value", BindConverter.FormatValue(pu.ConfirmPassword));
                    form.AddAttribute(63, "onchange", EventCallback.Factory.CreateBinder(this, value => pu.ConfirmPassword = value, pu.ConfirmPassword));
                    form.SetUpdatesAttributeName("value");
                    form.CloseElement();
                    form.OpenElement(65, "span");
                    form.AddAttribute(66, "class", "input-group-text cursorStyle");
                    form.AddAttribute(67, "id", "ConfirmPassword");
                    form.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowConfirmPasswordEvent));
                    form.AddContent(69, ShowConfirmPassword ? UI.Password_Hide : UI.Password_Show);
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();

                    // Placed after the inputs, the summary lists the failing rules held by the
                    // EditContext once a submit or field change triggers validation.
                    form.OpenComponent<ValidationSummary>(71);
                    form.CloseComponent();

                    form.OpenElement(73, "div");
                    form.AddAttribute(74, "class", "d-flex justify-content-end");
                    // Cancel is a link to settings, so leaving this way discards the DTO without
                    // validating it or calling the service.
                    form.OpenElement(75, "a");
                    form.AddAttribute(76, "class", "btn btn-secondary me-2");
                    form.AddAttribute(77, "type", "button");
                    form.AddAttribute(78, "href", "settings");
                    form.AddContent(79, UI._Cancel);
                    form.CloseElement();
                    // This submit button starts EditForm validation and, when validation passes,
                    // HandleUpdate.
                    form.OpenElement(81, "button");
                    form.AddAttribute(82, "class", "btn btn-primary ");
                    form.AddAttribute(83, "type", "submit");
                    form.AddContent(84, UI._Change);
                    form.CloseElement();
                    form.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
