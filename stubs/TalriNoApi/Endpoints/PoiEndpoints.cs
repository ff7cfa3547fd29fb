// Part of TalriNoApi, the stand-in for the unreachable TalriNo API server (see Program.cs).
using System.Security.Claims;
using System.Text;
using TalriNo.Shared;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;

namespace TalriNoApi.Endpoints;

/// <summary>
/// /api/Poi: insert into a day or the trip, update, copy, routing, moves, delete, and the poi's
/// GPX track (upload, properties, info, download, delete). Routes and sums follow every change
/// (<see cref="Store.Changed"/>).
/// </summary>
public static class PoiEndpoints
{
    public static void MapPoiEndpoints(this WebApplication app)
    {
        var pois = app.MapGroup("/api/Poi");

        pois.MapPost("/InsertToDay", (PoiInsert dto, ClaimsPrincipal caller, Store store) =>
        {
            Api.Validate(dto);
            lock (store.Sync)
            {
                var day = store.Day(dto.DayId ?? 0) ?? throw new Failure("The day does not exist (any more).");
                var trip = store.EditableTrip(day.TripId, caller.UserId());
                return Api.Saved(Insert(store, trip, day, dto));
            }
        }).RequireAuthorization();

        pois.MapPost("/InsertToTrip", (PoiInsert dto, ClaimsPrincipal caller, Store store) =>
        {
            Api.Validate(dto);
            lock (store.Sync)
            {
                var trip = store.EditableTrip(dto.TripId ?? 0, caller.UserId());
                return Api.Saved(Insert(store, trip, null, dto));
            }
        }).RequireAuthorization();

        pois.MapPut("/Update", (PoiUpdate dto, ClaimsPrincipal caller, Store store) =>
        {
            Api.Validate(dto);
            lock (store.Sync)
            {
                var (poi, trip) = EditablePoi(store, dto.Id, dto.ConcurrencyCheck, caller);
                poi.Title = dto.Title;
                poi.Description = dto.Description;
                poi.Latitude = dto.Latitude;
                poi.Longitude = dto.Longitude;
                poi.Time = dto.Time;
                poi.PoiType = dto.PoiType;
                poi.RouteType = dto.RouteType;
                poi.RemovePoiFromTripOverview = dto.RemovePoiFromTripOverview;
                poi.Geometry = dto.Geometry;
                return Changed(store, trip, poi);
            }
        }).RequireAuthorization();

        // dayId is the index of the target trip's day; -1 or none puts the copy without a day.
        pois.MapPost("/Copy", (PoiCopyDto dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var source = store.Poi(dto.PoiId) ?? throw new Failure("The place does not exist (any more).");
                if (!Store.CanRead(source.Trip!, store.RoleOf(source.Trip!, caller.UserId())))
                    throw new Failure("You may not read this place.");
                var trip = store.EditableTrip(dto.TripId, caller.UserId());
                Day? day = null;
                if (dto.DayId is { } index and >= 0)
                    day = index < trip.Days.Count ? trip.Days[index] : throw new Failure("The day does not exist (any more).");
                var copy = Insert(store, trip, day, new PoiInsert
                {
                    Title = source.Title,
                    Description = dto.CopyDescription ? source.Description : null,
                    Latitude = source.Latitude,
                    Longitude = source.Longitude,
                    Time = source.Time,
                    PoiType = source.PoiType,
                    RouteTransportType = source.RouteTransportType,
                    RouteType = source.RouteType,
                    Geometry = source.Geometry,
                });
                copy.RemovePoiFromTripOverview = source.RemovePoiFromTripOverview;
                copy.GeometryUsing = source.GeometryUsing;
                copy.GeometryRouteTransportType = source.GeometryRouteTransportType;
                copy.GeometryRouteToPrevPoi_Length = source.GeometryRouteToPrevPoi_Length;
                copy.GeometryRouteToPrevPoi_Duration = source.GeometryRouteToPrevPoi_Duration;
                copy.GeometryStart = source.GeometryStart;
                if (store.GeometryDocuments.TryGetValue(source.Id, out var file))
                    store.GeometryDocuments[copy.Id] = store.New(new Geometry_Document { PoiId = copy.Id, Data = file.Data, FileName = file.FileName, MimeType = file.MimeType });
                if (dto.CopyPhotos)
                    foreach (var photo in (IEnumerable<Photo>?)source.PhotoGallery?.Photos ?? [])
                        if (store.Files.TryGetValue(photo.FileGuid, out var data))
                            PhotoEndpoints.Add(store, trip, copy, data, photo.ContentType, int.MaxValue).Description = photo.Description;
                store.Changed(trip);
                return Api.Saved(copy);
            }
        }).RequireAuthorization();

        // Routing off, or on with the given (else the trip's default) transport and route type.
        pois.MapPut("/SetRouting", (PoiRouting dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var (poi, trip) = EditablePoi(store, dto.Id, dto.ConcurrencyCheck, caller);
                if (!dto.Routable)
                    poi.RouteType = enmPoiRouteType.not_route;
                else
                {
                    poi.RouteTransportType = dto.RouteTransportType ?? trip.DefaultRoutingTransportType;
                    poi.RouteType = dto.RouteType
                        ?? (dto.RouteTransportType == null ? trip.DefaultRoutingType : Poi.GetDefaultRouteTypeForRouteTransportType(dto.RouteTransportType))
                        ?? enmPoiRouteType.car_fast;
                }
                return Changed(store, trip, poi);
            }
        }).RequireAuthorization();

        // Length and duration are taken where the user enters them (see Routes.cs).
        pois.MapPut("/UpdateRouteOwn", (PoiUpdateRoute dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var (poi, trip) = EditablePoi(store, dto.Id, dto.ConcurrencyCheck, caller);
                poi.RouteTransportType = dto.RouteTransportType ?? poi.RouteTransportType;
                poi.RouteType = dto.RouteType ?? poi.RouteType;
                poi.RouteToPrevPoi_Comment = dto.RouteToPrevPoi_Comment;
                poi.RouteToPrevPoi_OwnLengthDuration = dto.RouteToPrevPoi_OwnLengthDuration;
                if (dto.RouteToPrevPoi_OwnLengthDuration || poi.RouteType == enmPoiRouteType.own)
                    poi.RouteToPrevPoi_Length = dto.RouteToPrevPoi_Length;
                if (dto.RouteToPrevPoi_OwnLengthDuration || poi.RouteType is enmPoiRouteType.own or enmPoiRouteType.asTheCrowFlies)
                    poi.RouteToPrevPoi_Duration = dto.RouteToPrevPoi_Duration;
                return Changed(store, trip, poi);
            }
        }).RequireAuthorization();

        // Order is the new index in the poi's day, or among the pois without a day.
        pois.MapPut("/MoveToPositionInDay", (PoiMoveToPositionInDay dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var (poi, trip) = EditablePoi(store, dto.Id, dto.ConcurrencyCheck, caller);
                Store.Move(Siblings(trip, poi.Day), poi, dto.Order);
                return Changed(store, trip, poi);
            }
        }).RequireAuthorization();

        // Appended to the day; no day = among the pois without a day.
        pois.MapPut("/MoveToDay", (PoiMoveToDay dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var (poi, trip) = EditablePoi(store, dto.Id, dto.ConcurrencyCheck, caller);
                var day = dto.DayId == null ? null : trip.Days.FirstOrDefault(d => d.Id == dto.DayId)
                    ?? throw new Failure("The day does not exist (any more).");
                poi.Day?.Pois.Remove(poi);
                poi.Day = day;
                poi.DayId = day?.Id;
                Store.Move(Siblings(trip, day), poi, int.MaxValue);
                return Changed(store, trip, poi);
            }
        }).RequireAuthorization();

        pois.MapDelete("/{id:int}/{culture?}", (int id, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var poi = store.Poi(id) ?? throw new Failure("The place does not exist (any more).");
                var trip = store.EditableTrip(poi.TripId, caller.UserId());
                poi.Day?.Pois.Remove(poi);
                trip.Pois.Remove(poi);
                store.Forget(poi);
                store.Changed(trip);
                return Api.Deleted();
            }
        }).RequireAuthorization();

        // The GPX file: stored as the poi's Geometry_Document, its text as the poi's Geometry
        // (the poi becomes a track), and its length, duration and start read from the track.
        pois.MapPut("/UpdateGeometry", (PoiGeometryUpdateDto dto, ClaimsPrincipal caller, Store store) =>
        {
            var track = Store.Track(dto.Data) ?? throw new Failure("The file is not a valid GPX file.");
            lock (store.Sync)
            {
                var (poi, trip) = EditablePoi(store, dto.PoiId, dto.PoiConcurrencyCheck, caller);
                store.GeometryDocuments[poi.Id] = store.New(new Geometry_Document
                {
                    PoiId = poi.Id,
                    Data = dto.Data,
                    FileName = string.IsNullOrWhiteSpace(dto.FileName) ? poi.Title + ".gpx" : dto.FileName,
                    MimeType = string.IsNullOrWhiteSpace(dto.MimeType) ? "application/gpx+xml" : dto.MimeType,
                });
                poi.Geometry = dto.Data;
                poi.PoiType = enmPoiType.ptRoute;
                poi.GeometryUsing = dto.GeometryUsing;
                poi.GeometryRouteTransportType = dto.GeometryRouteTransportType;
                (poi.GeometryRouteToPrevPoi_Length, poi.GeometryRouteToPrevPoi_Duration, poi.GeometryStart) = track;
                Changed(store, trip, poi);
                return Api.Done();
            }
        }).RequireAuthorization();

        pois.MapPut("/UpdateGeometryProperties", (PoiGeometryUpdatePropertiesDto dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var (poi, trip) = EditablePoi(store, dto.PoiId, dto.PoiConcurrencyCheck, caller);
                poi.GeometryUsing = dto.GeometryUsing;
                poi.GeometryRouteTransportType = dto.GeometryRouteTransportType;
                poi.GeometryRouteToPrevPoi_Length = dto.GeometryLength;
                poi.GeometryRouteToPrevPoi_Duration = dto.GeometryDuration;
                poi.GeometryStart = dto.GeometryStart;
                return Changed(store, trip, poi);
            }
        }).RequireAuthorization();

        // The file's name and type (no data); an empty name when the poi has no uploaded file.
        pois.MapGet("/GeometryInfo", (int poiId, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var poi = ReadablePoi(store, poiId, caller);
                var file = store.GeometryDocuments.GetValueOrDefault(poi.Id);
                return Api.Reply(new Geometry_Document
                {
                    Id = file?.Id ?? 0,
                    ConcurrencyCheck = file?.ConcurrencyCheck,
                    PoiId = poi.Id,
                    FileName = file?.FileName ?? "",
                    MimeType = file?.MimeType ?? "",
                });
            }
        });

        // code = hash of the trip id and poi id, as the client builds it.
        pois.MapGet("/Geometry", (int poiId, string? code, Store store) =>
        {
            lock (store.Sync)
            {
                var poi = store.Poi(poiId);
                if (poi == null || code != (poi.TripId.ToString() + poiId).GetDeterministicHashCode()
                    || !store.GeometryDocuments.TryGetValue(poiId, out var file))
                    return Results.NotFound();
                return Results.File(Encoding.UTF8.GetBytes(file.Data), file.MimeType, file.FileName);
            }
        });

        pois.MapDelete("/Geometry/{id:int}", (int id, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var poi = store.Poi(id) ?? throw new Failure("The place does not exist (any more).");
                var trip = store.EditableTrip(poi.TripId, caller.UserId());
                store.GeometryDocuments.Remove(poi.Id);
                poi.Geometry = null;
                poi.PoiType = enmPoiType.ptBasic;
                poi.GeometryUsing = null;
                poi.GeometryRouteTransportType = null;
                poi.GeometryRouteToPrevPoi_Length = null;
                poi.GeometryRouteToPrevPoi_Duration = null;
                poi.GeometryStart = null;
                Changed(store, trip, poi);
                return Api.Deleted();
            }
        }).RequireAuthorization();
    }

    /// <summary>A new poi appended to the day (or to the pois without a day), in both the day's and the trip's list.</summary>
    private static Poi Insert(Store store, Trip trip, Day? day, PoiInsert dto)
    {
        var poi = store.New(new Poi
        {
            TripId = trip.Id,
            Trip = trip,
            DayId = day?.Id,
            Day = day,
            Title = dto.Title,
            Description = dto.Description,
            Latitude = dto.Latitude ?? 0,
            Longitude = dto.Longitude ?? 0,
            Time = dto.Time,
            PoiType = dto.PoiType,
            RouteTransportType = dto.RouteTransportType,
            RouteType = dto.RouteType,
            Geometry = dto.Geometry,
        });
        Store.Move(Siblings(trip, day), poi, int.MaxValue);
        trip.Pois.Add(poi);
        store.Changed(trip);
        return poi;
    }

    /// <summary>The ordered list the poi sits in: its day's, or a list of the trip's pois without a day.</summary>
    private static OrderingList<Poi> Siblings(Trip trip, Day? day)
    {
        if (day != null) return day.Pois;
        var list = new OrderingList<Poi>();
        list.AddRange(trip.PoisWithoutDay);
        return list;
    }

    private static (Poi Poi, Trip Trip) EditablePoi(Store store, int id, byte[]? concurrencyCheck, ClaimsPrincipal caller)
    {
        var poi = store.Poi(id) ?? throw new Failure("The place does not exist (any more).");
        var trip = store.EditableTrip(poi.TripId, caller.UserId());
        Store.CheckConcurrency(poi, concurrencyCheck);
        return (poi, trip);
    }

    private static Poi ReadablePoi(Store store, int id, ClaimsPrincipal caller)
    {
        var poi = store.Poi(id) ?? throw new Failure("The place does not exist (any more).");
        if (!Store.CanRead(poi.Trip!, store.RoleOf(poi.Trip!, caller.UserId())))
            throw new Failure("You may not read this place.");
        return poi;
    }

    private static IResult Changed(Store store, Trip trip, Poi poi)
    {
        Store.Touch(poi);
        store.Changed(trip);
        return Api.Saved(poi);
    }
}
