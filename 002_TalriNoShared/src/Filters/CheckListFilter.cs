using TalriNo.Shared.Exceptions;
using TalriNo.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TalriNo.Shared.Filters;

    /// <summary>
    /// ApplicationUserId is the set of ids used both as owner filter and as the viewer for trip
    /// permission checks.
    /// </summary>
    public class CheckListFilter : BaseFilter
    {
        /// <summary>Filtrování dle ID uživatele </summary>
        public List<string>? ApplicationUserId { get; set; } = null;

        /// <summary>Filtrování dle ID výletu </summary>
        public int? TripId { get; set; } = null;

        /// <summary>Filtrování dle typu kontrolního seznamu </summary>
        public enmCheckListType? CheckListType { get; set; } = null;

        /// <summary>Fulltext hledání</summary>
        public string? Fulltext { get; set; } = null;

        /// <summary>Filtrování dle veřejnosti </summary>
        public bool? IsPublic { get; set; } = null;
    }

    public static class CheckListFiltering
    {
        /// <summary>
        /// Filtrování dat z databáze
        /// </summary>
        /// <param name="list">Vstupní seznam, který má jít do databáze</param>
        /// <param name="filter">Filtr</param>
        /// <returns>Seznam výstup aplikuje na vstupní filtr</returns>
        public static IQueryable<CheckList> FilterCheckLists(this IQueryable<CheckList> list, CheckListFilter filter)
        {
            if (filter != null)
            {

                if (filter.Id != null) list = list.Where(f => filter.Id.Contains(f.Id));

                if (filter.IgnorId != null) list = list.Where(f => !filter.IgnorId.Contains(f.Id));

                // With TripId set, the owner filter of the else branch is skipped; access is then
                // decided through the trip instead, and a null ApplicationUserId leaves only what is public.
                if (filter.TripId != null)
                {
                    list = list.Where(f => f.TripId != null && f.TripId == filter.TripId) // přímý test ID výletu
                        .Where(f => (filter.ApplicationUserId != null && filter.ApplicationUserId.Contains(f.Trip.ApplicationUserId)) // test: přihlášený uživatel je vlastník který výlet
                                    || (f.IsPublic == true && (f.Trip.Publication == enmTripPublication.tpPublic || f.Trip.Publication == enmTripPublication.tpWithLink)) // test: záznam je veřejný a výlet je veřejný nebo s linkem
                                    || (f.IsPublic == true && f.Trip.PermissionToObjects.Where(p => p.Role == enmPermissionRole.prVisitor && filter.ApplicationUserId != null && filter.ApplicationUserId.Contains(p.UserId)).Count() > 0) // test: záznam je veřejný a objekt výlet je do tohoto záznamu přidán s rolí Visitnor = může všemu pouze prohlížet
                                    || (f.IsPublic == true && f.Trip.PermissionToObjects.Where(p => p.Role == enmPermissionRole.prEditor && filter.ApplicationUserId != null && filter.ApplicationUserId.Contains(p.UserId)).Count() > 0)); // test: záznam je veřejný a objekt výlet je do tohoto záznamu přidán s rolí Editotr = může všemu prohlížet i měnit
                }
                else if (filter.ApplicationUserId != null && filter.ApplicationUserId.Count > 0) list = list.Where(f => filter.ApplicationUserId.Contains(f.ApplicationUserId));


                if (filter.CheckListType != null) list = list.Where(f => f.CheckListType == filter.CheckListType);

                if (filter.IsPublic != null) list = list.Where(f => filter.IsPublic == f.IsPublic);

                if (string.IsNullOrWhiteSpace(filter.Fulltext) == false)
                {
                    var patterns = filter.Fulltext.Split(" ");
                    foreach (var pattern in patterns)
                    {
                        if (string.IsNullOrWhiteSpace(pattern) == false)
                        {
                            // Every word must occur in the name; checklists without a name never
                            // match a fulltext search.
                            list = list.Where(f => f.Name != null && f.Name.Contains(pattern));
                        }
                    }
                }


            }
            return list;
        }

    }
