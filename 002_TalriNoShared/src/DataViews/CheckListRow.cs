/*
 * Describes check list rows shown in a data view and sorts queries of them by a named column.
 * Callers pass the sort name and direction from the request; SortColumnFromName resolves the
 * column and OrderCheckLists returns the reordered query without executing it.
 */
using System;
using System.Linq;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DataViews
{
    public class CheckListRow : BaseRow
    {
        public byte[]? ConcurrencyCheck { get; set; }
        public string? Name { get; set; }
        public enmCheckListType CheckListType { get; set; }
        public string Order { get; set; } = "";
        /// <summary>
        /// Defaults to empty rather than null, like Order; no sort column reaches it.
        /// </summary>
        public string NameWithTrip { get; set; } = "";
    }

    public static class CheckListRowSort
    {
        private static enmCheckListSortColumn SortColumnFromName(string name)
        {
            enmCheckListSortColumn _Result = enmCheckListSortColumn.Order;

            // Null or empty keeps the Order default; "name" and "order" match case-insensitively
            // and every other text becomes Id.
            if (!string.IsNullOrEmpty(name))
                switch (name.ToLower())
                {
                    case "name":
                        _Result = enmCheckListSortColumn.Name;
                        break;
                    case "order":
                        _Result = enmCheckListSortColumn.Order;
                        break;
                    default:
                        _Result = enmCheckListSortColumn.Id;
                        break;
                }

            return _Result;
        }
        public static IQueryable<CheckListRow> OrderCheckLists(this IQueryable<CheckListRow> list, string sortName, bool sortAsc)
        {
            var _SortColumn = SortColumnFromName(sortName);

            // Ascending and descending branches must list the same columns, otherwise a column
            // sorts one way only and falls back to Id in the other direction.
            if (sortAsc)
            {
                return _SortColumn switch
                {
                    enmCheckListSortColumn.Name => list.OrderBy(f => f.Name),
                    enmCheckListSortColumn.Order => list.OrderBy(f => f.Order),
                    _ => list.OrderBy(f => f.Id),
                };
            }
            else
            {
                return _SortColumn switch
                {
                    enmCheckListSortColumn.Name => list.OrderByDescending(f => f.Name),
                    enmCheckListSortColumn.Order => list.OrderByDescending(f => f.Order),
                    _ => list.OrderByDescending(f => f.Id),
                };
            }
        }
    }
}
