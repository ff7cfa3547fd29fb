// Stand-in for the unserved Blazor.Bootstrap package, written from its callers in
// 003_TalriNoSharedUI: only the members they use.
using System.Globalization;
using Microsoft.AspNetCore.Components;

namespace BlazorBootstrap;

/// <summary>An input of type number, bound through Value/ValueChanged/ValueExpression.</summary>
public class NumberInput<TValue> : BoundInput<TValue>
{
    [Parameter] public string? Placeholder { get; set; }

    protected override string InputType => "number";

    protected override string? FormattedValue => BindConverter.FormatValue(Value, CultureInfo.InvariantCulture)?.ToString();

    protected override string? PlaceholderText => Placeholder;
}
