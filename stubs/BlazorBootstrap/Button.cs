// Stand-in for the unserved Blazor.Bootstrap package, written from its callers in
// 003_TalriNoSharedUI: only the members they use.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorBootstrap;

/// <summary>
/// Bootstrap button of type "button", so that it submits no form it sits in. Attributes that
/// match no parameter, such as <c>onclick</c>, go onto the button element.
/// </summary>
public class Button : ComponentBase
{
    [Parameter] public ButtonColor Color { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public string? Class { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var css = Color switch
        {
            ButtonColor.Primary => "btn btn-primary",
            ButtonColor.Secondary => "btn btn-secondary",
            _ => "btn",
        };
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", string.IsNullOrEmpty(Class) ? css : css + " " + Class);
        builder.AddAttribute(3, "disabled", Disabled);
        builder.AddMultipleAttributes(4, AdditionalAttributes);
        builder.AddContent(5, ChildContent);
        builder.CloseElement();
    }
}
