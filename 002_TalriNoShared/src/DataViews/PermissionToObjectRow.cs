/*
 * Defines the row listing users with a permission role on an object, and sorts queries of those
 * rows by a display name or by Id.
 */
using System;
using System.Linq;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DataViews
{
    public class PermissionToObjectRow : BaseRow
    {
        public string UserId { get; set; }
        public string? NickName { get; set; }
        public string UserName { get; set; }
        public string PublicUserName { get; set; }


        public enmPermissionRole Role { get; set; }

        /// <summary>
        /// Nullable, so a row can carry no future role alongside its current Role.
        /// </summary>
        public enmPermissionRole? FutureRole { get; set; }


    }

    public static class PermissionToObjectRowSort
    {
        private static enmPermissionToObjectSortColumn SortColumnFromName(string name)
        {
            // An empty name defaults to the display-name sort rather than Id; only
            // "publicusername" is recognised, anything else sorts by Id.
            enmPermissionToObjectSortColumn _Result = enmPermissionToObjectSortColumn.PublicUserName;

            if (!string.IsNullOrEmpty(name))
                switch (name.ToLower())
                {
                    case "publicusername":
                        _Result = enmPermissionToObjectSortColumn.PublicUserName;
                        break;
                    default:
                        _Result = enmPermissionToObjectSortColumn.Id;
                        break;
                }

            return _Result;
        }

        public static IQueryable<PermissionToObjectRow> OrderPermissionToObjects(this IQueryable<PermissionToObjectRow> list, string sortName, bool sortAsc)
        {
            var _SortColumn = SortColumnFromName(sortName);

            if (sortAsc)
            {
                return _SortColumn switch
                {
                    enmPermissionToObjectSortColumn.PublicUserName => list.OrderBy(f => string.IsNullOrEmpty(f.NickName) ? f.UserName : f.NickName),
                    _ => list.OrderBy(f => f.Id),
                };
            }
            else
            {
                // Uses the same key expression as the ascending branch so both directions order by
                // the same text.
                return _SortColumn switch
                {
                    enmPermissionToObjectSortColumn.PublicUserName => list.OrderByDescending(f => string.IsNullOrEmpty(f.NickName) ? f.UserName : f.NickName),
                    _ => list.OrderByDescending(f => f.Id),
                };
            }
        }

    }
}
