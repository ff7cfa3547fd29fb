/*
 * Narrows a Day query from a DayFilter by adding Where clauses one after another, so every
 * condition must hold together. A null filter leaves the query untouched.
 */
using TalriNo.Shared.Models;
using System.Linq.Expressions;

namespace TalriNo.Shared.Filters;
public static class DayFiltering
{

    public static IQueryable<Day> FilterDays(this IQueryable<Day> list, DayFilter filter)
    {
            
            if(filter != null)
            {

                if(filter.Id != null)
                {
                    list = list.Where(f => filter.Id.Contains(f.Id));
                }
                if(filter.IgnorId != null)
                {
                    list = list.Where(f => !filter.IgnorId.Contains(f.Id));
                }
            
                // This clause applies whenever the filter is non-null: the day must belong to the
                // filter's trip, and that trip must belong to the filter's user.
                list = list.Where(f => filter.TripId == f.TripId && filter.ApplicationUserId == f.Trip.ApplicationUserId);

                if(!string.IsNullOrWhiteSpace(filter.Fulltext))
                {
                    // Splitting on single spaces leaves empty pieces where spaces repeat, and
                    // these are skipped. Each word adds its own clause, so "old town" needs both
                    // words in Title.
                    var fulltext = filter.Fulltext.Split(" ");
                    foreach(var pattern in fulltext)
                    {
                        if (!string.IsNullOrWhiteSpace(pattern))
                        {
                            list = list.Where(f => !string.IsNullOrEmpty(f.Title) && f.Title.Contains(pattern));
                        }
                    }
                }
            }
            return list;
    }
}
