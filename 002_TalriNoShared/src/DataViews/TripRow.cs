/*
 * Defines the trip row shown in trip lists and its sort helper. The helper reads the sort name,
 * picks Name, DateOfStart or Id, and wraps the query in one OrderBy or OrderByDescending call.
 */
using System;
using System.Linq;

namespace TalriNo.Shared.DataViews
{
    public class TripRow : BaseRow
    {
        public byte[]? ConcurrencyCheck { get; set; }

        public string? Guid { get; set; }

        public string? Name { get; set; }

        public string? Description { get; set; }
        /// <summary>
        /// Stored separately from DateOfStart and DateOfEnd; nothing here derives or checks one
        /// from the others.
        /// </summary>
        public int NumberOfDays { get; set; }

        public string? NickName { get; set; }

        public string? PhotoFileGuid { get; set; }

        public DateOnly DateOfStart { get; set; }

        public DateOnly DateOfEnd { get; set; }


    }

    public static class TripRowSort
    {
        private static enmTripSortColumn SortColumnFromName(string name)
        {
            // Empty names and unknown names both give Id; "dateofstart" matches the property name
            // in any case, so "DateOfStart" works too.
            enmTripSortColumn _Result = enmTripSortColumn.Id;

            if (!string.IsNullOrEmpty(name))
                switch (name.ToLower())
                {
                    case "name":
                        _Result = enmTripSortColumn.Name;
                        break;
                    case "dateofstart":
                        _Result = enmTripSortColumn.DateOfStart;
                        break;
                    default:
                        _Result = enmTripSortColumn.Id;
                        break;
                }

            return _Result;
        }
        public static IQueryable<TripRow> OrderTrips(this IQueryable<TripRow> list, string sortName, bool sortAsc)
        {
            var _SortColumn = SortColumnFromName(sortName);

            if (sortAsc)
            {
                return _SortColumn switch
                {
                    enmTripSortColumn.Name => list.OrderBy(f => f.Name),
                    enmTripSortColumn.DateOfStart => list.OrderBy(f => f.DateOfStart),
                    _ => list.OrderBy(f => f.Id),
                };
            }
            else
            {
                return _SortColumn switch
                {
                    enmTripSortColumn.Name => list.OrderByDescending(f => f.Name),
                    enmTripSortColumn.DateOfStart => list.OrderByDescending(f => f.DateOfStart),
                    _ => list.OrderByDescending(f => f.Id),
                };
            }
        }
    }
}
