/*
 * Renders a page where the user picks between the online and offline variant and turns maps on or
 * off, writing each choice straight into the injected client service, and shows a collapsible
 * connection status panel. On the first render the page subscribes to the service's
 * OnlineStatusChanged event, refreshes the status fields once, and reads the current URL's query
 * to raise an error notification when httpexception=true is present. UpdateConnectionStatus is the
 * single place that copies connection type and validation state from the service into fields and
 * forces offline mode when online is unavailable. Dispose removes the event subscription.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Services;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Layout;

namespace TalriNo.SharedUI.Pages.Offline;

[Layout(typeof(SystemLayout))]
[Route("/offlineControl")]
public class OfflineControl : ComponentBase, IDisposable
{
    [Inject]
    private NavigationManager navManager { get; set; }
    [Inject]
    private INotificationService notificationService { get; set; }
    [Inject]
    private iClientService clientService { get; set; }

    /// <summary>
    /// Shown in the status panel until the first UpdateConnectionStatus call replaces it with the
    /// value from clientService.GetConnectionType().
    /// </summary>
    private string connectionType = "Neznámý";
    /// <summary>
    /// Copied from clientService.GetValidatedStatus() on each status update, and displayed only
    /// while online is available.
    /// </summary>
    private bool isValidated = false;

    /// <summary>
    /// Builds the markup by hand. The numbers passed to each builder call are sequence numbers the
    /// renderer uses to match frames between renders, so when editing keep each number tied to its
    /// source position and never reuse one within the same builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "h1");
        builder.AddAttribute(1, "class", "mb-4");
        builder.AddContent(2, UI.offlineControl_connectionModeCheck);
        builder.CloseElement();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "mb-3");
        builder.AddContent(6, UI.offlineControl_offlineModeInfo);
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "card mb-4");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "card-header");
        builder.AddContent(12, UI.offlineControl_setAppMode);
        builder.CloseElement();
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "card-body");

        // connection mode
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "d-flex");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "form-check me-3");
        builder.OpenElement(20, "input");
        builder.AddAttribute(21, "class", "form-check-input");
        builder.AddAttribute(22, "type", "radio");
        builder.AddAttribute(23, "name", "connectionMode");
        builder.AddAttribute(24, "id", "onlineMode");
        builder.AddAttribute(25, "value", "online");
        // Both radios of this group share SetConnectionMode, which tells them apart only by the
        // value attribute, so the values online and offline must stay in step with the string
        // check there.
        builder.AddAttribute(26, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, SetConnectionMode));
        // A bool attribute is emitted only when true, so exactly one of the two radios is checked,
        // taken from UseOfflineVariant on each render rather than through binding.
        builder.AddAttribute(27, "checked", !clientService.UseOfflineVariant);
        // While clientService.IsOnlineEnable() is false the online radio is disabled, so the user
        // cannot leave offline mode from this page.
        builder.AddAttribute(28, "disabled", !clientService.IsOnlineEnable());
        builder.CloseElement();
        builder.OpenElement(30, "label");
        builder.AddAttribute(31, "class", "form-check-label");
        builder.AddAttribute(32, "for", "onlineMode");
        builder.AddContent(33, UI.offlineControl_onlineMode);
        builder.AddContent(34, " ");
        // Null content adds nothing, so the not-available suffix appears only while online is
        // unavailable.
        builder.AddContent(35, clientService.IsOnlineEnable() ? null : UI.offlineControl_notAvailable);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "form-check");
        builder.OpenElement(39, "input");
        builder.AddAttribute(40, "class", "form-check-input");
        builder.AddAttribute(41, "type", "radio");
        builder.AddAttribute(42, "name", "connectionMode");
        builder.AddAttribute(43, "id", "offlineMode");
        builder.AddAttribute(44, "value", "offline");
        builder.AddAttribute(45, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, SetConnectionMode));
        builder.AddAttribute(46, "checked", clientService.UseOfflineVariant);
        builder.CloseElement();
        builder.OpenElement(48, "label");
        builder.AddAttribute(49, "class", "form-check-label");
        builder.AddAttribute(50, "for", "offlineMode");
        builder.AddContent(51, UI.offlineControl_offlineMode);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // maps
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "d-flex");
        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "class", "form-check me-3");
        builder.OpenElement(57, "input");
        builder.AddAttribute(58, "class", "form-check-input");
        builder.AddAttribute(59, "type", "radio");
        builder.AddAttribute(60, "name", "useMaps");
        builder.AddAttribute(61, "id", "use");
        builder.AddAttribute(62, "value", "use");
        // SetUseMaps checks for the value use, so any other value, including notuse, turns maps
        // off.
        builder.AddAttribute(63, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, SetUseMaps));
        builder.AddAttribute(64, "checked", clientService.UseMaps);
        builder.CloseElement();
        // Fixed label text inserted as literal HTML markup instead of a resource string.
        builder.AddMarkupContent(66, "<label class=\"form-check-label\" for=\"use\">používat mapy</label>");
        builder.CloseElement();
        builder.OpenElement(68, "div");
        builder.AddAttribute(69, "class", "form-check");
        builder.OpenElement(70, "input");
        builder.AddAttribute(71, "class", "form-check-input");
        builder.AddAttribute(72, "type", "radio");
        builder.AddAttribute(73, "name", "useMaps");
        builder.AddAttribute(74, "id", "notuse");
        builder.AddAttribute(75, "value", "notuse");
        builder.AddAttribute(76, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, SetUseMaps));
        builder.AddAttribute(77, "checked", !clientService.UseMaps);
        builder.CloseElement();
        builder.AddMarkupContent(79, "<label class=\"form-check-label\" for=\"notuse\">vypnout mapy</label>");
        builder.CloseElement();
        builder.CloseElement();

        // The link to the offline trips list is rendered only while clientService.IsOnline()
        // returns false.
        if (!clientService.IsOnline())
        {
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "d-flex justify-content-center mt-2");
            builder.OpenElement(82, "a");
            builder.AddAttribute(83, "class", "btn btn-dark m-2");
            builder.AddAttribute(84, "href", "offlinetrips");
            builder.AddContent(85, UI.Home_SeznamOfflineVyletu);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        // connection status
        builder.OpenComponent<CollapsibleSection>(87);
        builder.AddComponentParameter(88, "IsCollapsed", true);
        builder.AddComponentParameter(89, "Title", UI.offlineControl_connectionStatus);
        // The fragment is a closure over this component, so each time the section renders its
        // content it reads the current connectionType, isValidated and service state.
        builder.AddComponentParameter(90, "ChildContent", (RenderFragment)(section =>
        {
            section.OpenElement(91, "button");
            section.AddAttribute(92, "class", "btn btn-link");
            // The refresh button goes through the same UpdateConnectionStatus path that the
            // service event uses.
            section.AddAttribute(93, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CheckConnectionStatus));
            section.AddContent(94, UI.offlineControl_updateConnectionStatus);
            section.CloseElement();

            section.OpenElement(96, "div");
            section.AddAttribute(97, "class", "mb-3");
            section.OpenElement(98, "label");
            section.AddAttribute(99, "class", "form-label");
            section.OpenElement(100, "strong");
            section.AddContent(101, clientService.IsOnlineEnable() ? UI.offlineControl_connectionAvailable : UI.offlineControl_connectionNotAvailable);
            section.CloseElement();
            section.CloseElement();
            section.CloseElement();

            section.OpenElement(103, "div");
            section.AddAttribute(104, "class", "mb-3");
            section.OpenElement(105, "label");
            section.AddAttribute(106, "class", "form-label");
            section.AddContent(107, "Typ připojení: ");
            section.OpenElement(108, "strong");
            section.AddContent(109, connectionType);
            section.CloseElement();
            section.CloseElement();
            section.CloseElement();

            if (clientService.IsOnlineEnable())
            {
                section.OpenElement(110, "div");
                section.AddAttribute(111, "class", "mb-3");
                section.OpenElement(112, "label");
                section.AddAttribute(113, "class", "form-label");
                section.AddContent(114, "Stav validace: ");
                section.AddContent(115, isValidated ? "✓ Validováno" : "⚠ Nevalidováno");
                section.CloseElement();
                section.CloseElement();
            }
        }));
        builder.CloseComponent();
    }

    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        // Subscription, the first status read and the query check run once; later renders go
        // straight to the base call.
        if (firstRender)
        {
            // Subscribed here on the first render and removed in Dispose; without the removal the
            // service would keep a reference to this page and keep calling into it after it is
            // gone.
            clientService.OnlineStatusChanged += UpdateConnectionStatus;
            // Fills connectionType and isValidated right away instead of waiting for the first
            // OnlineStatusChanged event.
            CheckConnectionStatus();
            if (clientService.IsOnlineEnable() == false && clientService.UseOfflineVariant == false)
            {
                SetOfflineVersionOn();
            }

            // Only the query part of the current address is parsed; for example
            // …/offlineControl?httpexception=true yields the key httpexception with the value
            // true.
            var uri = new Uri(navManager.Uri);
            var queryParams = ParseQuery(uri.Query);

            
            // bool.TryParse accepts true in any letter case, so ?httpexception=True raises the
            // notification, while ?httpexception=1 or a missing key does not.
            if (queryParams.TryGetValue("httpexception", out var httpexception) && bool.TryParse(httpexception, out var parsedHttpException) && parsedHttpException)
            {            
                var notifications = new List<INotification>();
                var notification = new Notification
                {
                    Title = UI.offlineControl_errorTitle,
                    Message = UI.offlineControl_errorMessage
                };
                notifications.Add(notification);
                // The single error notification is wrapped in a group named Errors of type Error,
                // the shape AddNotificationGroup takes.
                var notificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, notifications);
                notificationService.AddNotificationGroup(notificationGroup);
            }
        }
        
        return base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Splits a raw query such as ?a=1&amp;b&amp;c=x%20y into {a: 1, b: empty, c: x y}. Empty
    /// segments from &amp;&amp; are dropped, only values are unescaped, text after a second = in a
    /// part is ignored, and a key that appears twice makes ToDictionary throw an ArgumentException.
    /// </summary>
    private Dictionary<string, string> ParseQuery(string query)
    {                
        return query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(part => part.Split('='))
            .ToDictionary(pair => pair[0], pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : string.Empty);
    }

    /// <summary>
    /// Handler for OnlineStatusChanged and for the refresh button. It forces offline mode when
    /// online is unavailable and the user is still in online mode, then copies connection type and
    /// validation state from the service and requests a render.
    /// </summary>
    private void UpdateConnectionStatus()
    {
        if (clientService.IsOnlineEnable() == false && clientService.UseOfflineVariant == false)
        {
            // Set here rather than through SetOfflineVersionOn, whose StateHasChanged would run
            // off the renderer's sync context; the InvokeAsync below renders.
            clientService.UseOfflineVariant = true;
        }

        connectionType = clientService.GetConnectionType();

        isValidated = clientService.GetValidatedStatus();

        // InvokeAsync runs StateHasChanged on the renderer's dispatcher, so the render request
        // works both from UI events and from the service event; the returned task is not awaited.
        InvokeAsync(StateHasChanged);
    }

    private void CheckConnectionStatus()
    {
        UpdateConnectionStatus();
    }

    /// <summary>
    /// e.Value carries the value attribute of the radio that changed, online or offline; anything
    /// other than online switches to the offline variant.
    /// </summary>
    private void SetConnectionMode(ChangeEventArgs e)
    {

        if (e.Value.ToString() == "online")
        {
            SetOfflineVersionOff();

        }
        else
        {
            SetOfflineVersionOn();
        }
    }

    void SetOfflineVersionOn()
    {
        // The service holds the selected mode and this page only reads it back while rendering, so
        // StateHasChanged is what makes the checked radio follow the new value.
        clientService.UseOfflineVariant = true;
        StateHasChanged();
    }

    void SetOfflineVersionOff()
    {
        clientService.UseOfflineVariant = false; //uživatel manuálně přepnul do online módu
        StateHasChanged();
    }

    /// <summary>
    /// Writes the choice to clientService.UseMaps without re-rendering; the browser already shows
    /// the clicked radio as checked, and the next render reads the same value back from the
    /// service.
    /// </summary>
    private void SetUseMaps(ChangeEventArgs e)
    {

        if (e.Value.ToString() == "use")
        {
            clientService.UseMaps = true;
        }
        else
        {
            clientService.UseMaps = false;
        }
    }


    /// <summary>
    /// Unsubscribes the handler added on the first render; removing a handler that was never added
    /// is a no-op for a C# event.
    /// </summary>
    public void Dispose()
    {
        clientService.OnlineStatusChanged -= UpdateConnectionStatus;
    }
}
