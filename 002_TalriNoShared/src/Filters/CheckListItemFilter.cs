/*
 * Narrows a CheckListItem query by ids, ignored ids, owning check list, owning group and words
 * required in the item name. Each property that is set adds one Where, so the criteria combine
 * with AND, and a null filter returns the query as given.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using TalriNo.Shared.Models;
using TalriNo.Shared.Exceptions;


namespace TalriNo.Shared.Filters
{
    public class CheckListItemFilter : BaseFilter
    {
        public int? CheckListId { get; set; } = null;

        public int? CheckListGroupId { get; set; } = null;

        /// <summary>
        /// Fulltext hledání
        /// </summary>
        public string? Fulltext { get; set; } = null;

    }

    public static class CheckListItemFiltering
    {
        /// <summary>
        /// Filtrování dat z databáze
        /// </summary>
        /// <param name="list">Vstupní seznam, který má jít do databáze</param>
        /// <param name="filter">Filtr</param>
        /// <returns>Seznam výstup aplikuje na vstupní filtr</returns>
        public static IQueryable<CheckListItem> FilterCheckListItems(this IQueryable<CheckListItem> list, CheckListItemFilter filter)
        {
            if (filter != null)
            {
                if (filter.Id != null) list = list.Where(f => filter.Id.Contains(f.Id));

                if (filter.IgnorId != null) list = list.Where(f => !filter.IgnorId.Contains(f.Id));

                // Rows with a null CheckListId are dropped whenever this criterion is set.
                // CheckListId and CheckListGroupId are independent, so setting both requires a
                // match on each.
                if (filter.CheckListId != null) list = list.Where(f => f.CheckListId != null && f.CheckListId == filter.CheckListId);

                if (filter.CheckListGroupId != null) list = list.Where(f => f.CheckListGroupId != null && f.CheckListGroupId == filter.CheckListGroupId);


                // Fulltext "tent  poles" splits into "tent", "" and "poles". The empty entry is
                // skipped, and the item name must contain both words.
                if (string.IsNullOrWhiteSpace(filter.Fulltext) == false)
                {
                    var patterns = filter.Fulltext.Split(" ");
                    foreach (var pattern in patterns)
                    {
                        if (string.IsNullOrWhiteSpace(pattern) == false)
                        {
                            list = list.Where(f => f.Name != null && f.Name.Contains(pattern));
                        }
                    }
                }


            }
            return list;
        }
    }

}
