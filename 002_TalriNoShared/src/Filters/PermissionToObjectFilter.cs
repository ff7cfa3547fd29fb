/*
 * Defines a permission filter by user ids and object type. Its extension method returns the
 * permission query as given, without reading the filter.
 */
using TalriNo.Shared.Models;
using System.Linq.Expressions;

namespace TalriNo.Shared.Filters;

public class PermissionToObjectFilter: BaseFilter
{
    public PermissionToObjectFilter() : base(){}
    public List<string>? ApplicationUserId{get;set;}
    public enmObjectType ObjectType { get; set; }
}

public static class PermissionToObjectFiltering
{
    public static IQueryable<PermissionToObject> FilterPermissionToTrips(this IQueryable<PermissionToObject> list, PermissionToObjectFilter filter)
    {
            
            return list;
    }
}
