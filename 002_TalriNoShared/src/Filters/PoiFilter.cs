/*
 * Filters a Poi query the way days are filtered, adding one Where clause per condition, plus an
 * optional restriction to listed day ids. Nothing runs here; the clauses are evaluated when the
 * query is enumerated.
 */
using TalriNo.Shared.Models;
using System.Linq.Expressions;

namespace TalriNo.Shared.Filters;
public class PoiFilter : BaseFilter
{
    public PoiFilter() : base(){}

    public int TripId{get;set;}
    public List<int> DayId{get;set;}
    public string Fulltext { get;set; }
    public string ApplicationUserId { get; set; } = string.Empty;
}

public static class PoiFiltering
{
    public static IQueryable<Poi> FilterPois(this IQueryable<Poi> list, PoiFilter filter)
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
                // This clause applies whenever the filter is non-null, so TripId and
                // ApplicationUserId are compared even when they were left unset.
                list = list.Where(f => filter.TripId == f.TripId && filter.ApplicationUserId == f.Trip.ApplicationUserId);

                if(filter.DayId != null)
                {
                    // Once DayId is set, pois without a day never match, and an empty DayId list
                    // matches none. The cast is reached only after the null check.
                    list = list.Where(f => f.DayId != null && filter.DayId.Contains((int)f.DayId));
                }

                // Each space-separated word must appear in Title. Blank pieces from repeated
                // spaces are skipped.
                if(!string.IsNullOrWhiteSpace(filter.Fulltext))
                {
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
