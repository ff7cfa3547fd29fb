// Part of TalriNoApi, the stand-in for the unreachable TalriNo API server (see Program.cs).
using System.Security.Claims;
using TalriNo.Shared;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Filters;
using TalriNo.Shared.Models;

namespace TalriNoApi.Endpoints;

/// <summary>
/// /api/CheckList, /api/CheckListGroup, /api/CheckListItem: templates (a user's own lists) and
/// trips' checklists, reached through the trip's roles (<see cref="Store.CanRead(CheckList, enmPermissionRole, string?)"/>);
/// editing needs the template's owner or the trip's owner or editor. Inserts and copies append;
/// copies are deep and start unticked.
/// </summary>
public static class CheckListEndpoints
{
    public static void MapCheckListEndpoints(this WebApplication app)
    {
        var checkLists = app.MapGroup("/api/CheckList");

        // Always 200: the caller's own lists, or with a trip id that trip's lists (002's FilterCheckLists).
        checkLists.MapPost("/List", (DataViewRequestFilter<CheckListFilter>? request, ClaimsPrincipal caller, Store store) =>
        {
            request ??= new();
            var filter = request.Filter ?? new CheckListFilter();
            var userId = caller.UserId();
            filter.ApplicationUserId = [userId ?? ""];
            lock (store.Sync)
            {
                var rows = (filter.TripId == null && userId == null ? Enumerable.Empty<CheckList>() : store.CheckLists.AsQueryable().FilterCheckLists(filter).AsEnumerable())
                    .Select(c => new CheckListRow
                    {
                        Id = c.Id,
                        ConcurrencyCheck = c.ConcurrencyCheck,
                        Name = c.Name,
                        CheckListType = c.CheckListType,
                        Order = c.Order,
                        NameWithTrip = c.Trip == null ? c.Name : $"{c.Name} ({c.Trip.Name})",
                    }).AsQueryable().OrderCheckLists(request.SortName, request.SortAsc).ToList();
                return Api.Page(request, rows);
            }
        });

        // Groups and items sorted, ungrouped items in checkListItems, the caller's role, trip.guid.
        checkLists.MapGet("/Get/{id:int}", (int id, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var checkList = store.CheckList(id);
                if (checkList == null) return Results.NotFound();
                var role = store.RoleOf(checkList, caller.UserId());
                if (!Store.CanRead(checkList, role, caller.UserId())) return Results.Unauthorized();
                return Api.Reply(Store.View(checkList, role));
            }
        });

        // With a trip a list of the trip, else a template of the caller.
        checkLists.MapPost("/Insert", (CheckListInsertDto dto, ClaimsPrincipal caller, Store store) =>
        {
            Api.Validate(dto);
            lock (store.Sync)
            {
                var trip = dto.TripId == null ? null : store.EditableTrip(dto.TripId.Value, caller.UserId());
                var checkList = NewCheckList(store, caller.UserId()!, trip, dto.Name, dto.Description, dto.UseQuantity, dto.UseWeight, dto.IsPublic);
                return Api.Saved(Store.View(checkList, store.RoleOf(checkList, caller.UserId())));
            }
        }).RequireAuthorization();

        checkLists.MapPut("/Update", (CheckListUpdateDto dto, ClaimsPrincipal caller, Store store) =>
        {
            Api.Validate(dto);
            lock (store.Sync)
            {
                var (checkList, role) = store.CheckListFor(dto.Id, caller.UserId());
                Store.CheckConcurrency(checkList, dto.ConcurrencyCheck);
                checkList.Name = dto.Name;
                checkList.Description = dto.Description ?? "";
                checkList.UseQuantity = dto.UseQuantity;
                checkList.UseWeight = dto.UseWeight;
                checkList.IsPublic = dto.IsPublic;
                Store.Touch(checkList);
                return Api.Saved(Store.View(checkList, role));
            }
        }).RequireAuthorization();

        // Order is the index among the lists the caller sees beside it.
        checkLists.MapPut("/MoveToPosition", (CheckListMoveToPositionDto dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var (checkList, role) = store.CheckListFor(dto.Id, caller.UserId());
                Store.CheckConcurrency(checkList, dto.ConcurrencyCheck);
                var siblings = new OrderingList<CheckList>();
                siblings.AddRange(store.Siblings(checkList).Where(c => Store.CanRead(c, role, caller.UserId())));
                Store.Move(siblings, checkList, dto.Order);
                Store.Touch(checkList);
                return Api.Saved(Store.View(checkList, role));
            }
        }).RequireAuthorization();

        checkLists.MapDelete("/{id:int}/{culture?}", (int id, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var (checkList, _) = store.CheckListFor(id, caller.UserId());
                store.CheckLists.Remove(checkList);
                return Api.Deleted();
            }
        }).RequireAuthorization();

        // Into a trip's lists, or with no trip as the caller's template.
        checkLists.MapPost("/Copy", (CheckListCopyDto dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var (source, _) = store.CheckListFor(dto.CheckListId, caller.UserId(), edit: false);
                var trip = dto.TripId == null ? null : store.EditableTrip(dto.TripId.Value, caller.UserId());
                var copy = NewCheckList(store, caller.UserId()!, trip, source.Name, source.Description, source.UseQuantity, source.UseWeight,
                    source.IsPublic || (trip != null && store.RoleOf(trip, caller.UserId()) != enmPermissionRole.prOwner));
                Import(store, source, copy, null);
                return Api.Saved(Store.View(copy, store.RoleOf(copy, caller.UserId())));
            }
        }).RequireAuthorization();

        // All items of the source: into the given group, or else into groups of the same names
        // (made where missing) and the ungrouped ones among the ungrouped.
        checkLists.MapPut("/ImportCheckListItems", (ImportCheckListItemsDto dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var (checkList, role) = store.CheckListFor(dto.CheckListId, caller.UserId());
                var (source, _) = store.CheckListFor(dto.SourceCheckListId, caller.UserId(), edit: false);
                var group = dto.CheckListGroupId == null ? null : checkList.CheckListGroups.FirstOrDefault(g => g.Id == dto.CheckListGroupId)
                    ?? throw new Failure("The group does not exist (any more).");
                Import(store, source, checkList, group);
                Store.Touch(checkList);
                return Api.Saved(Store.View(checkList, role));
            }
        }).RequireAuthorization();

        var groups = app.MapGroup("/api/CheckListGroup").RequireAuthorization();

        groups.MapPost("/Insert", (CheckListGroupInsertDto dto, ClaimsPrincipal caller, Store store) =>
        {
            if (string.IsNullOrWhiteSpace(dto.Name)) throw new Failure("Fill in the Name!");
            lock (store.Sync)
                return Api.Saved(NewGroup(store, store.CheckListFor(dto.CheckListId, caller.UserId()).CheckList, dto.Name));
        });

        groups.MapPut("/Update", (CheckListGroupUpdateDto dto, ClaimsPrincipal caller, Store store) =>
        {
            Api.Validate(dto);
            lock (store.Sync)
            {
                var group = EditableGroup(store, dto.Id, dto.ConcurrencyCheck, caller);
                group.Name = dto.Name;
                Store.Touch(group);
                return Api.Saved(group);
            }
        });

        groups.MapPut("/MoveToPosition", (CheckListGroupMoveToPositionDto dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var group = EditableGroup(store, dto.Id, dto.ConcurrencyCheck, caller);
                Store.Move(group.CheckList.CheckListGroups, group, dto.Order);
                Store.Touch(group);
                return Api.Saved(group);
            }
        });

        // The group's items go with it.
        groups.MapDelete("/{id:int}/{culture?}", (int id, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var group = store.CheckListGroup(id) ?? throw new Failure("The group does not exist (any more).");
                store.CheckListFor(group.CheckListId, caller.UserId());
                group.CheckList.CheckListGroups.Remove(group);
                return Api.Deleted();
            }
        });

        groups.MapPost("/Copy", (CheckListGroupCopyDto dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var source = store.CheckListGroup(dto.CheckListGroupId) ?? throw new Failure("The group does not exist (any more).");
                store.CheckListFor(source.CheckListId, caller.UserId(), edit: false);
                var (target, _) = store.CheckListFor(dto.CheckListId, caller.UserId());
                var copy = NewGroup(store, target, source.Name);
                Store.Sort(source.CheckList);
                foreach (var item in source.CheckListItems) CopyItem(store, item, target, copy);
                return Api.Saved(copy);
            }
        });

        var items = app.MapGroup("/api/CheckListItem").RequireAuthorization();

        items.MapPost("/Insert", (CheckListItemInsertDto dto, ClaimsPrincipal caller, Store store) =>
        {
            Api.Validate(dto);
            lock (store.Sync)
            {
                var (checkList, _) = store.CheckListFor(dto.CheckListId, caller.UserId());
                var group = dto.CheckListGroupId == null ? null : checkList.CheckListGroups.FirstOrDefault(g => g.Id == dto.CheckListGroupId)
                    ?? throw new Failure("The group does not exist (any more).");
                var item = NewItem(store, checkList, group, new CheckListItem
                {
                    Name = dto.Name,
                    Quantity = dto.Quantity,
                    Weight = dto.Weight,
                    Consumability = dto.Consumability,
                });
                return Api.Saved(item);
            }
        });

        items.MapPut("/Update", (CheckListItemUpdateDto dto, ClaimsPrincipal caller, Store store) =>
        {
            Api.Validate(dto);
            lock (store.Sync)
            {
                var item = EditableItem(store, dto.Id, dto.ConcurrencyCheck, caller);
                item.Name = dto.Name;
                item.Quantity = dto.Quantity;
                item.Weight = dto.Weight;
                item.Consumability = dto.Consumability;
                Store.Touch(item);
                return Api.Saved(item);
            }
        });

        items.MapPut("/UpdateCompleted", (CheckListItemUpdateCompletedDto dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var item = EditableItem(store, dto.Id, dto.ConcurrencyCheck, caller);
                item.Completed = dto.Completed;
                Store.Touch(item);
                return Api.Saved(item);
            }
        });

        // Order is the index in the target group (none = the ungrouped items) of the same checklist.
        items.MapPut("/MoveToPosition", (CheckListItemMoveToPositionDto dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var item = EditableItem(store, dto.Id, dto.ConcurrencyCheck, caller);
                var checkList = item.CheckList;
                var group = dto.CheckListGroupId == null ? null : checkList.CheckListGroups.FirstOrDefault(g => g.Id == dto.CheckListGroupId)
                    ?? throw new Failure("The group does not exist (any more).");
                (item.CheckListGroup?.CheckListItems ?? checkList.CheckListItems).Remove(item);
                item.CheckListGroup = group!;
                item.CheckListGroupId = group?.Id;
                Store.Move(group?.CheckListItems ?? checkList.CheckListItems, item, dto.Order);
                Store.Touch(item);
                return Api.Saved(item);
            }
        });

        items.MapDelete("/{id:int}/{culture?}", (int id, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var item = store.CheckListItem(id) ?? throw new Failure("The item does not exist (any more).");
                store.CheckListFor(item.CheckList.Id, caller.UserId());
                (item.CheckListGroup?.CheckListItems ?? item.CheckList.CheckListItems).Remove(item);
                return Api.Deleted();
            }
        });
    }

    /// <summary>A new empty checklist, appended to its trip's lists or (no trip) to the user's templates.</summary>
    private static CheckList NewCheckList(Store store, string userId, Trip? trip, string name, string? description, bool useQuantity, bool useWeight, bool isPublic)
    {
        var checkList = store.New(new CheckList
        {
            ApplicationUserId = userId,
            TripId = trip?.Id,
            Trip = trip!,
            Name = name,
            Description = description ?? "",
            CheckListType = trip == null ? enmCheckListType.cltTemplate : enmCheckListType.cltList,
            UseQuantity = useQuantity,
            UseWeight = useWeight,
            IsPublic = isPublic,
            CheckListGroups = new OrderingList<CheckListGroup>(),
            CheckListItems = new OrderingList<CheckListItem>(),
        });
        Store.Move(store.Siblings(checkList), checkList, int.MaxValue);
        store.CheckLists.Add(checkList);
        return checkList;
    }

    private static CheckListGroup NewGroup(Store store, CheckList checkList, string name)
    {
        var group = store.New(new CheckListGroup
        {
            CheckListId = checkList.Id,
            CheckList = checkList,
            Name = name,
            CheckListItems = new OrderingList<CheckListItem>(),
        });
        Store.Move(checkList.CheckListGroups, group, int.MaxValue);
        return group;
    }

    /// <summary>Appends the new item (its fields set by the caller) to the group, or to the ungrouped items.</summary>
    private static CheckListItem NewItem(Store store, CheckList checkList, CheckListGroup? group, CheckListItem item)
    {
        store.New(item);
        item.CheckListId = checkList.Id;
        item.CheckList = checkList;
        item.CheckListGroupId = group?.Id;
        item.CheckListGroup = group!;
        Store.Move(group?.CheckListItems ?? checkList.CheckListItems, item, int.MaxValue);
        return item;
    }

    private static void CopyItem(Store store, CheckListItem item, CheckList checkList, CheckListGroup? group) =>
        NewItem(store, checkList, group, new CheckListItem
        {
            Name = item.Name,
            Quantity = item.Quantity,
            Weight = item.Weight,
            Consumability = item.Consumability,
        });

    /// <summary>
    /// Copies every item of the source, unticked: all into the given group, or else each into
    /// the target's group of the same name (made where missing) and the ungrouped ones ungrouped.
    /// </summary>
    private static void Import(Store store, CheckList source, CheckList target, CheckListGroup? into)
    {
        Store.Sort(source);
        foreach (var sourceGroup in source.CheckListGroups.ToList())
        {
            var group = into ?? target.CheckListGroups.FirstOrDefault(g => g.Name == sourceGroup.Name) ?? NewGroup(store, target, sourceGroup.Name);
            foreach (var item in sourceGroup.CheckListItems.ToList()) CopyItem(store, item, target, group);
        }
        foreach (var item in source.CheckListItems.ToList()) CopyItem(store, item, target, into);
    }

    private static CheckListGroup EditableGroup(Store store, int id, byte[]? concurrencyCheck, ClaimsPrincipal caller)
    {
        var group = store.CheckListGroup(id) ?? throw new Failure("The group does not exist (any more).");
        store.CheckListFor(group.CheckListId, caller.UserId());
        Store.CheckConcurrency(group, concurrencyCheck);
        return group;
    }

    private static CheckListItem EditableItem(Store store, int id, byte[]? concurrencyCheck, ClaimsPrincipal caller)
    {
        var item = store.CheckListItem(id) ?? throw new Failure("The item does not exist (any more).");
        store.CheckListFor(item.CheckList.Id, caller.UserId());
        Store.CheckConcurrency(item, concurrencyCheck);
        return item;
    }
}
