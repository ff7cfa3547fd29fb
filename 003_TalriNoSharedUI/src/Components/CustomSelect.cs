/*
 * Implements a dropdown select over arbitrary objects: a button shows the chosen item's text, and
 * when opened a panel lists the options under a filter box. The parent supplies Options plus
 * IdSelector and TextSelector to read an id and a label from each object, and picks are reported
 * as the id through OnSelectedValueChanged. No filtering happens here: each keystroke goes out
 * through OnFiltering, and the list shown is whatever Options the parent passes next. After first
 * render a document click listener is registered in JavaScript under a GUID key to call
 * CloseDropdown, and DisposeAsync removes it by the same key.
 */
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using TalriNo.Shared.Models;


namespace TalriNo.SharedUI.Components;

public class CustomSelect : ComponentBase, IAsyncDisposable
{
    [Inject]
    protected IJSRuntime JSRuntime { get; set; }
    private ElementReference dropdownElement;
    /// <summary>
    /// Created on first render and handed to the script; disposed with the component.
    /// </summary>
    private DotNetObjectReference<CustomSelect>? dotNetReference;
    // Names this component's click-outside listener in sharedui.js; the element can't, as it has
    // left the page by the time the component is disposed.
    private readonly string clickOutsideKey = Guid.NewGuid().ToString();

    /// <summary>
    /// Enumerated twice per render, once by Any and once by foreach, so a lazy sequence is
    /// evaluated twice.
    /// </summary>
    [Parameter]
    public IEnumerable<object> Options { get; set; } = new List<object>();

    /// <summary>
    /// A null selector throws as soon as text or an id is read from an option, in rendering or in
    /// selection.
    /// </summary>
    [Parameter]
    public Func<object, int> IdSelector { get; set; }

    [Parameter]
    public Func<object, string> TextSelector { get; set; }

    [Parameter]
    public EventCallback<int?> OnSelectedValueChanged { get; set; }

    [Parameter]
    public EventCallback<string> OnFiltering { get; set; }

    /// <summary>
    /// Reading returns the current selection; each time the parent passes this parameter it
    /// replaces SelectedOption.
    /// </summary>
    [Parameter]
    public object DefaultValue
    {
        get => SelectedOption;
        set
        {
            SelectedOption = value;
        }
    }

    private bool IsOpen { get; set; }
    private object SelectedOption { get; set; }
    private string FilterText { get; set; } = "";

    /// <summary>
    /// With nothing selected the button shows a fixed placeholder text instead of calling
    /// TextSelector.
    /// </summary>
    private string SelectedText => SelectedOption == null ? "Vyberte položku" : GetText(SelectedOption);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dropdown");
        // Keeps clicks inside the dropdown from reaching onclick handlers of enclosing elements.
        builder.AddEventStopPropagationAttribute(2, "onclick", true);
        builder.AddElementReferenceCapture(3, element => dropdownElement = element);

        builder.OpenElement(4, "button");
        builder.AddAttribute(5, "class", "form-select");
        builder.AddAttribute(6, "type", "button");
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDropdown));
        builder.AddContent(8, SelectedText);
        builder.CloseElement();

        if (IsOpen)
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "dropdown-menu show");
            builder.AddAttribute(11, "style", "display: block;width:100%;");

            builder.OpenElement(12, "input");
            builder.AddAttribute(13, "type", "text");
            builder.AddAttribute(14, "class", "form-control");
            builder.AddAttribute(15, "placeholder", "Filtrujte...");
            builder.AddAttribute(16, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, FilterOptions));
            builder.AddAttribute(17, "value", BindConverter.FormatValue(FilterText));
            builder.AddAttribute(18, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => FilterText = value, FilterText));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            if (Options.Any())
            {
                foreach (var option in Options)
                {
                    builder.OpenElement(19, "a");
                    builder.AddAttribute(20, "class", "dropdown-item");
                    // A foreach variable is fresh on each iteration, so every item's lambda
                    // selects its own option.
                    builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectOption(option)));
                    builder.AddContent(22, GetText(option));
                    builder.CloseElement();
                }
            }
            else
            {
                // Shown whenever the parent's Options is empty, including after a filter that
                // matched nothing.
                builder.AddMarkupContent(23, "<a class=\"dropdown-item disabled\">Žádné výsledky</a>");
            }

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(24, "\r\n\r\n");
        builder.AddMarkupContent(25, "<script>\r\n    window.registerClickOutside = (dropdownElement, dotNetObject) => {\r\n    document.addEventListener('click', (event) => {\r\n    if (!dropdownElement.contains(event.target)) {\r\n    dotNetObject.invokeMethodAsync('CloseDropdown');\r\n    }\r\n    });\r\n    };\r\n\r\n    window.unregisterClickOutside = (dropdownElement) => {\r\n    document.removeEventListener('click', (event) => {\r\n    if (!dropdownElement.contains(event.target)) {\r\n    dotNetObject.invokeMethodAsync('CloseDropdown');\r\n    }\r\n    });\r\n    };\r\n</script>");
    }

    private void ToggleDropdown() => IsOpen = !IsOpen;

    private void SelectOption(object option)
    {
        SelectedOption = option;
        IsOpen = false;

        // Sends the id, not the object; the state set above shows on the re-render that follows
        // this handler.
        OnSelectedValueChanged.InvokeAsync(IdSelector(option));
    }

    private string GetText(object option) => TextSelector(option);

    private void FilterOptions(ChangeEventArgs e)
    {
        // The text is kept while the panel is open and is not cleared on close, so reopening shows
        // the last filter.
        FilterText = e.Value?.ToString() ?? "";

        OnFiltering.InvokeAsync(FilterText);

    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The element reference is only filled after the first render, so registration waits until
        // then; the .NET handle is created inside the same call.
        if (firstRender)
        {
            // Register the click outside event handler
            await JSRuntime.InvokeVoidAsync("sharedui.registerClickOutside", clickOutsideKey, dropdownElement, dotNetReference = DotNetObjectReference.Create(this));
        }
    }

    [JSInvokable]
    public void CloseDropdown()
    {
        // Invoked from JavaScript outside Blazor's event pipeline, so a re-render has to be
        // requested explicitly.
        IsOpen = false;
        StateHasChanged();
    }

    /// <summary>
    /// The listener is removed by its key before the handle is released, so the script stops
    /// calling a disposed reference.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // Unregister the event handler when the component is disposed
        await JSRuntime.InvokeVoidAsync("sharedui.unregisterClickOutside", clickOutsideKey);
        dotNetReference?.Dispose();
    }
}
