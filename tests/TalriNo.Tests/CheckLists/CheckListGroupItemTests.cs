/*
 * Drives the checklist page in bUnit through a ClientContext against the API replacement, checking
 * both the rendered markup and the checklist read back from the store. Each test logs in a new
 * user, creates a checklist (on a trip where the test needs one), and seeds groups and items
 * through direct calls. It then renders the page, clicks buttons and fills forms. Until waits for
 * each result, since the page only changes after its API calls return. Names and Groups turn names
 * into comma-joined strings, so one equality check covers both content and order.
 */
using AngleSharp.Dom;
using Bunit;
using BlazorBootstrap;
using Microsoft.AspNetCore.Components.Authorization;
using TalriNo.Shared.Models;
using TalriNo.Shared.Notifications;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.CheckLists;

/// <summary>Groups and items on the checklist page, against the API replacement.</summary>
public class CheckListGroupItemTests
{
    /// <summary>
    /// Text of each item's name cell inside the given scope, in display order; a scope with no
    /// items gives "", which the delete tests rely on.
    /// </summary>
    private static string Names(IElement scope) => string.Join(",", scope.QuerySelectorAll(".poi-item .flex-grow-1").Select(e => e.TextContent));
    /// <summary>
    /// Group headings of the whole page in display order, e.g. "Clothes,Food".
    /// </summary>
    private static string Groups(IRenderedComponent<CascadingAuthenticationState> page) =>
        string.Join(",", page.FindAll(".checklistgroup h5").Select(e => e.TextContent));

    [Fact]
    public async Task Groups_are_added_renamed_moved_and_deleted()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        var list = await ctx.NewCheckListAsync("Hiking");
        await ctx.AddGroupAsync(list.Id, "Clothes");
        var page = ctx.RenderCheckList(list.Id);

        page.Click("Add group");
        page.Until(() => page.Find("#addCheckListGroupForm #name").Change("Food"));
        page.Find("#addCheckListGroupForm").Submit();
        page.Until(() => Assert.Equal("Clothes,Food", Groups(page)));

        // nth-child(2) picks the second group, the one just added.
        page.Click("Edit group", ".checklistgroup:nth-child(2)");
        page.Until(() => page.Find("#editCheckListGroupForm #name").Change("Snacks"));
        page.Find("#editCheckListGroupForm").Submit();
        page.Until(() => Assert.Equal("Clothes,Snacks", Groups(page)));

        // Moving the second group up and then the first down restores the order, so both
        // directions are checked against a known result.
        page.Click("Move up", ".checklistgroup:nth-child(2)");
        page.Until(() => Assert.Equal("Snacks,Clothes", Groups(page)));
        page.Click("Move down", ".checklistgroup:nth-child(1)");
        page.Until(() => Assert.Equal("Clothes,Snacks", Groups(page)));

        // Deleting only takes effect after the confirm button in the modal footer; the last
        // assertion checks that the store kept only Snacks as well.
        page.Click("Delete group", ".checklistgroup:nth-child(1)");
        page.Click("Delete", ".modal-footer");
        page.Until(() => Assert.Equal("Snacks", Groups(page)));
        Assert.Equal("Snacks", (await ctx.StoredAsync(list.Id)).CheckListGroups.Single().Name);
    }

    /// <summary>
    /// The target checklist belongs to the trip Alps, so the picker offers it as "Packing (Alps)".
    /// </summary>
    [Fact]
    public async Task A_group_is_copied_with_its_items_into_another_checklist()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        var trip = await ctx.NewTripAsync("Alps");
        var target = await ctx.NewCheckListAsync("Packing", trip.Id);
        var list = await ctx.NewCheckListAsync("Hiking");
        await ctx.AddItemAsync(list.Id, "Boots", await ctx.AddGroupAsync(list.Id, "Clothes"));
        var page = ctx.RenderCheckList(list.Id);

        page.Click("Copy group", ".checklistgroup");
        page.Pick("Packing (Alps)");
        page.Click("Kopíruj skupinu", ".modal-footer");

        // A single success notice marks the copy as done before the target is read back from the
        // store.
        page.Until(() => Assert.Single(ctx.Notifications(enmNotificationType.Success)));
        var copied = (await ctx.StoredAsync(target.Id)).CheckListGroups.Single();
        Assert.Equal(("Clothes", "Boots"), (copied.Name, copied.CheckListItems.Single().Name));
    }

    [Fact]
    public async Task Items_are_added_without_a_group_and_into_a_group_edited_and_deleted()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        var list = await ctx.NewCheckListAsync("Hiking", useQuantity: true);
        await ctx.AddGroupAsync(list.Id, "Clothes");
        var page = ctx.RenderCheckList(list.Id);

        page.Click("Add item");
        page.Until(() => page.Find(".poi-item form #name").Change("Map"));
        page.Find(".poi-item form").Submit();
        // The item without a group shows in the second .checklistgroup (index 1), while Clothes
        // stays at index 0.
        page.Until(() => Assert.Equal("Map", Names(page.FindAll(".checklistgroup")[1])));

        page.Click("Add item to group");
        page.Until(() => page.Find(".poi-item form #name").Change("Boots"));
        // The quantity field is there because the checklist was made with useQuantity; the "2x"
        // check reads that quantity back.
        page.Find(".poi-item form #quantity").Change("2");
        page.Find(".poi-item form").Submit();
        page.Until(() => Assert.Equal("Boots", Names(page.FindAll(".checklistgroup")[0])));
        Assert.Contains("2x", page.FindAll(".checklistgroup")[0].TextContent);

        page.Click("Edit item", ".checklistgroup:nth-child(2)");
        page.Until(() => page.Find(".poi-item form #name").Change("Compass"));
        page.Find(".poi-item form").Submit();
        page.Until(() => Assert.Equal("Compass", Names(page.FindAll(".checklistgroup")[1])));

        // Removing Boots leaves Clothes empty, so Names yields "".
        page.Click("Delete item", ".checklistgroup:nth-child(1)");
        page.Click("Delete", ".modal-footer");
        page.Until(() => Assert.Equal("", Names(page.FindAll(".checklistgroup")[0])));
        Assert.Equal("Compass", (await ctx.StoredAsync(list.Id)).AllCheckListItems.Single().Name);
    }

    [Fact]
    public async Task Items_move_up_and_down_and_are_dragged_within_and_between_groups()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        var list = await ctx.NewCheckListAsync("Hiking");
        var clothes = await ctx.AddGroupAsync(list.Id, "Clothes");
        foreach (var name in new[] { "Boots", "Hat", "Socks" })
            await ctx.AddItemAsync(list.Id, name, clothes);
        await ctx.AddItemAsync(list.Id, "Map");
        var page = ctx.RenderCheckList(list.Id);
        // Queried again on each call, because a re-render replaces the elements.
        IElement Clothes() => page.FindAll(".checklistgroup")[0];

        // Moving the first item (Boots) down swaps it with Hat: Boots,Hat,Socks becomes
        // Hat,Boots,Socks.
        page.Click("Move down", "#" + Clothes().QuerySelector(".poi-item")!.Id);
        page.Until(() => Assert.Equal("Hat,Boots,Socks", Names(Clothes())));
        // The third item is now Socks; moving it up gives Hat,Socks,Boots.
        page.Click("Move up", "#" + Clothes().QuerySelectorAll(".poi-item")[2].Id);
        page.Until(() => Assert.Equal("Hat,Socks,Boots", Names(Clothes())));

        var lists = page.FindComponents<SortableList<CheckListItem>>();
        // Simulates a drag inside the Clothes list from index 2 to 0, bringing Boots back to the
        // front.
        await lists[0].InvokeAsync(() => lists[0].Instance.OnUpdateJS(2, 0));
        page.Until(() => Assert.Equal("Boots,Hat,Socks", Names(Clothes())));
        // Drags Hat (index 1) out of Clothes into the list without a group, keyed "0", at index 0.
        await lists[0].InvokeAsync(() => lists[0].Instance.OnRemoveJS(1, 0, clothes.ToString(), "0"));
        page.Until(() => Assert.Equal("Boots,Socks", Names(Clothes())));
        // Map now sits at index 1 of the list without a group, behind Hat; dragging it to index 2
        // of Clothes gives Boots,Socks,Map, and only Hat is left without a group.
        await lists[1].InvokeAsync(() => lists[1].Instance.OnRemoveJS(1, 2, "0", clothes.ToString()));

        page.Until(() => Assert.Equal("Boots,Socks,Map", Names(Clothes())));
        var stored = await ctx.StoredAsync(list.Id);
        Assert.Equal("Hat", stored.CheckListItems.Single().Name);
    }

    [Fact]
    public async Task Ticking_items_of_a_trip_checklist_updates_the_statistics()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        var trip = await ctx.NewTripAsync("Alps");
        var list = await ctx.NewCheckListAsync("Packing", trip.Id, useWeight: true);
        var food = await ctx.AddGroupAsync(list.Id, "Food");
        await ctx.AddItemAsync(list.Id, "Bread", food, weight: 500, consumability: true);
        await ctx.AddItemAsync(list.Id, "Tent", weight: 2000);
        var page = ctx.RenderCheckList(list.Id);
        // Bread is read from the store to learn its id, which the checkbox id is built from.
        var bread = (await ctx.StoredAsync(list.Id)).CheckListGroups[0].CheckListItems[0];

        page.Find($"#completedCheckbox_{bread.Id}").Change(true);
        // One of two items is ticked, hence 1/2 and 50 %.
        page.Until(() => Assert.Contains("1/2", page.Find(".statistic").TextContent));
        Assert.Contains("50 %", page.Find(".statistic").TextContent);
        // all weights, and those left once the consumables are eaten
        Assert.Contains($"{2.5:0.###} kg", page.Find(".statistic").TextContent);
        Assert.Contains("2 kg", page.Find(".statistic").TextContent);
        // The Food group line counts only its own item, Bread, which is ticked.
        Assert.Contains("Splněno: 100 %  1/1", page.Find(".text-row").TextContent);
        Assert.True((await ctx.StoredAsync(list.Id)).CheckListGroups[0].CheckListItems[0].Completed);

        page.Find($"#completedCheckbox_{bread.Id}").Change(false);
        page.Until(() => Assert.Contains("0/2", page.Find(".statistic").TextContent));
        Assert.False((await ctx.StoredAsync(list.Id)).CheckListGroups[0].CheckListItems[0].Completed);
    }

    [Fact]
    public async Task A_change_made_meanwhile_elsewhere_refuses_the_edit_with_a_message()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        var list = await ctx.NewCheckListAsync("Hiking");
        await ctx.AddItemAsync(list.Id, "Map");
        var page = ctx.RenderCheckList(list.Id);
        var map = (await ctx.StoredAsync(list.Id)).CheckListItems[0];
        // Changing Map directly through the service gives the stored item a new concurrency stamp,
        // so the page's copy is now older than the store's.
        await ctx.Service().CheckListItemUpdateAsync(new(map) { Name = "Old map" });

        page.Click("Edit item");
        page.Until(() => page.Find(".poi-item form #name").Change("Compass"));
        page.Find(".poi-item form").Submit();

        // The store refuses the edit because of the stamp mismatch, and its message contains
        // "changed".
        page.Until(() => Assert.Contains("changed", string.Join(" ", ctx.Notifications(enmNotificationType.Error))));
        // After the refusal the edit form is still open and the stored name is still the one set
        // through the service.
        Assert.NotNull(page.Find(".poi-item form"));
        Assert.Equal("Old map", (await ctx.StoredAsync(list.Id)).CheckListItems[0].Name);
    }
}
