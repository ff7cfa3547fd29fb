/*
 * Translates a loosely typed sort request into a LINQ ordering over check list group rows.
 * OrderCheckListGroups first maps the sort name to an enum column through SortColumnFromName, then
 * picks one OrderBy or OrderByDescending call, leaving the query unexecuted so the caller can page
 * or filter it further.
 */
using System;
using System.Linq;

namespace TalriNo.Shared.DataViews
{
    public static class CheckListGroupRowSort
    {
        private static enmCheckListGroupSortColumn SortColumnFromName(string name)
        {
            // Null or empty names fall back to Order, but any other unknown text, including the
            // request default "id", lands in the Id branch below.
            enmCheckListGroupSortColumn _Result = enmCheckListGroupSortColumn.Order;

            if (!string.IsNullOrEmpty(name))
                switch (name.ToLower())
                {
                    case "name":
                        _Result = enmCheckListGroupSortColumn.Name;
                        break;
                    case "order":
                        _Result = enmCheckListGroupSortColumn.Order;
                        break;
                    default:
                        _Result = enmCheckListGroupSortColumn.Id;
                        break;
                }

            return _Result;
        }
        public static IQueryable<CheckListGroupRow> OrderCheckListGroups(this IQueryable<CheckListGroupRow> list, string sortName, bool sortAsc)
        {
            var _SortColumn = SortColumnFromName(sortName);

            if (sortAsc)
            {
                // Order is a string, so it sorts as text: "10" comes before "9".
                return _SortColumn switch
                {
                    enmCheckListGroupSortColumn.Name => list.OrderBy(f => f.Name),
                    enmCheckListGroupSortColumn.Order => list.OrderBy(f => f.Order),
                    _ => list.OrderBy(f => f.Id),
                };
            }
            else
            {
                return _SortColumn switch
                {
                    enmCheckListGroupSortColumn.Name => list.OrderByDescending(f => f.Name),
                    enmCheckListGroupSortColumn.Order => list.OrderByDescending(f => f.Order),
                    _ => list.OrderByDescending(f => f.Id),
                };
            }
        }
    }
}
