/*
 * Renders a search text box with a magnifier icon and hands it to a JavaScript autocomplete
 * script, which calls back into the component when the user picks a place. A DotNetObjectReference
 * created at initialization goes to the script on first render, together with the element Id and a
 * key read from the configuration service. The script's selection arrives in HandleOnSelection and
 * is forwarded to the parent through OnChanged. Disposal releases the reference and sets it to
 * null, and the first-render code checks for that null to skip setup once the component is gone.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Text.Json;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;
using TalriNo.SharedUI.Pages.Base;

namespace TalriNo.SharedUI.Components;

public class AutoCompletePoi : JSComponentBase
{
    [Parameter]
    public EventCallback<AddressData> OnChanged { get; set; }

    [Inject]
    protected IClientConfigurationService ConfigurationService { get; set; }

    /// <summary>
    /// Handle the script uses to call HandleOnSelection; it is null before initialization and again
    /// after disposal, so null also serves as the disposed signal.
    /// </summary>
    private DotNetObjectReference<AutoCompletePoi> objRef;
    /// <summary>
    /// Text shown in the box, updated on every keystroke by OnInputChange and again by the change
    /// binder, then written back through the value attribute.
    /// </summary>
    private string InputValue { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "position-relative");

        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "id", Id);
        builder.AddAttribute(4, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInputChange));
        builder.AddAttribute(5, "class", "form-control pe-5");
        builder.AddAttribute(6, "placeholder", UI.AutocompletePoi_Tooltip);
        builder.AddAttribute(7, "value", BindConverter.FormatValue(InputValue));
        builder.AddAttribute(8, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => InputValue = value, InputValue));
        // Tells the renderer that the change binder above keeps the value attribute in sync, the
        // same pairing a @bind directive produces.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();

        builder.AddMarkupContent(9, "\r\n    <i class=\"fa fa-search position-absolute top-50 end-0 translate-middle-y me-3\" style=\"pointer-events: none; color: #6c757d;\"></i>");
        builder.CloseElement();
    }

    private void OnInputChange(ChangeEventArgs e)
    {
        InputValue = e.Value?.ToString() ?? string.Empty;
    }

    protected override async Task OnInitializedAsync()
    {
        // Only created once; if this runs again the existing handle is kept rather than replaced.
        if (objRef == null)
        {
            objRef = DotNetObjectReference.Create(this);
        }

        await base.OnInitializedAsync();
    }

    protected override async ValueTask DisposeAsyncCore(bool disposing)
    {
        if (disposing)
        {
            objRef?.Dispose();
            objRef = null;
        }

        await base.DisposeAsyncCore(disposing);
    }
    [JSInvokable]
    public async Task HandleOnSelection(AddressData data)
    {
        await OnChanged.InvokeAsync(data);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            if (objRef == null)
            {
                return; // Component already disposed
            }

            // A load is attempted only when the key is empty and the service has not loaded yet;
            // if the service reports loaded but the key is still empty, setup is skipped without a
            // reload.
            var apiKey = ConfigurationService.MapyCzApiKey;
            
            // If not in cache, try to load configuration
            if (string.IsNullOrEmpty(apiKey))
            {
                // Check if configuration service has data loaded
                if (!ConfigurationService.IsLoaded)
                {
                    await ConfigurationService.LoadConfigurationAsync();
                    // Now try again
                    apiKey = ConfigurationService.MapyCzApiKey;
                }    
                
                // If still not available, log warning and skip initialization
                if (string.IsNullOrEmpty(apiKey))
                {
                    Console.WriteLine("MapyCz:ApiKey is not available from configuration service");
                    return;
                }
            }

            // Checked again because the await on LoadConfigurationAsync gives disposal a chance to
            // run and null objRef in the meantime.
            if (objRef == null)
            {
                return; // Component already disposed
            }

            try
            {
                // Both catches cover the circuit or the component going away during this call; in
                // those cases the box stays a plain text input with no suggestions.
                await JSRuntime.InvokeVoidAsync("window.sharedui.autocompletepoi.initialize", objRef, Id, apiKey);
            }
            catch (JSDisconnectedException)
            {
                // Circuit has been disconnected, ignore the error silently
            }
            catch (ObjectDisposedException)
            {
                // Component or objRef has been disposed, ignore the error silently
            }
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Shape of the selection the script sends; the initializers leave empty strings and a zero
    /// position for fields absent from the JSON.
    /// </summary>
    public class AddressData
    {
        public string Name { get; set; } = string.Empty;
        public string Label { get; set; } = string.Empty;
        public Position Position { get; set; } = new();
        public string Type { get; set; } = string.Empty;
        public string Location { get; set; } = string.Empty;
    }

    public class Position
    {
        public double Lon { get; set; }
        public double Lat { get; set; }
    }
}
