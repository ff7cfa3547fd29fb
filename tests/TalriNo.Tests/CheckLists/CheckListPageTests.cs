/*
 * Drives the rendered checklist detail page with clicks and form changes, then checks both the
 * markup and what the service has stored. Each test logs in a fresh user in its own ClientContext
 * and builds trips, lists, groups and items through the support extensions. It then renders the
 * page with RenderCheckList and acts through Click, Pick and Until. Results are read back with
 * StoredAsync or GetCheckLists, so the assertions check stored state and not just the screen.
 * NewCheckListAsync makes a list when given a trip id and a template when not, which decides the
 * page's back link and menus.
 */
using Bunit;
using TalriNo.Shared.Notifications;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.CheckLists;

/// <summary>The checklist page (checklists/{id}) and its menus, against the API replacement.</summary>
public class CheckListPageTests
{
    /// <summary>
    /// The user is logged in before the context is handed out, so callers can create data straight
    /// away. The caller owns the context and disposes it with using.
    /// </summary>
    private static async Task<ClientContext> LoggedInAsync()
    {
        var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        return ctx;
    }

    [Fact]
    public async Task A_trip_checklist_links_back_to_its_trip_and_a_template_to_the_templates()
    {
        using var ctx = await LoggedInAsync();
        var trip = await ctx.NewTripAsync("Alps");
        // With a trip id this becomes a cltList; the call below without one becomes a cltTemplate,
        // and that type alone picks which back link the page shows.
        var ofTrip = await ctx.NewCheckListAsync("Packing", trip.Id);
        var template = await ctx.NewCheckListAsync("Hiking");

        var page = ctx.RenderCheckList(ofTrip.Id);
        Assert.Equal("Packing", page.Find("h2").TextContent);
        // The link back to the trip uses the trip's Guid, not its numeric Id, and opens tab 3.
        Assert.NotNull(page.Find($"a[href='trips/{trip.Guid}?tab=3']"));

        // RenderCheckList navigates before rendering, so a second render in the same context gets
        // both a new URL and a new page.
        page = ctx.RenderCheckList(template.Id);
        Assert.Equal("Hiking", page.Find("h2").TextContent);
        Assert.NotNull(page.Find("a[href='checklists/templates']"));
    }

    [Fact]
    public async Task Edit_changes_name_description_columns_and_visibility()
    {
        using var ctx = await LoggedInAsync();
        var list = await ctx.NewCheckListAsync("Hiking");
        var page = ctx.RenderCheckList(list.Id);

        page.Click("Edit list");
        // The dialog's fields only appear after a render, so the first Change sits inside Until
        // and is retried until the form exists.
        page.Until(() => page.Find("#editCheckListForm #name").Change("Alps"));
        page.Find("#editCheckListForm #description").Change("Three days");
        page.Find("#editCheckListForm #UseQuantity").Change(true);
        page.Find("#editCheckListForm #UseWeight").Change(true);
        page.Find("#editCheckListForm #IsPublic").Change(true);
        page.Find("#editCheckListForm").Submit();

        // The modal disappearing is the sign the save has gone through; the heading and the stored
        // values are read only after that.
        page.Until(() => Assert.Empty(page.FindAll(".modal")));
        Assert.Equal("Alps", page.Find("h2").TextContent);
        var stored = await ctx.StoredAsync(list.Id);
        // The tuple checks all four stored fields in one assertion: ("Three days", true, true,
        // true).
        Assert.Equal(("Three days", true, true, true), (stored.Description, stored.UseQuantity, stored.UseWeight, stored.IsPublic));
    }

    [Fact]
    public async Task Edit_with_an_empty_name_is_refused_and_the_dialog_stays_open()
    {
        using var ctx = await LoggedInAsync();
        var list = await ctx.NewCheckListAsync("Hiking");
        var page = ctx.RenderCheckList(list.Id);

        page.Click("Edit list");
        page.Until(() => page.Find("#editCheckListForm #name").Change(""));
        page.Find("#editCheckListForm").Submit();

        // Either a per-field message or a summary inside the modal counts as the refusal.
        Assert.NotEmpty(page.FindAll(".modal .validation-message, .modal .validation-errors"));
        // The stored name is still Hiking, so the invalid form never reached the service.
        Assert.Equal("Hiking", (await ctx.StoredAsync(list.Id)).Name);
    }

    [Fact]
    public async Task Delete_removes_the_template_and_returns_to_the_templates()
    {
        using var ctx = await LoggedInAsync();
        var list = await ctx.NewCheckListAsync("Hiking");
        var page = ctx.RenderCheckList(list.Id);

        page.Click("Delete list");
        // The confirming button is looked up only inside .modal-footer, and Click matches its
        // trimmed text exactly.
        page.Click("Delete", ".modal-footer");

        page.Until(() => Assert.Equal("http://localhost/checklists/templates", ctx.Navigation.Uri));
        // With an empty filter the answer has no lists, so the only template is gone.
        Assert.Empty((await ctx.Service().GetCheckLists(new() { Filter = new() })).Data);
    }

    [Fact]
    public async Task Copy_puts_a_deep_copy_into_a_trip_and_among_the_templates()
    {
        using var ctx = await LoggedInAsync();
        var trip = await ctx.NewTripAsync("Alps");
        var list = await ctx.NewCheckListAsync("Hiking");
        await ctx.AddItemAsync(list.Id, "Boots");
        var page = ctx.RenderCheckList(list.Id);

        page.Click("Copy list");
        // The first copy targets the trip Alps; the second copy below picks nothing and so lands
        // among the templates.
        page.Pick("Alps");
        page.Click("Kopíruj checklist", ".modal-footer");
        // Success notifications add up across the test: one after the first copy and two after the
        // second, so each wait proves one more copy.
        page.Until(() => Assert.Single(ctx.Notifications(enmNotificationType.Success)));

        page.Click("Copy list");
        page.Click("Kopíruj checklist", ".modal-footer");
        page.Until(() => Assert.Equal(2, ctx.Notifications(enmNotificationType.Success).Count()));

        var copies = (await ctx.Service().GetCheckLists(new() { Filter = new() })).Data.Where(r => r.Id != list.Id).ToList();
        // Copies come back in creation order: the trip copy's NameWithTrip is "Hiking (Alps)" and
        // the template copy's is plain "Hiking".
        Assert.Equal(new[] { "Hiking (Alps)", "Hiking" }, copies.Select(r => r.NameWithTrip));
        // Each copy holds its own Boots item, which shows that the items were copied along with
        // the list.
        foreach (var copy in copies)
            Assert.Equal("Boots", (await ctx.StoredAsync(copy.Id)).CheckListItems.Single().Name);
    }

    [Fact]
    public async Task Import_takes_the_items_of_a_template_into_the_list_or_into_one_group()
    {
        using var ctx = await LoggedInAsync();
        var source = await ctx.NewCheckListAsync("Base");
        var clothes = await ctx.AddGroupAsync(source.Id, "Clothes");
        await ctx.AddItemAsync(source.Id, "Boots", clothes);
        await ctx.AddItemAsync(source.Id, "Map");
        var list = await ctx.NewCheckListAsync("Hiking");
        var food = await ctx.AddGroupAsync(list.Id, "Food");
        var page = ctx.RenderCheckList(list.Id);

        // The button is scoped to the first child of .col-md-8, so the list-wide import is clicked
        // and not a group's.
        page.Click("Import items", ".col-md-8 > div:first-child");
        page.Pick("Base");
        page.Click("Vyber šablonu", ".modal-footer");
        page.Until(() => Assert.Contains("Clothes", page.Markup));

        // The first .checklistgroup is Food, the group that existed before the import; this import
        // targets that group alone.
        page.Click("Import items", ".checklistgroup:first-child");
        page.Pick("Base");
        page.Click("Vyber šablonu", ".modal-footer");

        // Both source items, Boots from Clothes and the ungrouped Map, end up as two rows in Food.
        page.Until(() => Assert.Equal(2, page.FindAll(".checklistgroup:first-child .poi-item").Count));
        var stored = await ctx.StoredAsync(list.Id);
        // The list-wide import kept the source's layout: the Clothes group came along with Boots
        // inside it.
        Assert.Equal("Boots", stored.CheckListGroups.Single(g => g.Name == "Clothes").CheckListItems.Single().Name);
        Assert.Equal("Map", stored.CheckListItems.Single().Name);
        // The group import flattened the source: Boots and Map both sit directly in Food, in that
        // order.
        Assert.Equal(new[] { "Boots", "Map" }, stored.CheckListGroups.Single(g => g.Id == food).CheckListItems.Select(i => i.Name));
    }
}
