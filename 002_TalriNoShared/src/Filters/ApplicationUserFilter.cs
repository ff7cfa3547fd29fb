/*
 * Narrows an ApplicationUser query by an id value and by words that must each appear in the user
 * name, nick name, email or phone number. A null filter returns the query unchanged.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using TalriNo.Shared.Models;
using TalriNo.Shared.Exceptions;


namespace TalriNo.Shared.Filters
{
    public class ApplicationUserFilter
    {
        /// <summary>
        /// Filtrování dle ID osoby
        /// </summary>
        public string? Id { get; set; } = null;

        /// <summary>
        /// Fulltext hledání
        /// </summary>
        public string? Fulltext { get; set; } = null;
    }

    public static class ApplicationUserFiltering
    {
        /// <summary>
        /// Filtrování dat z databáze
        /// </summary>
        /// <param name="list">Vstupní seznam, který má jít do databáze</param>
        /// <param name="filter">Filtr</param>
        /// <returns>Seznam výstup aplikuje na vstupní filtr</returns>
        public static IQueryable<ApplicationUser> FilterApplicationUsers(this IQueryable<ApplicationUser> list, ApplicationUserFilter filter)
        {
            if (filter != null)
            {
                if (filter.Id != null) list = list.Where(f => filter.Id.Contains(f.Id));

                // Words are split on single spaces and blank entries are skipped. Each word adds a
                // separate Where, so all words must match, but each may match a different field:
                // "anna 777" can match a user named anna whose phone number contains 777.
                if (string.IsNullOrWhiteSpace(filter.Fulltext) == false)
                {
                    var patterns = filter.Fulltext.Split(" ");
                    foreach (var pattern in patterns)
                    {
                        if (string.IsNullOrWhiteSpace(pattern) == false)
                        {
                            // The null-or-empty checks keep a row with a missing field from being
                            // tested on that field. Each lambda captures its own word, because a
                            // foreach variable is new on every pass.
                            list = list.Where(f => (!string.IsNullOrEmpty(f.UserName) && f.UserName.Contains(pattern)) || (!string.IsNullOrEmpty(f.NickName) && f.NickName.Contains(pattern)) || (!string.IsNullOrEmpty(f.Email) && f.Email.Contains(pattern)) || (!string.IsNullOrEmpty(f.PhoneNumber) && f.PhoneNumber.Contains(pattern)));
                        }
                    }
                }


            }
            return list;
        }
    }

}
