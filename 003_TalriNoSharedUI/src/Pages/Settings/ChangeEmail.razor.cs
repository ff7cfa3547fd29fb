/*
 * Renders a page where the user enters the current password and a new email address, both bound
 * into one ChangeEmailDto held for the life of the component. When a submit passes the DTO's
 * data-annotation rules, HandleUpdate sends that DTO to the authentication service. A positive
 * Flag raises a success notice and moves to the settings page. Any other result raises an error
 * notice carrying the service's message and leaves the form filled in. The show/hide toggle only
 * flips a flag that the next render reads to switch the password input's type.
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
    [Route("/settings/changeemail")]
    public class ChangeEmail : JSComponentBase
    {
        [Inject]
        NavigationManager NavManager { get; set; }

        [Inject]
        private IAuthenticationService AccountService { get; set; }

        [Inject]
        private AuthenticationStateProvider authStateProvider { get; set; }

        /// <summary>
        /// This is the EditForm model and the target of both input binders, so what the inputs hold
        /// is exactly what HandleUpdate sends. It is created with the component, so the form
        /// renders from the first pass.
        /// </summary>
        ChangeEmailDto ce = new();
        public bool ShowPassword { get; set; }

        /// <summary>
        /// Runs from the span's click callback, which is bound to this component. The component
        /// therefore re-renders afterwards and the password input switches between the password and
        /// text types.
        /// </summary>
        private void ShowPasswordEvent()
        {
            ShowPassword = !ShowPassword;

        }

        
        /// <summary>
        /// Reached only through OnValidSubmit, so DataAnnotationsValidator has already accepted ce.
        /// An invalid form shows its messages in the ValidationSummary and never calls the service.
        /// </summary>
        private async Task HandleUpdate()
        {
            
            var response = await this.AccountService.ChangeEmail(ce);

            if (response.Flag)
            {
                NotificationService.AddNotification(enmNotificationType.Success,UI.ChangeEmail_ConfirmEmail_Title,UI.ChangeEmail_ConfirmEmail_Body);
                // The relative path is resolved against the app's base URI, not against the
                // current page's address.
                Navigation.NavigateTo("settings");
            }
            else
            {
                // On failure ce keeps what the user typed, so they can correct the fields and
                // submit again.
                NotificationService.AddNotification(enmNotificationType.Error, UI.ChangeEmail_ErrorEmailChange_Title, response.Message);
            }
        }

        /// <summary>
        /// Each sequence number must stay the same for its source position across renders, because
        /// the diff matches frames by them. They need not be consecutive.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-body");
            builder.OpenElement(4, "h1");
            builder.AddContent(5, UI.ChangeEmail_Title);
            builder.CloseElement();
            builder.AddMarkupContent(6, "<hr>");
            if (ce != null)
            {
                builder.OpenComponent<EditForm>(7);
                builder.AddComponentParameter(8, "Model", ce);
                builder.AddComponentParameter(9, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleUpdate));
                builder.AddComponentParameter(10, "class", "mt-3");
                // The form body is a fragment over the EditContext. The validator placed first
                // attaches the DTO's data-annotation checks to that context.
                builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(12);
                    form.CloseComponent();

                    form.OpenElement(14, "div");
                    form.AddAttribute(15, "class", "form-group");
                    form.OpenElement(16, "div");
                    form.AddAttribute(17, "class", "input-group mb-3");
                    form.OpenElement(18, "input");
                    form.AddAttribute(19, "type", ShowPassword ? "text" : "password");
                    form.AddAttribute(20, "class", "form-control");
                    form.AddAttribute(21, "placeholder", UI.ChangeEmail_CurrentPassword);
                    form.AddAttribute(22, "aria-label", "Password");
                    form.AddAttribute(23, "aria-describedby", "Password");
                    // Two-way binding written by hand: value shows the field, and onchange writes
                    // the browser's value back when the input commits a change (on blur or Enter),
                    // not on each keystroke.
                    form.AddAttribute(24, "value", BindConverter.FormatValue(ce.Password));
                    form.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, value => ce.Password = value, ce.Password));
                    // Marks onchange as the handler that updates value, so the renderer keeps the
                    // user's text instead of reapplying an older value.
                    form.SetUpdatesAttributeName("value");
                    form.CloseElement();
                    form.OpenElement(27, "span");
                    form.AddAttribute(28, "class", "input-group-text cursorStyle");
                    form.AddAttribute(29, "id", "Password");
                    // Clicking the span flips visibility. Its label swaps between the hide and
                    // show texts to match the current state.
                    form.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPasswordEvent));
                    form.AddContent(31, ShowPassword ? UI.Password_Hide : UI.Password_Show);
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();

                    form.OpenElement(33, "div");
                    form.AddAttribute(34, "class", "form-group mb-3");
                    form.OpenElement(35, "input");
                    form.AddAttribute(36, "class", "form-control");
                    form.AddAttribute(37, "type", "email");
                    form.AddAttribute(38, "placeholder", UI.ChangeEmail_NewEmail);
                    form.AddAttribute(39, "value", BindConverter.FormatValue(ce.NewEmail));
                    form.AddAttribute(40, "onchange", EventCallback.Factory.CreateBinder(this, value => ce.NewEmail = value, ce.NewEmail));
                    form.SetUpdatesAttributeName("value");
                    form.CloseElement();
                    form.CloseElement();

                    form.OpenComponent<ValidationSummary>(42);
                    form.CloseComponent();

                    form.OpenElement(44, "div");
                    form.AddAttribute(45, "class", "d-flex justify-content-end");
                    // Cancel is a plain link back to settings, so it leaves without validating ce
                    // or calling the service.
                    form.OpenElement(46, "a");
                    form.AddAttribute(47, "class", "btn btn-secondary me-2");
                    form.AddAttribute(48, "type", "button");
                    form.AddAttribute(49, "href", "settings");
                    form.AddContent(50, UI._Cancel);
                    form.CloseElement();
                    form.OpenElement(52, "button");
                    form.AddAttribute(53, "class", "btn btn-primary ");
                    form.AddAttribute(54, "type", "submit");
                    form.AddContent(55, UI._Change);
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
