// Part of TalriNoApi, the stand-in for the unreachable TalriNo API server (see Program.cs).
using System.IO.Compression;
using System.Security.Claims;
using System.Text.Json;
using TalriNo.Shared;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Filters;
using TalriNo.Shared.Models;

namespace TalriNoApi.Endpoints;

/// <summary>
/// /api/Trip: the trip list, a trip's whole graph, insert, update, main photo, delete and export.
/// </summary>
public static class TripEndpoints
{
    public static void MapTripEndpoints(this WebApplication app)
    {
        var trips = app.MapGroup("/api/Trip");

        // Always 200: a filter that can't run (no caller for the own-trip modes) gives no rows.
        trips.MapPost("/List", (DataViewRequestFilter<TripFilter>? request, ClaimsPrincipal caller, Store store) =>
        {
            request ??= new();
            var filter = request.Filter ?? new TripFilter();
            var userId = caller.UserId();
            filter.ApplicationUserId = userId == null ? null : [userId];
            filter.Publication ??= enmPublicationFilter.pfOwnAndVisitor;
            lock (store.Sync)
            {
                List<TripRow> rows;
                try
                {
                    rows = store.Trips.AsQueryable().FilterTrips(filter).AsEnumerable().Select(t => new TripRow
                    {
                        Id = t.Id,
                        ConcurrencyCheck = t.ConcurrencyCheck,
                        Guid = t.Guid,
                        Name = t.Name,
                        Description = t.Description,
                        NumberOfDays = t.NumberOfDays,
                        NickName = store.User(t.ApplicationUserId)?.PublicUserName,
                        PhotoFileGuid = t.MainPhotoGuid,
                        DateOfStart = t.DateOfStart,
                        DateOfEnd = t.DateOfEnd,
                    }).AsQueryable().OrderTrips(request.SortName, request.SortAsc).ToList();
                }
                catch (Exception e) when (e is ArgumentException or NotImplementedException)
                {
                    rows = [];
                }
                return Api.Page(request, rows);
            }
        });

        // Anonymous callers only for public and with-link trips; otherwise an empty 401 (the client goes to login).
        trips.MapGet("/{guid}", (string guid, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var trip = store.Trip(guid);
                if (trip == null) return Results.NotFound();
                var role = store.RoleOf(trip, caller.UserId());
                if (!Store.CanRead(trip, role)) return Results.Unauthorized();
                return Api.Reply(Graph(store, trip, role));
            }
        });

        trips.MapPost("/Insert", (TripInsert dto, ClaimsPrincipal caller, Store store) =>
        {
            Api.Validate(dto);
            lock (store.Sync)
            {
                var trip = store.New(new Trip
                {
                    Name = dto.Name,
                    Description = dto.Description ?? "",
                    ApplicationUserId = caller.UserId()!,
                    DateOfStart = dto.DateOfStart,
                    NumberOfDays = dto.NumberOfDays,
                    DefaultRoutingTransportType = dto.DefaultRoutingTransportType,
                    DefaultRoutingType = Poi.GetDefaultRouteTypeForRouteTransportType(dto.DefaultRoutingTransportType) ?? enmPoiRouteType.car_fast,
                    RouteNewlyAddedPois = dto.RouteNewlyAddedPois,
                    DefaultRouteToPreviousDay = dto.DefaultRouteToPreviousDay,
                    UseRouteForTrip = dto.UseRouteForTrip,
                    Status = dto.Status,
                    Days = new OrderingList<Day>(),
                    Pois = new List<Poi>(),
                    RouteSums = new List<RouteSum>(),
                    Comments = new OrderingList<Comment>(),
                    PermissionToObjects = new List<PermissionToObject>(),
                    PhotoGallery = store.New(new PhotoGallery { Photos = new OrderingList<Photo>() }),
                    DocumentBinder = store.New(new DocumentBinder { Documents = new OrderingList<Document>() }),
                });
                trip.PhotoGalleryId = trip.PhotoGallery!.Id;
                trip.DocumentBinderId = trip.DocumentBinder!.Id;
                for (var i = 0; i < dto.NumberOfDays; i++)
                    trip.Days.Add(store.NewDay(trip, dto.DefaultRouteToPreviousDay));
                store.Trips.Add(trip);
                return Api.Saved(Graph(store, trip, enmPermissionRole.prOwner));
            }
        }).RequireAuthorization();

        trips.MapPut("/Update", (TripUpdate dto, ClaimsPrincipal caller, Store store) =>
        {
            Api.Validate(dto);
            lock (store.Sync)
            {
                var trip = store.EditableTrip(dto.Id, caller.UserId());
                Store.CheckConcurrency(trip, dto.ConcurrencyCheck);
                trip.Name = dto.Name;
                trip.Description = dto.Description ?? "";
                trip.DateOfStart = dto.DateOfStart;
                trip.RouteNewlyAddedPois = dto.RouteNewlyAddedPois;
                trip.DefaultRoutingTransportType = dto.DefaultRoutingTransportType;
                trip.DefaultRoutingType = Poi.GetDefaultRouteTypeForRouteTransportType(dto.DefaultRoutingTransportType) ?? trip.DefaultRoutingType;
                trip.DefaultRouteToPreviousDay = dto.DefaultRouteToPreviousDay;
                trip.UseRouteForTrip = dto.UseRouteForTrip;
                trip.Status = dto.Status;
                trip.Publication = dto.Publication;
                trip.NewUserRight = dto.NewUserRight;
                Store.Touch(trip);
                store.Changed(trip);
                return Api.Saved(Graph(store, trip, store.RoleOf(trip, caller.UserId())));
            }
        }).RequireAuthorization();

        trips.MapPut("/SetMainPhoto", (TripSetMainPhotoDto dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var trip = store.EditableTrip(dto.TripId, caller.UserId());
                Store.CheckConcurrency(trip, dto.ConcurrencyCheck);
                trip.MainPhotoGuid = dto.MainPhotoGuid;
                Store.Touch(trip);
                return Api.Saved(Graph(store, trip, store.RoleOf(trip, caller.UserId())));
            }
        }).RequireAuthorization();

        trips.MapDelete("/{id:int}/{culture?}", (int id, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var trip = store.Trip(id) ?? throw new Failure("The trip does not exist (any more).");
                if (store.RoleOf(trip, caller.UserId()) != enmPermissionRole.prOwner)
                    throw new Failure("Only the owner may delete the trip.");
                store.Delete(trip);
                return Api.Deleted();
            }
        }).RequireAuthorization();

        // A zip with each listed trip's graph as JSON ("all" = the caller's own trips); code = hash of the tripids text.
        trips.MapGet("/ExportToFile", (string? tripids, string? code, ClaimsPrincipal caller, Store store) =>
        {
            tripids ??= "";
            if (code != tripids.GetDeterministicHashCode())
                throw new Failure("The export link is not valid.");
            var userId = caller.UserId();
            using var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            lock (store.Sync)
            {
                var ids = tripids == "all" ? null : tripids.Split(',').Select(s => int.TryParse(s, out var id) ? id : 0).ToList();
                foreach (var trip in store.Trips.Where(t => ids == null ? t.ApplicationUserId == userId : ids.Contains(t.Id)).ToList())
                {
                    var role = store.RoleOf(trip, userId);
                    if (!Store.CanRead(trip, role)) continue;
                    using var entry = archive.CreateEntry(trip.Guid + ".json").Open();
                    JsonSerializer.Serialize(entry, Graph(store, trip, role), Api.Json);
                }
            }
            return Results.File(zip.ToArray(), "application/zip", "TalriNo_export.zip");
        }).RequireAuthorization();
    }

    /// <summary>
    /// The trip with every list sorted and the caller's role, ready to be serialized under the
    /// lock; for those who may not edit it, only its public comments and documents.
    /// </summary>
    public static Trip Graph(Store store, Trip trip, enmPermissionRole role)
    {
        store.Sort(trip);
        trip.Role = role;
        return Store.CanEdit(role) ? trip : Store.PublicView(trip);
    }
}
