/*
 * Narrows a CheckListGroup query to the given ids, minus the ignored ids, within one check list,
 * and by words required in the group name. Criteria stack as successive Where calls, and a null
 * filter leaves the query unchanged.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using TalriNo.Shared.Models;
using TalriNo.Shared.Exceptions;


namespace TalriNo.Shared.Filters
{
    public class CheckListGroupFilter : BaseFilter
    {
        public int? CheckListId { get; set; } = null;

        /// <summary>
        /// Fulltext hledání
        /// </summary>
        public string? Fulltext { get; set; } = null;

    }

    public static class CheckListGroupFiltering
    {
        /// <summary>
        /// Filtrování dat z databáze
        /// </summary>
        /// <param name="list">Vstupní seznam, který má jít do databáze</param>
        /// <param name="filter">Filtr</param>
        /// <returns>Seznam výstup aplikuje na vstupní filtr</returns>
        public static IQueryable<CheckListGroup> FilterCheckListGroups(this IQueryable<CheckListGroup> list, CheckListGroupFilter filter)
        {
            if (filter != null)
            {
                if (filter.Id != null) list = list.Where(f => filter.Id.Contains(f.Id));

                // IgnorId is applied after Id, so an id that appears in both lists is excluded: Id
                // [1,2] with IgnorId [2] keeps only 1.
                if (filter.IgnorId != null) list = list.Where(f => !filter.IgnorId.Contains(f.Id));

                if (filter.CheckListId != null) list = list.Where(f => f.CheckListId != null && f.CheckListId == filter.CheckListId);


                // Every non-blank space-separated word must appear in Name. Once any word is
                // given, rows with a null Name never match.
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
