// Part of TalriNoApi, the stand-in for the unreachable TalriNo API server (see Program.cs).
using System.Security.Claims;
using TalriNo.Shared.DTOs;

namespace TalriNoApi.Endpoints;

/// <summary>
/// /api/Day: insert at an index, update, move to an index, delete. The trip's NumberOfDays
/// follows the number of days.
/// </summary>
public static class DayEndpoints
{
    public static void MapDayEndpoints(this WebApplication app)
    {
        var days = app.MapGroup("/api/Day").RequireAuthorization();

        days.MapPost("/Insert", (DayInsert dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var trip = store.EditableTrip(dto.TripId, caller.UserId());
                var day = store.NewDay(trip, dto.RouteToPreviousDay);
                Store.Move(trip.Days, day, dto.Order);
                trip.NumberOfDays = trip.Days.Count;
                Store.Touch(trip);
                store.Changed(trip);
                return Api.Saved(day);
            }
        });

        days.MapPut("/Update", (DayUpdate dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var day = store.Day(dto.Id) ?? throw new Failure("The day does not exist (any more).");
                var trip = store.EditableTrip(day.TripId, caller.UserId());
                Store.CheckConcurrency(day, dto.ConcurrencyCheck);
                day.Title = dto.Title;
                day.Description = dto.Description;
                day.RouteToPreviousDay = dto.RouteToPreviousDay;
                Store.Touch(day);
                store.Changed(trip);
                return Api.Saved(day);
            }
        });

        days.MapPut("/MoveToPosition", (DayMoveToPosition dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var day = store.Day(dto.Id) ?? throw new Failure("The day does not exist (any more).");
                var trip = store.EditableTrip(day.TripId, caller.UserId());
                Store.CheckConcurrency(day, dto.ConcurrencyCheck);
                Store.Move(trip.Days, day, dto.Order);
                Store.Touch(day);
                store.Changed(trip);
                return Api.Saved(day);
            }
        });

        // The day's pois go with it.
        days.MapDelete("/{id:int}/{culture?}", (int id, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var day = store.Day(id) ?? throw new Failure("The day does not exist (any more).");
                var trip = store.EditableTrip(day.TripId, caller.UserId());
                trip.Days.Remove(day);
                trip.Pois = trip.Pois.Where(p => p.DayId != day.Id).ToList();
                trip.NumberOfDays = trip.Days.Count;
                Store.Touch(trip);
                store.Changed(trip);
                return Api.Deleted();
            }
        });
    }
}
