// Part of TalriNoApi, the stand-in for the unreachable TalriNo API server (see Program.cs).
using System.Security.Cryptography;
using TalriNo.Shared;
using TalriNo.Shared.Models;

namespace TalriNoApi;

/// <summary>
/// The in-memory store: one per host (a singleton service), empty at the start. It holds the
/// shared library's model objects as whole graphs (a trip with its days, pois, comments, gallery
/// and binder), wired both ways. Every read and write of it, and the serializing of an answer
/// taken from it, runs under <see cref="Sync"/>. Other endpoint files add their collections and
/// lookups in further parts of this class, and fill <see cref="OnChanged"/> and
/// <see cref="OnDeleting"/> where a trip's days or pois move.
/// </summary>
public sealed partial class Store
{
    public Lock Sync { get; } = new();

    private int lastId;

    /// <summary>One id sequence for every kind of object, so ids never repeat.</summary>
    public int NextId() => ++lastId;

    public List<ApplicationUser> Users { get; } = [];
    /// <summary>One refresh token per user; a new one replaces the old.</summary>
    public List<RefreshToken> RefreshTokens { get; } = [];
    /// <summary>Tokens of the mailed links, keyed by purpose, user id and (for an e-mail change) the new address.</summary>
    public Dictionary<string, string> MailTokens { get; } = [];
    public List<Trip> Trips { get; } = [];
    public List<UserSetting> UserSettings { get; } = [];
    public List<ActionLog> ActionLogs { get; } = [];

    /// <summary>Gives a new object its id, creation time and first concurrency stamp.</summary>
    public T New<T>(T obj) where T : BaseDbObject
    {
        obj.Id = NextId();
        obj.DateOfCreation = DateTime.Now;
        Touch(obj);
        return obj;
    }

    /// <summary>A new concurrency stamp, as a database gives a row version on every write.</summary>
    public static void Touch(BaseDbObject obj) => obj.ConcurrencyCheck = RandomNumberGenerator.GetBytes(8);

    /// <summary>Refuses a write made against an older copy than the stored one.</summary>
    public static void CheckConcurrency(BaseDbObject stored, byte[]? sent)
    {
        if (sent == null || stored.ConcurrencyCheck == null || !sent.AsSpan().SequenceEqual(stored.ConcurrencyCheck))
            throw new Failure("Someone has changed this in the meantime. Reload the page and try again.");
    }

    public ApplicationUser? User(string? id) => Users.FirstOrDefault(u => u.Id == id);

    /// <summary>A user by user name or e-mail, ignoring case.</summary>
    public ApplicationUser? FindUser(string? nameOrEmail) => Users.FirstOrDefault(u =>
        string.Equals(u.UserName, nameOrEmail?.Trim(), StringComparison.OrdinalIgnoreCase) ||
        string.Equals(u.Email, nameOrEmail?.Trim(), StringComparison.OrdinalIgnoreCase));

    public Trip? Trip(int id) => Trips.FirstOrDefault(t => t.Id == id);
    public Trip? Trip(string guid) => Trips.FirstOrDefault(t => t.Guid == guid);
    public Day? Day(int id) => Trips.SelectMany(t => t.Days).FirstOrDefault(d => d.Id == id);
    public Comment? Comment(int id) => Trips.SelectMany(t => t.Comments).FirstOrDefault(c => c.Id == id);

    /// <summary>The caller's role: owner, else the role of a permission row, else none.</summary>
    public enmPermissionRole RoleOf(Trip trip, string? userId)
    {
        if (userId == null) return enmPermissionRole.prNone;
        if (trip.ApplicationUserId == userId) return enmPermissionRole.prOwner;
        return trip.PermissionToObjects?.FirstOrDefault(p => p.UserId == userId)?.Role ?? enmPermissionRole.prNone;
    }

    /// <summary>Public and with-link trips are open to all; others to those holding a role from invited up.</summary>
    public static bool CanRead(Trip trip, enmPermissionRole role) =>
        trip.Publication is enmTripPublication.tpPublic or enmTripPublication.tpWithLink || role >= enmPermissionRole.prInvited;

    public static bool CanEdit(enmPermissionRole role) => role is enmPermissionRole.prOwner or enmPermissionRole.prEditor;

    /// <summary>The trip, when it exists and the caller may edit it; otherwise a readable failure.</summary>
    public Trip EditableTrip(int tripId, string? userId)
    {
        var trip = Trip(tripId) ?? throw new Failure("The trip does not exist (any more).");
        if (!CanEdit(RoleOf(trip, userId)))
            throw new Failure("You may not edit this trip; only its owner and editors may.");
        return trip;
    }

    /// <summary>A new day of the trip, not yet placed in its list.</summary>
    public Day NewDay(Trip trip, bool routeToPreviousDay) => New(new Day
    {
        TripId = trip.Id,
        Trip = trip,
        RouteToPreviousDay = routeToPreviousDay,
        Pois = new OrderingList<Poi>(),
        RouteSums = new List<RouteSum>(),
    });

    private static int ByOrder<T>(T a, T b) where T : IOrdering => string.CompareOrdinal(a.Order, b.Order);

    /// <summary>
    /// Puts an item, new or already in its sibling list, at an index of that list (clamped; past
    /// the end appends) and gives it a key between its new neighbours.
    /// </summary>
    public static void Move<T>(OrderingList<T> list, T item, int index) where T : IOrdering
    {
        list.Sort(ByOrder);
        list.Remove(item);
        list.Insert(Math.Max(0, index), item);
    }

    /// <summary>
    /// Sorts every ordered list of the trip by its key, as the client reads positions from list
    /// indexes: days, each day's pois, comments, photos and documents; <c>Pois</c> (all the trip's
    /// pois) goes day by day, then those without a day.
    /// </summary>
    public void Sort(Trip trip)
    {
        trip.Days.Sort(ByOrder);
        foreach (var day in trip.Days) day.Pois.Sort(ByOrder);
        trip.Pois = trip.Pois
            .OrderBy(p => p.DayId == null ? int.MaxValue : trip.Days.FindIndex(d => d.Id == p.DayId))
            .ThenBy(p => p.Order, StringComparer.Ordinal).ToList();
        trip.Comments.Sort(ByOrder);
        foreach (var gallery in trip.Pois.Select(p => p.PhotoGallery).Append(trip.PhotoGallery))
            gallery?.Photos?.Sort(ByOrder);
        trip.DocumentBinder?.Documents?.Sort(ByOrder);
    }

    /// <summary>Call after a trip's days or pois changed, so that routes and sums follow.</summary>
    public void Changed(Trip trip) => OnChanged(trip);

    /// <summary>Removes a trip with everything that belongs to it.</summary>
    public void Delete(Trip trip)
    {
        OnDeleting(trip);
        Trips.Remove(trip);
    }

    /// <summary>Filled by the part that computes routes between pois and their sums.</summary>
    partial void OnChanged(Trip trip);

    /// <summary>Filled by parts that keep objects of a trip outside its graph (files, checklists).</summary>
    partial void OnDeleting(Trip trip);
}
