// Stand-in for the unserved Blazor.Bootstrap package, written from its callers in
// 003_TalriNoSharedUI: only the members they use.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorBootstrap;

/// <summary>
/// An input of type time (hours and minutes), bound through Value/ValueChanged/ValueExpression.
/// </summary>
public class TimeInput<TValue> : ComponentBase
{
    [CascadingParameter] private EditContext? EditContext { get; set; }

    [Parameter] public string? Id { get; set; }
    [Parameter] public string? Class { get; set; }
    [Parameter] public TValue? Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) =>
        BoundInput.Render<TValue>(builder, this, "time", Id, Class, null,
            (Value as IFormattable)?.ToString("HH:mm", CultureInfo.InvariantCulture), EditContext, ValueExpression, SetValueAsync);

    private Task SetValueAsync(TValue? value)
    {
        Value = value;
        return ValueChanged.InvokeAsync(value!);
    }
}
