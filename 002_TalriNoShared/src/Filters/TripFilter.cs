/*
 * Turns a TripFilter into Where clauses on a Trip query: id, guid and excluded ids first, then
 * status, then publication and ownership, then words of the name. Every clause narrows the result,
 * so all of them must hold. Bad publication settings throw while the query is being built, before
 * it runs. A null filter returns the query unchanged.
 */
using TalriNo.Shared.Models;
using System.Linq.Expressions;

namespace TalriNo.Shared.Filters;

public class TripFilter: BaseFilter
{
    public TripFilter(): base()
    {
    }
    public List<string>? ApplicationUserId { get; set; }
    public string? Fulltext { get; set; }
    public enmPublicationFilter? Publication { get; set; }
    public List<string>? Guid { get; set; }
    public enmStatusFilter? Status { get; set; }
}

public static class TripFiltering
{
    public static IQueryable<Trip> FilterTrips(this IQueryable<Trip> list, TripFilter filter)
    {         
        if(filter != null)
        {
            if(filter.Id != null)
            {
                list = list.Where(f => filter.Id.Contains(f.Id));
            }
            if(filter.Guid != null)
            {
                list = list.Where(f => filter.Guid.Contains(f.Guid));
            }
            if(filter.IgnorId != null)
            {
                list = list.Where(f => !filter.IgnorId.Contains(f.Id));
            }
            // A null Status leaves every status in, and values other than the four listed add no
            // clause. For example, sfTripsAndInspirations keeps tsTrip and tsInspiration but drops
            // tsArchive.
            if (filter.Status is not null)
            {
                switch (filter.Status)
                {
                    case enmStatusFilter.sfTripsAndInspirations:
                        list = list.Where(f => f.Status == Models.enmTripStatus.tsTrip || f.Status == Models.enmTripStatus.tsInspiration);
                        break;
                    case enmStatusFilter.sfTrips:
                        list = list.Where(f => f.Status == Models.enmTripStatus.tsTrip);
                        break;
                    case enmStatusFilter.sfInspirations:
                        list = list.Where(f => f.Status == Models.enmTripStatus.tsInspiration);
                        break;
                    case enmStatusFilter.sfArchive:
                        list = list.Where(f => f.Status == Models.enmTripStatus.tsArchive);
                        break;
                }

            }
            
            // Publication is required, and a null value throws ArgumentException below. pfPublic
            // needs no user ids and keeps only public trips.
            if(filter.Publication != null)
            {
                if(filter.Publication == enmPublicationFilter.pfPublic)
                {
                    list = list.Where(f => f.Publication == Models.enmTripPublication.tpPublic);
                }
                else
                {
                    // Every other publication mode needs at least one user id; a null or empty
                    // list throws.
                    if(filter.ApplicationUserId == null || filter.ApplicationUserId.Count == 0)
                    {
                        throw new ArgumentException("ApllicationUserId must be fullfilled.");
                    }
                    if(filter.Publication == enmPublicationFilter.pfOwn)
                    {
                        list = list.Where(f => filter.ApplicationUserId.Contains(f.ApplicationUserId));
                    }
                    else 
                    if(filter.Publication == enmPublicationFilter.pfOwnAndVisitor)
                    {
                        // A trip matches when a listed user owns it or holds a visitor or editor
                        // permission on it. For example, with ids [a], a trip owned by b on which
                        // a is an editor is kept.
                        list = list.Where(f => 
                            filter.ApplicationUserId.Contains(f.ApplicationUserId) ||
                            f.PermissionToObjects.Where(p => p.Role == Models.enmPermissionRole.prVisitor && filter.ApplicationUserId.Contains(p.UserId)).Count() > 0 ||
                            f.PermissionToObjects.Where(p => p.Role == Models.enmPermissionRole.prEditor && filter.ApplicationUserId.Contains(p.UserId)).Count() > 0
                        );
                    }
                    else 
                    {
                        // Publication values not handled above are rejected.
                        throw new NotImplementedException();
                    }
                }	
                    
            }
            else
            {
                throw new ArgumentException("Publication must be fullfilled.");
            }


            // Uses the same word split as the day and poi filters, applied here to Name. Each
            // non-blank word adds a clause, so every word must occur.
            if(!string.IsNullOrWhiteSpace(filter.Fulltext))
            {
                var fulltext = filter.Fulltext.Split(" ");
                foreach(var pattern in fulltext)
                {
                    if (!string.IsNullOrWhiteSpace(pattern))
                    {
                        list = list.Where(f => !string.IsNullOrEmpty(f.Name) && f.Name.Contains(pattern));
                    }
                }
            }
        }
        return list;
    }
}
