/*
 * Defines the day row and its sort helper, which turns a sort name into a column and applies one
 * ascending or descending ordering to the query.
 */
using System;
using System.Linq;

namespace TalriNo.Shared.DataViews
{
    public class DayRow : BaseRow
    {
        public byte[]? ConcurrencyCheck { get; set; }
        /// <summary>
        /// Date has no sort column; requesting it falls back to Id.
        /// </summary>
        public DateOnly Date { get; set; }
        public string? Title { get; set; }
        /// <summary>
        /// Sorted as text, so an Order of "10" precedes "2".
        /// </summary>
        public string Order { get; set; } = "";
    }

    public static class DayRowSort
    {
        private static enmDaySortColumn SortColumnFromName(string name)
        {
            // Unlike the check list sorters, an empty name defaults to Id here, and "order" is the
            // only recognised name; "title" or "date" also sort by Id.
            enmDaySortColumn _Result = enmDaySortColumn.Id;

            if (!string.IsNullOrEmpty(name))
                switch (name.ToLower())
                {
                    case "order":
                        _Result = enmDaySortColumn.Order;
                        break;
                    default:
                        _Result = enmDaySortColumn.Id;
                        break;
                }

            return _Result;
        }
        public static IQueryable<DayRow> OrderDays(this IQueryable<DayRow> list, string sortName, bool sortAsc)
        {
            var _SortColumn = SortColumnFromName(sortName);

            if (sortAsc)
            {
                return _SortColumn switch
                {
                    enmDaySortColumn.Order => list.OrderBy(f => f.Order),
                    _ => list.OrderBy(f => f.Id),
                };
            }
            else
            {
                return _SortColumn switch
                {
                    enmDaySortColumn.Order => list.OrderByDescending(f => f.Order),
                    _ => list.OrderByDescending(f => f.Id),
                };
            }
        }
    }
}
