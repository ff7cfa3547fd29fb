/*
 * Renders a settings page that depends on whether the server was reachable when the page loaded.
 * When it was, the page shows the user name, a masked password and the e-mail with links to their
 * change pages, a nickname form and an export button; otherwise it shows only an offline message.
 * OnInitializedAsync fills the displayed fields from the current authentication state's claims and
 * creates the SettingsUpdateDto that the nickname form edits. Submitting the form sends that DTO
 * through the account service and, on success, passes the new nickname to the layout service.
 * Export downloads trip data as a zip file, through JavaScript in the browser and through the
 * client service on other hosts.
 */
using Blazored.LocalStorage;
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Authentication;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Layout;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Settings;

[Layout(typeof(SystemLayout))]
[Route("/settings")]
public class Settings : JSComponentBase
{
    [Inject]
    private IJSRuntime JS { get; set; }
    [Inject]
    private iTalriNoService TalriNoService { get; set; }
    [Inject]
    private ILayoutService LayoutService { get; set; }
    [Inject]
    private NavigationManager NavManager { get; set; }
    [Inject]
    private IAuthenticationService AccountService { get; set; }
    [Inject]
    private AuthenticationStateProvider authStateProvider { get; set; }

    /// <summary>
    /// Set to an empty string when an authenticated user has no e-mail claim; stays null for an
    /// anonymous user, and null content renders nothing.
    /// </summary>
    private string email;
    private string userName;
    /// <summary>
    /// Model of the nickname form. It stays null until an authenticated user is found, and while
    /// null the nickname row is not rendered.
    /// </summary>
    SettingsUpdateDto su;
    /// <summary>
    /// Read once in OnInitializedAsync and not refreshed afterwards, so the page keeps its online
    /// or offline layout for the life of this component.
    /// </summary>
    private bool isOnline = true; //to know if server is available

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card-body");

        builder.OpenElement(4, "h1");
        builder.AddContent(5, UI.Settings_Title);
        builder.CloseElement();
        builder.AddMarkupContent(6, "<hr>");

        // Everything below the title depends on this load-time snapshot; Export still rechecks
        // clientService.IsOnline() at click time.
        if (isOnline)
        {
            builder.OpenElement(7, "table");
            builder.AddAttribute(8, "class", "table");
            builder.OpenElement(9, "tbody");

            // user name
            builder.OpenElement(10, "tr");
            builder.OpenElement(11, "th");
            builder.AddContent(12, UI.Settings_UserName_Label);
            builder.CloseElement();
            builder.OpenElement(14, "td");
            builder.AddContent(15, userName);
            builder.CloseElement();
            builder.CloseElement();

            // password
            builder.OpenElement(17, "tr");
            builder.OpenElement(18, "th");
            builder.AddContent(19, UI.Settings_Password_Label);
            builder.CloseElement();
            builder.OpenElement(21, "td");
            builder.OpenElement(22, "a");
            builder.AddAttribute(23, "href", "settings/changepassword");
            builder.OpenElement(24, "i");
            builder.AddAttribute(25, "class", "fas fa-pencil-alt");
            builder.AddAttribute(26, "title", UI.Change_Tooltip);
            builder.CloseElement();
            builder.CloseElement();
            // A fixed mask; no password value is loaded into this page.
            builder.AddContent(27, " ********");
            builder.CloseElement();
            builder.CloseElement();

            // e-mail
            builder.OpenElement(29, "tr");
            builder.OpenElement(30, "th");
            builder.AddContent(31, UI.Register_Email_Label);
            builder.CloseElement();
            builder.OpenElement(33, "td");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "style", "margin-bottom:1ex;");
            builder.OpenElement(36, "a");
            builder.AddAttribute(37, "href", "settings/changeemail");
            builder.OpenElement(38, "i");
            builder.AddAttribute(39, "class", "fas fa-pencil-alt");
            builder.AddAttribute(40, "title", UI.Change_Tooltip);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddContent(41, " ");
            builder.AddContent(42, email);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // nickname
            if (su != null)
            {
                // Rendered only when OnInitializedAsync found an authenticated user and created
                // su.
                builder.OpenElement(43, "tr");
                builder.OpenElement(44, "th");
                builder.AddContent(45, UI.Settings_NickName_Label);
                builder.CloseElement();
                builder.OpenElement(47, "td");
                builder.OpenComponent<EditForm>(48);
                builder.AddComponentParameter(49, nameof(EditForm.Model), su);
                // OnValidSubmit calls HandleUpdate only after the DataAnnotationsValidator below
                // finds no errors on su; otherwise the failures are listed by the
                // ValidationSummary.
                builder.AddComponentParameter(50, nameof(EditForm.OnValidSubmit), EventCallback.Factory.Create<EditContext>(this, HandleUpdate));
                builder.AddComponentParameter(51, nameof(EditForm.ChildContent), (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(52);
                    form.CloseComponent();

                    form.OpenElement(54, "div");
                    form.AddAttribute(55, "class", "d-flex");
                    form.OpenElement(56, "input");
                    form.AddAttribute(57, "class", "form-control me-2");
                    form.AddAttribute(58, "placeholder", UI.Settings_NickName_Label);
                    form.AddAttribute(59, "value", BindConverter.FormatValue(su.NickName));
                    // Manual two-way binding. The binder writes the typed text back into
                    // su.NickName when the change is committed, on blur or Enter, and
                    // SetUpdatesAttributeName tells the renderer that this element changes its own
                    // value attribute, so the renderer's copy stays in step with what the user
                    // typed.
                    form.AddAttribute(60, "onchange", EventCallback.Factory.CreateBinder(this, value => su.NickName = value, su.NickName));
                    form.SetUpdatesAttributeName("value");
                    form.CloseElement();
                    form.OpenElement(62, "button");
                    form.AddAttribute(63, "class", "btn btn-primary");
                    form.AddAttribute(64, "type", "submit");
                    form.AddContent(65, UI._Change);
                    form.CloseElement();
                    form.CloseElement();

                    form.OpenComponent<ValidationSummary>(67);
                    form.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // export
            builder.OpenElement(68, "tr");
            builder.OpenElement(69, "th");
            builder.AddContent(70, UI.Settings_ExportDataToFile);
            builder.CloseElement();
            builder.OpenElement(72, "td");
            builder.OpenComponent<Button>(73);
            // Export runs on each click and does nothing if the client service reports offline at
            // that moment.
            builder.AddComponentParameter(74, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Export));
            builder.AddComponentParameter(75, "Class", "btn btn-secondary");
            builder.AddComponentParameter(76, "ChildContent", (RenderFragment)(content => content.AddContent(77, UI.Settings_Export)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(78, "p");
            builder.AddContent(79, UI.Settings_Offline_text);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override
    async Task OnInitializedAsync()
    {
        // Set before the first await, so the first render, which happens when the await below
        // yields, already uses the right layout.
        isOnline = clientService.IsOnline();
        // Get the current user's authentication state
        var authState = await authStateProvider.GetAuthenticationStateAsync();
        var user = authState.User;

        // Check if the user is authenticated
        if (user.Identity.IsAuthenticated)
        {
            // Identity.Name becomes the initial nickname. The e-mail comes from the standard
            // e-mail claim type and the user name from a claim literally named username, each
            // falling back to an empty string when absent.
            var nickName = user.Identity.Name;
            email = user.FindFirst(c => c.Type == System.Security.Claims.ClaimTypes.Email)?.Value;
            if (email == null) email = "";
            userName = user.FindFirst(c => c.Type == "username")?.Value;
            if (userName == null) userName = "";

            // The DTO starts with only the nickname set; the form edits this same instance and
            // HandleUpdate sends it.
            su = new()
            {
                NickName = nickName
            };
        }
    }

    /// <summary>
    /// Sends the whole su DTO. If response.Flag is set, the layout service is told the new nickname
    /// and a success notice is shown; otherwise the response's Message becomes the text of the
    /// error notice. The form keeps the edited value in both cases.
    /// </summary>
    private async Task HandleUpdate()
    {
        var response = await AccountService.SettingsUpdate(su);
        if (response.Flag)
        {
            LayoutService.NickNameHasChanged(su.NickName);
            NotificationService.AddNotification(enmNotificationType.Success, UI.Settings_NickNameChange_Success_Title, UI.Settings_NickNameChange_Success_Message);
        }
        else
        {
            NotificationService.AddNotification(enmNotificationType.Error, UI.Settings_NickNameChange_Error_Title, response.Message);
        }
    }

    /// <summary>
    /// The zip file name is fixed and passed unchanged to the download or save call.
    /// </summary>
    private async Task Export()
    {
        string fileName = "TalriNo_export.zip";
        if (clientService.IsOnline())
        {
           
            var stream = await TalriNoService.TripsExportToFileAsync();
            // In the browser the stream is handed to a JavaScript function named
            // downloadFileFromStream through a DotNetStreamReference, which lets script read the
            // .NET stream; the using declaration disposes that reference when the method ends.
            // Other hosts save the stream through clientService.SaveFileAsync.
            if (OperatingSystem.IsBrowser())
            {
                using var streamRef = new DotNetStreamReference(stream);
                await JS.InvokeVoidAsync("downloadFileFromStream", fileName, streamRef);
            }
            else
            {
                 await clientService.SaveFileAsync(fileName, stream);
            }
        }
    }

}
