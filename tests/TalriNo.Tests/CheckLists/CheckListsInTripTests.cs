/*
 * Exercises the checklist section of a trip: the order of its lists, moving them, adding a new
 * list and copying one from a template. TripAsync builds the shared setup: a logged-in user, the
 * trip Alps, one list per given name, the current trip set, and the section rendered. Names reads
 * the section's checklist links in document order as one comma-joined string, which the assertions
 * compare. The context comes back inside a tuple, so each test disposes it with its own using.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Pages.CheckLists;
using TalriNo.SharedUI.Services;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.CheckLists;

/// <summary>The checklists section of a trip (CheckListsInTrip), against the API replacement.</summary>
public class CheckListsInTripTests
{
    private static async Task<(ClientContext, Trip, IRenderedComponent<CascadingAuthenticationState>)> TripAsync(params string[] lists)
    {
        var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        var trip = await ctx.NewTripAsync("Alps");
        foreach (var name in lists)
            await ctx.NewCheckListAsync(name, trip.Id);
        // The current trip service is pointed at the trip's Guid before the section renders, so
        // the section finds it in place.
        await ctx.Services.GetRequiredService<ICurrentTripService>().SetTrip(trip.Guid);
        var section = ctx.RenderPage<CheckListsInTrip>(p => p.Add(c => c.TripId, trip.Id));
        return (ctx, trip, section);
    }

    /// <summary>
    /// Only links starting with checklists/ count, so other links in the section stay out of the
    /// string.
    /// </summary>
    private static string Names(IRenderedComponent<CascadingAuthenticationState> section) =>
        string.Join(",", section.FindAll("a[href^='checklists/']").Select(a => a.TextContent.Trim()));

    [Fact]
    public async Task Lists_the_trips_checklists_in_order_and_moves_them()
    {
        var (ctx, _, section) = await TripAsync("Packing", "Food", "Car");
        using var _ctx = ctx;
        section.Until(() => Assert.Equal("Packing,Food,Car", Names(section)));

        // nth-child(1) limits Move down to the first row: Packing,Food,Car becomes
        // Food,Packing,Car.
        section.Click("Move down", "tr:nth-child(1)");
        section.Until(() => Assert.Equal("Food,Packing,Car", Names(section)));
        // Row 3 now holds Car; moving it up gives Food,Car,Packing.
        section.Click("Move up", "tr:nth-child(3)");
        section.Until(() => Assert.Equal("Food,Car,Packing", Names(section)));
    }

    [Fact]
    public async Task A_new_checklist_of_the_trip_opens_its_page()
    {
        var (ctx, trip, section) = await TripAsync();
        using var _ctx = ctx;
        section.Click("Add checklist");
        section.Until(() => section.Find("#addCheckListForm #name").Change("Packing"));
        section.Find("#addCheckListForm").Submit();

        // Saving navigates to the new list's page, whose URI ends in its numeric id.
        section.Until(() => Assert.Matches(@"/checklists/\d+$", ctx.Navigation.Uri));
        // The id is the last '/'-separated segment of that URI.
        var created = await ctx.StoredAsync(int.Parse(ctx.Navigation.Uri.Split('/').Last()));
        Assert.Equal(("Packing", trip.Id, enmCheckListType.cltList), (created.Name, created.TripId, created.CheckListType));
    }

    [Fact]
    public async Task A_checklist_from_a_template_is_a_copy_of_it()
    {
        var (ctx, _, section) = await TripAsync();
        using var _ctx = ctx;
        var template = await ctx.NewCheckListAsync("Hiking");
        await ctx.AddItemAsync(template.Id, "Boots");

        section.Click("Ze šablony");
        section.Pick("Hiking");
        section.Click("Vyber šablonu", ".modal-footer");

        section.Until(() => Assert.Equal("Hiking", Names(section)));
        // The href has the form checklists/{id}, so segment 1 after splitting on '/' is the id.
        var copy = await ctx.StoredAsync(int.Parse(section.Find("a[href^='checklists/']").GetAttribute("href")!.Split('/')[1]));
        // The copy has the template's item but is a cltList, although its source is a template.
        Assert.Equal(("Boots", enmCheckListType.cltList), (copy.CheckListItems.Single().Name, copy.CheckListType));
    }
}
