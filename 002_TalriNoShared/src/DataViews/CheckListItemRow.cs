/*
 * Defines the row shape for check list items and the ordering applied to queries of those rows.
 * The sort helper converts a sort name to a column, then wraps the query in a single ascending or
 * descending OrderBy, so only one key decides the order and no secondary key breaks ties.
 */
using System;
using System.Linq;

namespace TalriNo.Shared.DataViews
{
    public class CheckListItemRow : BaseRow
    {
        public byte[]? ConcurrencyCheck { get; set; }
        public string? Name { get; set; }
        /// <summary>
        /// Initialised to an empty string so the Order sort key is never null for a newly created
        /// row.
        /// </summary>
        public string Order { get; set; } = "";
    }

    public static class CheckListItemRowSort
    {
        private static enmCheckListItemSortColumn SortColumnFromName(string name)
        {
            enmCheckListItemSortColumn _Result = enmCheckListItemSortColumn.Order;

            // Matching is case-insensitive via ToLower; for example "NAME" picks Name, "title"
            // falls to Id, and an empty name keeps Order.
            if (!string.IsNullOrEmpty(name))
                switch (name.ToLower())
                {
                    case "name":
                        _Result = enmCheckListItemSortColumn.Name;
                        break;
                    case "order":
                        _Result = enmCheckListItemSortColumn.Order;
                        break;
                    default:
                        _Result = enmCheckListItemSortColumn.Id;
                        break;
                }

            return _Result;
        }
        public static IQueryable<CheckListItemRow> OrderCheckListItems(this IQueryable<CheckListItemRow> list, string sortName, bool sortAsc)
        {
            var _SortColumn = SortColumnFromName(sortName);

            if (sortAsc)
            {
                return _SortColumn switch
                {
                    enmCheckListItemSortColumn.Name => list.OrderBy(f => f.Name),
                    enmCheckListItemSortColumn.Order => list.OrderBy(f => f.Order),
                    _ => list.OrderBy(f => f.Id),
                };
            }
            else
            {
                return _SortColumn switch
                {
                    enmCheckListItemSortColumn.Name => list.OrderByDescending(f => f.Name),
                    enmCheckListItemSortColumn.Order => list.OrderByDescending(f => f.Order),
                    _ => list.OrderByDescending(f => f.Id),
                };
            }
        }
    }
}
