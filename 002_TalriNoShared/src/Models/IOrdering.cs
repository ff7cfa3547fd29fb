/*
 * Exposes a read-write Order stored as text rather than a number.
 */
namespace TalriNo.Shared.Models
{
    public interface IOrdering
    {
        string Order { get; set; } 
    }
}
