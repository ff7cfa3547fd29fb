// Part of TalriNoApi, the stand-in for the unreachable TalriNo API server (see Program.cs).
using System.Security.Claims;
using TalriNo.Shared;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Filters;
using TalriNo.Shared.Models;

namespace TalriNoApi.Endpoints;

/// <summary>
/// /api/PermissionToObject: the users of a trip, their roles, and the caller's access to a trip.
/// An invitation (by e-mail, from the trip's owner or an editor) makes the user a confirmed
/// passive companion with the offered future role; when the user joins, the future role becomes
/// the role. Without an invitation a user may join a public or with-link trip, as an editor when
/// the trip's right for new users is Edit, else as a visitor. Leaving and forbidding remove the
/// user's row. SetRole answers success with no validation results at all (null).
/// </summary>
public static class PermissionEndpoints
{
    public static void MapPermissionEndpoints(this WebApplication app)
    {
        var permissions = app.MapGroup("/api/PermissionToObject");

        // Always 200; filter.id = [the trip's id]; rows only for those who may read the trip.
        permissions.MapPost("/List", (DataViewRequestFilter<PermissionToObjectFilter>? request, ClaimsPrincipal caller, Store store) =>
        {
            request ??= new();
            lock (store.Sync)
            {
                var trip = store.Trip(request.Filter?.Id?.FirstOrDefault() ?? 0);
                var rows = (trip == null || !Store.CanRead(trip, store.RoleOf(trip, caller.UserId()))
                        ? Enumerable.Empty<PermissionToObject>() : trip.PermissionToObjects ?? [])
                    .Select(p => (Row: p, User: store.User(p.UserId)))
                    .Select(p => new PermissionToObjectRow
                    {
                        Id = p.Row.Id,
                        UserId = p.Row.UserId,
                        NickName = p.User?.NickName,
                        UserName = p.User?.UserName ?? "",
                        PublicUserName = p.User?.PublicUserName ?? "",
                        Role = p.Row.Role,
                        FutureRole = p.Row.FutureRole,
                    }).AsQueryable().OrderPermissionToObjects(request.SortName, request.SortAsc).ToList();
                return Api.Page(request, rows);
            }
        });

        permissions.MapPost("/SetRole", (PermissionToObjectSetRoleDto dto, ClaimsPrincipal caller, Store store) =>
        {
            var userId = caller.UserId()!;
            lock (store.Sync)
            {
                var trip = store.Trip(dto.ObjectId) ?? throw new Failure("The trip does not exist (any more).");
                trip.PermissionToObjects ??= [];
                if (string.IsNullOrWhiteSpace(dto.UserEmail) && dto.UserId == userId
                    && dto.Role is enmPermissionRole.prInvited or enmPermissionRole.prNone)
                    JoinOrLeave(store, trip, userId, dto.Role == enmPermissionRole.prInvited);
                else
                {
                    store.EditableTrip(trip.Id, userId);
                    if (!string.IsNullOrWhiteSpace(dto.UserEmail))
                        Invite(store, trip, dto.UserEmail, dto.FutureRole);
                    else
                        Change(trip, dto);
                }
                return Api.Done();
            }
        }).RequireAuthorization();

        // Whether the trip exists, its publication and the caller's role; anonymous callers too.
        permissions.MapPost("/GetInfo", (PermissionToObjectGetInfoDto dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var trip = store.Trip(dto.Guid ?? "");
                dto.Exists = trip != null;
                dto.Publication = trip?.Publication;
                dto.Role = trip == null ? null : store.RoleOf(trip, caller.UserId());
                return Api.Reply(dto);
            }
        });
    }

    private static void JoinOrLeave(Store store, Trip trip, string userId, bool join)
    {
        if (trip.ApplicationUserId == userId)
            throw new Failure("The owner of the trip can neither join nor leave it.");
        var row = trip.PermissionToObjects!.FirstOrDefault(p => p.UserId == userId);
        if (!join)
        {
            if (row != null) trip.PermissionToObjects!.Remove(row);
            return;
        }
        if (row?.Role == enmPermissionRole.Trip_ConfirmedPassiveCompanion)
        {
            row.Role = row.FutureRole ?? enmPermissionRole.prVisitor;
            row.FutureRole = null;
            Store.Touch(row);
        }
        else if (row == null)
        {
            if (trip.Publication is not (enmTripPublication.tpPublic or enmTripPublication.tpWithLink))
                throw new Failure("Only invited users may join this trip.");
            Add(store, trip, userId, trip.NewUserRight == Right.Edit ? enmPermissionRole.prEditor : enmPermissionRole.prVisitor, null);
        }
    }

    private static void Invite(Store store, Trip trip, string email, enmPermissionRole? futureRole)
    {
        var user = store.Users.FirstOrDefault(u => string.Equals(u.Email, email.Trim(), StringComparison.OrdinalIgnoreCase))
            ?? throw new Failure("No user is registered with this e-mail.");
        if (user.Id == trip.ApplicationUserId || trip.PermissionToObjects!.Any(p => p.UserId == user.Id))
            throw new Failure("This user has been given access to the trip already.");
        Add(store, trip, user.Id, enmPermissionRole.Trip_ConfirmedPassiveCompanion, Member(futureRole ?? enmPermissionRole.prVisitor));
    }

    /// <summary>A new role (visitor or editor), a future role of an invited user, or removal (forbidden, none).</summary>
    private static void Change(Trip trip, PermissionToObjectSetRoleDto dto)
    {
        var row = trip.PermissionToObjects!.FirstOrDefault(p => p.UserId == dto.UserId);
        if (dto.Role is enmPermissionRole.prForbidden or enmPermissionRole.prNone)
        {
            if (row != null) trip.PermissionToObjects!.Remove(row);
            return;
        }
        if (row == null) throw new Failure("The user has no access to the trip.");
        if (dto.Role == enmPermissionRole.Trip_ConfirmedPassiveCompanion)
        {
            if (row.Role != enmPermissionRole.Trip_ConfirmedPassiveCompanion)
                throw new Failure("The user has joined the trip already; change the role instead.");
            row.FutureRole = Member(dto.FutureRole ?? enmPermissionRole.prVisitor);
        }
        else
        {
            row.Role = Member(dto.Role);
            row.FutureRole = null;
        }
        Store.Touch(row);
    }

    /// <summary>The roles that can be given to another user.</summary>
    private static enmPermissionRole Member(enmPermissionRole role) => role is enmPermissionRole.prVisitor or enmPermissionRole.prEditor
        ? role : throw new Failure("Only the roles visitor and editor can be given.");

    private static void Add(Store store, Trip trip, string userId, enmPermissionRole role, enmPermissionRole? futureRole) =>
        trip.PermissionToObjects!.Add(store.New(new PermissionToObject
        {
            ObjectType = enmObjectType.otTrip,
            UserId = userId,
            Role = role,
            FutureRole = futureRole,
            TripId = trip.Id,
            Trip = trip,
        }));
}
