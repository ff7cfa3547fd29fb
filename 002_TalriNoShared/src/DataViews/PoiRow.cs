/*
 * Defines the Poi row and sorts queries of such rows by Title, Order or Id, chosen from a request
 * sort name and direction.
 */
using System;
using System.Linq;

namespace TalriNo.Shared.DataViews
{
    public class PoiRow : BaseRow
    {
        public byte[]? ConcurrencyCheck { get; set; }
        /// <summary>
        /// Both text fields start empty, so neither sort key is null on a new row; Order still
        /// compares as text, placing "10" before "9".
        /// </summary>
        public string Order { get; set; } = "";
        public string Title { get; set; } = "";
    }

    public static class PoiRowSort
    {
        private static enmPoiSortColumn SortColumnFromName(string name)
        {
            // An empty name sorts by Id here; "title" and "order" match in any letter case, and
            // other names, such as "name", also give Id.
            enmPoiSortColumn _Result = enmPoiSortColumn.Id;

            if (!string.IsNullOrEmpty(name))
                switch (name.ToLower())
                {
                    case "title":
                        _Result = enmPoiSortColumn.Title;
                        break;
                    case "order":
                        _Result = enmPoiSortColumn.Order;
                        break;
                    default:
                        _Result = enmPoiSortColumn.Id;
                        break;
                }

            return _Result;
        }
        public static IQueryable<PoiRow> OrderPois(this IQueryable<PoiRow> list, string sortName, bool sortAsc)
        {
            var _SortColumn = SortColumnFromName(sortName);

            if (sortAsc)
            {
                // Each branch returns the reordered query unexecuted; an earlier OrderBy on the
                // query no longer sets the primary order.
                return _SortColumn switch
                {
                    enmPoiSortColumn.Title => list.OrderBy(f => f.Title),
                    enmPoiSortColumn.Order => list.OrderBy(f => f.Order),
                    _ => list.OrderBy(f => f.Id),
                };
            }
            else
            {
                return _SortColumn switch
                {
                    enmPoiSortColumn.Title => list.OrderByDescending(f => f.Title),
                    enmPoiSortColumn.Order => list.OrderByDescending(f => f.Order),
                    _ => list.OrderByDescending(f => f.Id),
                };
            }
        }
    }
}
