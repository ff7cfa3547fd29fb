/*
 * Narrows an ActionLog query by id list, log type list, an inclusive creation-date range and words
 * that must all appear in the message. Each criterion that is set adds one more Where to the
 * query, and a null filter or unset property leaves the query as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using TalriNo.Shared.Models;
using TalriNo.Shared.Exceptions;


namespace TalriNo.Shared.Filters
{
    /// <summary>
    /// Adds type, date and text criteria to the shared id lists; a null property means that
    /// criterion is not applied.
    /// </summary>
    public class ActionLogFilter : BaseFilter
    {
        public List<enmActionLogType>? Type { get; set; } = null;

        public DateTime? DateFrom { get; set; } = null;

        public DateTime? DateTo { get; set; } = null;

        public string? Fulltext { get; set; } = null;


    }

    public static class ActionLogFiltering
    {
        /// <summary>
        /// Filtrování dat z databáze
        /// </summary>
        /// <param name="list">Vstupní seznam, který má jít do databáze</param>
        /// <param name="filter">Filtr</param>
        /// <returns>Seznam výstup aplikuje na vstupní filtr</returns>
        public static IQueryable<ActionLog> FilterActionLogs(this IQueryable<ActionLog> list, ActionLogFilter filter)
        {
            if (filter != null)
            {
                if (filter.Id != null) list = list.Where(f => filter.Id.Contains(f.Id));

                if (filter.Type != null) list = list.Where(f => filter.Type.Contains(f.Type));

                // DateFrom and DateTo are both inclusive, so setting them to the same instant
                // keeps only logs created at exactly that instant.
                if (filter.DateFrom != null) list = list.Where(f => f.DateOfCreation >= filter.DateFrom);

                if (filter.DateTo != null) list = list.Where(f => f.DateOfCreation <= filter.DateTo);

                // Each non-blank word adds its own condition, so all words must occur: "rain hut"
                // keeps only messages containing both "rain" and "hut". Runs of spaces produce
                // empty entries, which the check below skips.
                if (string.IsNullOrWhiteSpace(filter.Fulltext) == false)
                {
                    var patterns = filter.Fulltext.Split(" ");
                    foreach (var pattern in patterns)
                    {
                        if (string.IsNullOrWhiteSpace(pattern) == false)
                        {
                            list = list.Where(f => !string.IsNullOrEmpty(f.Message) && f.Message.Contains(pattern));
                        }
                    }
                }


            }
            return list;
        }
    }

}
