// Stand-in for the unserved Blazor.Bootstrap package, written from its callers in
// 003_TalriNoSharedUI: only the members they use.
using System.Globalization;

namespace BlazorBootstrap;

/// <summary>
/// An input of type time (hours and minutes), bound through Value/ValueChanged/ValueExpression.
/// </summary>
public class TimeInput<TValue> : BoundInput<TValue>
{
    protected override string InputType => "time";

    protected override string? FormattedValue => (Value as IFormattable)?.ToString("HH:mm", CultureInfo.InvariantCulture);
}
