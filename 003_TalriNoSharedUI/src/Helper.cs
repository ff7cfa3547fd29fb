/*
 * Reads the Name of an enum member's DisplayAttribute. Returns null when the member lacks the
 * attribute. Returns an empty string when the lookup throws, as for an undefined numeric value
 * whose member search finds nothing.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace TalriNo.SharedUI;

    public static class Helper
    {
    public static string? GetDisplayName(this Enum enumValue)
    {
        try
        {
            return enumValue.GetType()
            .GetMember(enumValue.ToString())
            .First()
            .GetCustomAttribute<DisplayAttribute>()
            ?.GetName();
        }
        catch { return ""; }
    }
}
