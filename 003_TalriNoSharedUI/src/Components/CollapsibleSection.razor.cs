/*
 * Renders a heading row with a chevron button and a clickable title that both toggle a collapsible
 * body, plus an optional menu on the right. IsCollapsed follows the two-way binding pattern: a
 * click flips it locally, the component re-renders, and the new value is reported through
 * IsCollapsedChanged so a parent bound with @bind-IsCollapsed stays in step. Collapse and Expand
 * let a parent holding a reference change the state from code, and they fire the callback only
 * when the state actually changes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.SharedUI.Pages.Base;

namespace TalriNo.SharedUI.Components;

public class CollapsibleSection : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public RenderFragment ResponsiveMenuContent { get; set; }

    [Parameter]
    public string Title { get; set; } = string.Empty;

    [Parameter]
    public bool IsCollapsed { get; set; }

    [Parameter]
    public EventCallback<bool> IsCollapsedChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "collpsible-section-heading nav nav-small justify-content-between align-items-center mb-2 pe-2");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex align-items-center flex-grow-1");

        builder.OpenElement(4, "button");
        builder.AddAttribute(5, "class", "btn btn-link nav-link");
        builder.AddAttribute(6, "type", "button");
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleContent));
        builder.OpenElement(8, "i");
        // Chevron points down while collapsed and up while expanded.
        builder.AddAttribute(9, "class", "fa-solid " + (IsCollapsed ? "fa-chevron-down" : "fa-chevron-up"));
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(10, "\r\n        ");
        builder.OpenElement(11, "h5");
        builder.AddAttribute(12, "class", "mb-0");
        builder.AddAttribute(13, "role", "button");
        builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleContent));
        builder.AddContent(15, Title);
        builder.CloseElement();
        builder.CloseElement();

        // When no fragment is supplied the menu container is left out entirely, so no empty div
        // takes space in the row.
        if (ResponsiveMenuContent != null)
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "responsive-menu-container");
            builder.AddContent(18, ResponsiveMenuContent);
            builder.CloseElement();
        }

        builder.CloseElement();

        // The body is removed from the tree rather than hidden, so child components inside it are
        // disposed on collapse and created anew on expand.
        if (!IsCollapsed)
        {
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "mb-2");
            builder.AddContent(21, ChildContent);
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Shared by the button and the title; the parent's next render can overwrite the flipped value
    /// unless the parent handles IsCollapsedChanged.
    /// </summary>
    private async Task ToggleContent()
    {
        IsCollapsed = !IsCollapsed;
        await IsCollapsedChanged.InvokeAsync(IsCollapsed);
    }

    // Public methods for programmatic control
    public async Task Collapse()
    {
        // This is not an event handler of this component, so it does not re-render itself; the
        // view changes once the parent re-renders and passes the new value back.
        if (!IsCollapsed)
        {
            IsCollapsed = true;
            await IsCollapsedChanged.InvokeAsync(true);
        }
    }

    public async Task Expand()
    {
        if (IsCollapsed)
        {
            IsCollapsed = false;
            await IsCollapsedChanged.InvokeAsync(false);
        }
    }
}
