using TalriNo.Shared.Exceptions;
using TalriNo.Shared.Models;


namespace TalriNo.Shared.Filters
{
    /// <summary>
    /// Unlike the other filters TripId is not nullable, so it is always set, and 0 when not
    /// assigned.
    /// </summary>
    public class DayFilter : BaseFilter
    {
        /// <summary>
        ///  Filtr podle ID výletu
        /// </summary>
        public int TripId { get; set; }

        /// <summary>
        /// Id přihlášeného uživatele pro základní ověření/autorizaci
        /// </summary>
        public string ApplicationUserId { get; set; } = string.Empty;

        /// <summary>
        /// Fulltext hledání
        /// </summary>
        public string? Fulltext { get; set; } = null;

    }

}
