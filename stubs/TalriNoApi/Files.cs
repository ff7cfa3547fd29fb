// Part of TalriNoApi, the stand-in for the unreachable TalriNo API server (see Program.cs).
using TalriNo.Shared;
using TalriNo.Shared.Models;

namespace TalriNoApi;

/// <summary>
/// The part of the store that keeps what lies outside a trip's graph: the bytes of photos and
/// documents (in memory, keyed by file guid), the GPX files of pois and the checklists; and the
/// lookups of pois, photos, documents and checklists.
/// </summary>
public sealed partial class Store
{
    /// <summary>Photo and document bytes by file guid.</summary>
    public Dictionary<string, byte[]> Files { get; } = [];
    /// <summary>The uploaded GPX file of a poi, by poi id.</summary>
    public Dictionary<int, Geometry_Document> GeometryDocuments { get; } = [];
    /// <summary>Templates (no trip) and trips' checklists; a trip's list holds its trip in <c>Trip</c>.</summary>
    public List<CheckList> CheckLists { get; } = [];

    public Poi? Poi(int id) => Trips.SelectMany(t => t.Pois).FirstOrDefault(p => p.Id == id);

    /// <summary>Every photo of the trip: its own gallery and its pois' galleries.</summary>
    public static IEnumerable<Photo> Photos(Trip trip) => trip.Pois.Select(p => p.PhotoGallery).Append(trip.PhotoGallery)
        .SelectMany(g => (IEnumerable<Photo>?)g?.Photos ?? []);

    public static Document? Document(Trip trip, Func<Document, bool> match) =>
        trip.DocumentBinder?.Documents?.FirstOrDefault(match);

    public CheckList? CheckList(int id) => CheckLists.FirstOrDefault(c => c.Id == id);
    public CheckListGroup? CheckListGroup(int id) => CheckLists.SelectMany(c => c.CheckListGroups).FirstOrDefault(g => g.Id == id);
    public CheckListItem? CheckListItem(int id) => CheckLists.SelectMany(c => c.AllCheckListItems).FirstOrDefault(i => i.Id == id);

    /// <summary>The checklist's role of the caller: through its trip, or as the template's owner.</summary>
    public enmPermissionRole RoleOf(CheckList checkList, string? userId) => checkList.Trip != null
        ? RoleOf(checkList.Trip, userId)
        : userId != null && checkList.ApplicationUserId == userId ? enmPermissionRole.prOwner : enmPermissionRole.prNone;

    /// <summary>
    /// A template only for its owner; a trip's list for the trip's owner and the list's author, and
    /// when public for all who may read the trip (the rule of 002's FilterCheckLists).
    /// </summary>
    public static bool CanRead(CheckList checkList, enmPermissionRole role, string? userId) =>
        role == enmPermissionRole.prOwner || (checkList.Trip != null && userId != null && checkList.ApplicationUserId == userId)
        || (checkList.Trip != null && checkList.IsPublic && CanRead(checkList.Trip, role));

    /// <summary>The checklist, when it exists and the caller may read it (and edit it, when asked); otherwise a readable failure.</summary>
    public (CheckList CheckList, enmPermissionRole Role) CheckListFor(int id, string? userId, bool edit = true)
    {
        var checkList = CheckList(id) ?? throw new Failure("The checklist does not exist (any more).");
        var role = RoleOf(checkList, userId);
        if (!CanRead(checkList, role, userId) || (edit && !CanEdit(role)))
            throw new Failure("You may not edit this checklist.");
        return (checkList, role);
    }

    /// <summary>The checklists ordered beside this one: its trip's lists, or its owner's templates.</summary>
    public OrderingList<CheckList> Siblings(CheckList checkList)
    {
        var list = new OrderingList<CheckList>();
        list.AddRange(CheckLists.Where(c => checkList.TripId != null
            ? c.TripId == checkList.TripId
            : c.TripId == null && c.ApplicationUserId == checkList.ApplicationUserId));
        return list;
    }

    /// <summary>Sorts the checklist's groups and items, as the client reads positions from list indexes.</summary>
    public static void Sort(CheckList checkList)
    {
        checkList.CheckListGroups.Sort(ByOrder);
        foreach (var group in checkList.CheckListGroups) group.CheckListItems.Sort(ByOrder);
        checkList.CheckListItems.Sort(ByOrder);
    }

    /// <summary>
    /// The checklist as answered: sorted, with the caller's role, and with only the trip's id,
    /// guid, name, owner, publication and dates in <c>Trip</c> (the stored list holds the whole trip).
    /// </summary>
    public static CheckList View(CheckList checkList, enmPermissionRole role)
    {
        Sort(checkList);
        return new CheckList
        {
            Id = checkList.Id,
            ConcurrencyCheck = checkList.ConcurrencyCheck,
            DateOfCreation = checkList.DateOfCreation,
            ApplicationUserId = checkList.ApplicationUserId,
            TripId = checkList.TripId,
            Trip = checkList.Trip == null ? null! : new Trip
            {
                Id = checkList.Trip.Id,
                Guid = checkList.Trip.Guid,
                Name = checkList.Trip.Name,
                ApplicationUserId = checkList.Trip.ApplicationUserId,
                Publication = checkList.Trip.Publication,
                DateOfStart = checkList.Trip.DateOfStart,
                NumberOfDays = checkList.Trip.NumberOfDays,
            },
            Name = checkList.Name,
            Description = checkList.Description,
            CheckListType = checkList.CheckListType,
            UseQuantity = checkList.UseQuantity,
            UseWeight = checkList.UseWeight,
            IsPublic = checkList.IsPublic,
            Order = checkList.Order,
            CheckListGroups = checkList.CheckListGroups,
            CheckListItems = checkList.CheckListItems,
            Role = role,
        };
    }

    /// <summary>
    /// The trip as those who may not edit it see it: only the public comments and documents. A
    /// shallow copy, so the stored trip keeps everything.
    /// </summary>
    public static Trip PublicView(Trip trip)
    {
        var view = new Trip();
        foreach (var property in typeof(Trip).GetProperties().Where(p => p.CanRead && p.CanWrite))
            property.SetValue(view, property.GetValue(trip));
        view.Comments = new OrderingList<Comment>();
        view.Comments.AddRange(trip.Comments.Where(c => c.IsPublic));
        if (trip.DocumentBinder != null)
        {
            view.DocumentBinder = new DocumentBinder
            {
                Id = trip.DocumentBinder.Id,
                ConcurrencyCheck = trip.DocumentBinder.ConcurrencyCheck,
                DateOfCreation = trip.DocumentBinder.DateOfCreation,
                Documents = new OrderingList<Document>(),
            };
            view.DocumentBinder.Documents.AddRange(trip.DocumentBinder.Documents.Where(d => d.IsPublic));
        }
        return view;
    }

    /// <summary>Drops the bytes of the poi's photos and its GPX file.</summary>
    public void Forget(Poi poi)
    {
        foreach (var photo in (IEnumerable<Photo>?)poi.PhotoGallery?.Photos ?? []) Files.Remove(photo.FileGuid);
        GeometryDocuments.Remove(poi.Id);
    }

    partial void OnDeleting(Trip trip)
    {
        foreach (var poi in trip.Pois) Forget(poi);
        foreach (var photo in (IEnumerable<Photo>?)trip.PhotoGallery?.Photos ?? []) Files.Remove(photo.FileGuid);
        foreach (var document in (IEnumerable<Document>?)trip.DocumentBinder?.Documents ?? []) Files.Remove(document.FileGuid);
        CheckLists.RemoveAll(c => c.TripId == trip.Id);
    }
}
