/*
 * Lists action log kinds; errors are value 1 and zero names none.
 */
using System.Text.Json.Serialization;

namespace TalriNo.Shared.Models
{
    public enum enmActionLogType
    {
        altError = 1,
    }
}
