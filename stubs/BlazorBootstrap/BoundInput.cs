// Stand-in for the unserved Blazor.Bootstrap package, written from its callers in
// 003_TalriNoSharedUI: the part that NumberInput and TimeInput share.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorBootstrap;

/// <summary>
/// Renders an input bound through Value/ValueChanged/ValueExpression. Inside an EditForm it
/// reports the change to the EditContext and takes its validation classes; without one it just
/// binds.
/// </summary>
public abstract class BoundInput<TValue> : ComponentBase
{
    [CascadingParameter] private EditContext? EditContext { get; set; }

    [Parameter] public string? Id { get; set; }
    [Parameter] public string? Class { get; set; }
    [Parameter] public TValue? Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }

    /// <summary>The input's type attribute.</summary>
    protected abstract string InputType { get; }

    /// <summary>The value as the input shows it.</summary>
    protected abstract string? FormattedValue { get; }

    protected virtual string? PlaceholderText => null;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var css = "form-control";
        if (!string.IsNullOrEmpty(Class) && Class != css)
            css += " " + Class;
        if (EditContext != null && ValueExpression != null)
            css += " " + EditContext.FieldCssClass(FieldIdentifier.Create(ValueExpression));
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", InputType);
        builder.AddAttribute(2, "id", Id);
        builder.AddAttribute(3, "class", css.TrimEnd());
        builder.AddAttribute(4, "placeholder", PlaceholderText);
        builder.AddAttribute(5, "value", FormattedValue);
        builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
        {
            // Text that does not convert leaves the value as it was.
            if (!BindConverter.TryConvertTo<TValue>(e.Value?.ToString(), CultureInfo.InvariantCulture, out var newValue))
                return;
            Value = newValue;
            await ValueChanged.InvokeAsync(newValue!);
            if (EditContext != null && ValueExpression != null)
                EditContext.NotifyFieldChanged(FieldIdentifier.Create(ValueExpression));
        }));
        builder.CloseElement();
    }
}
