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
internal static class BoundInput
{
    public static void Render<TValue>(RenderTreeBuilder builder, ComponentBase owner, string type, string? id, string? cssClass,
        string? placeholder, string? value, EditContext? editContext, Expression<Func<TValue>>? valueExpression,
        Func<TValue?, Task> setValue)
    {
        var css = "form-control";
        if (!string.IsNullOrEmpty(cssClass) && cssClass != css)
            css += " " + cssClass;
        if (editContext != null && valueExpression != null)
            css += " " + editContext.FieldCssClass(FieldIdentifier.Create(valueExpression));
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", type);
        builder.AddAttribute(2, "id", id);
        builder.AddAttribute(3, "class", css.TrimEnd());
        builder.AddAttribute(4, "placeholder", placeholder);
        builder.AddAttribute(5, "value", value);
        builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(owner, async e =>
        {
            // Text that does not convert leaves the value as it was.
            if (!BindConverter.TryConvertTo<TValue>(e.Value?.ToString(), CultureInfo.InvariantCulture, out var newValue))
                return;
            await setValue(newValue);
            if (editContext != null && valueExpression != null)
                editContext.NotifyFieldChanged(FieldIdentifier.Create(valueExpression));
        }));
        builder.CloseElement();
    }
}
