using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace TalriNo.SharedUI;

    public static class Helper
    {
    /// <summary>
    /// Returns null when the member has no DisplayAttribute, and an empty string if the lookup
    /// throws, so callers must handle both.
    /// </summary>
    public static string? GetDisplayName(this Enum enumValue)
    {
        try
        {
            // Aliases share a value with the member that carries the DisplayAttribute, and
            // ToString may give the alias's name, so the attribute is read from any field of
            // that value.
            return enumValue.GetType()
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(field => Equals(field.GetValue(null), enumValue))
            .Select(field => field.GetCustomAttribute<DisplayAttribute>())
            .FirstOrDefault(display => display != null)
            ?.GetName();
        }
        catch { return ""; }
    }
}
