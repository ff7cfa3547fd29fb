/*
 * Drives the itinerary tab of a real trip page against an in-process API host, and checks each day
 * operation twice: in the trip the server keeps, through WaitForTripAsync, and in the rendered day
 * tabs. Each test builds its own ClientContext, so it gets a fresh host and offline file, which
 * the using declaration releases. The query "?tab=1" opens the itinerary, and "page=" picks the
 * day shown, counted from zero, so "page=1" is the second day.
 */
using Bunit;
using TalriNo.Shared.DTOs;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.Trips;

/// <summary>
/// The days of a trip on the itinerary tab: add, add before and after, edit, move, delete.
/// </summary>
public class DayTests
{
    /// <summary>
    /// Scopes clicks and lookups to the active tab pane, so a button is looked for only in the day
    /// shown.
    /// </summary>
    private const string Itinerary = ".tab-pane.active";

    [Fact]
    public async Task Add_day_appends_a_day_and_shows_it()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 2);
        var page = ctx.OpenTrip(trip, "?tab=1");

        page.Click("Add day");

        // The trip starts with two days, so a third must now exist, and its tab must be the
        // selected one: the new day is both saved and shown.
        await ctx.WaitForTripAsync(trip, t => t.Days.Count == 3);
        page.WaitForAssertion(() => Assert.Equal("Day 3", page.Find(".daytabs .nav-link.active .day-label").TextContent));
    }

    [Fact]
    public async Task Add_day_before_and_after_a_day_insert_it_on_that_side()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 1);
        await ctx.AddPoiAsync(trip, 0, "Pula");
        var page = ctx.OpenTrip(trip, "?tab=1");

        page.Click("Add day before", within: Itinerary);
        // The new empty day comes first, so Pula's day moves to index 1.
        await ctx.WaitForTripAsync(trip, t => t.Days.Count == 2 && t.Days[1].Pois.Count == 1);
        // Waiting for the second tab makes the next click land on the re-rendered pane.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".daytabs .nav-link").Count));
        // After the insert, the new empty day is the one shown; adding after it puts a day at
        // index 1 and pushes Pula's day to index 2, which the next check expects.
        page.Click("Add day after", within: Itinerary);

        await ctx.WaitForTripAsync(trip, t => t.Days.Count == 3 && t.Days[2].Pois.Count == 1);
    }

    [Fact]
    public async Task Edit_day_saves_its_title_and_a_stale_day_is_refused()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 1);
        var page = ctx.OpenTrip(trip, "?tab=1");

        page.Click("Edit day");
        page.Fill("#title", "Arrival");
        page.Find("#editDayForm").Submit();
        await ctx.WaitForTripAsync(trip, t => t.Days[0].Title == "Arrival");
        page.WaitForAssertion(() => Assert.Contains("Arrival", page.Find(Itinerary + " h5").TextContent));

        // Someone else changes the day while the dialog is open: the old copy is refused.
        page.Click("Edit day");
        // The reload gives the day's current ConcurrencyCheck, so the API update below succeeds
        // and changes the day under the open dialog.
        var day = (await ctx.ReloadedAsync(trip)).Days[0];
        await ctx.ApiService().DayUpdateAsync(new DayUpdate { Id = day.Id, ConcurrencyCheck = day.ConcurrencyCheck, Title = "Elsewhere" });
        page.Fill("#title", "Mine");
        page.Find("#editDayForm").Submit();
        // The dialog still holds the older check, so its save is refused with a message, and the
        // title set through the API stays.
        page.WaitForAssertion(() => Assert.NotEmpty(ctx.Messages()));
        Assert.Equal("Elsewhere", (await ctx.ReloadedAsync(trip)).Days[0].Title);
    }

    [Fact]
    public async Task Move_day_right_and_left_swaps_it_with_its_neighbour()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 2);
        await ctx.AddPoiAsync(trip, 0, "Pula");
        // page=0 shows the first day, which holds Pula; after "Move right", Pula sits in Days[1]
        // and the selection follows to "Day 2".
        var page = ctx.OpenTrip(trip, "?tab=1&page=0");

        page.Click("Move right", within: Itinerary);
        await ctx.WaitForTripAsync(trip, t => t.Days[1].Pois.Count == 1);
        page.WaitForAssertion(() => Assert.Equal("Day 2", page.Find(".daytabs .nav-link.active .day-label").TextContent));
        page.Click("Move left", within: Itinerary);

        await ctx.WaitForTripAsync(trip, t => t.Days[0].Pois.Count == 1);
    }

    [Fact]
    public async Task Move_day_right_on_the_last_day_keeps_it_shown_and_selected()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 2);
        await ctx.AddPoiAsync(trip, 1, "Pula");
        var page = ctx.OpenTrip(trip, "?tab=1&page=1");

        // Moving the last day right leaves the days as they were, so there is no trip condition to
        // wait on; AfterReloadAsync wraps the click instead.
        await ctx.AfterReloadAsync(() => page.Click("Move right", within: Itinerary));

        page.WaitForAssertion(() => Assert.Equal("Day 2", page.Find(".daytabs .nav-link.active .day-label").TextContent));
        Assert.Contains("Pula", page.Find(".daytabs + .tab-content " + Itinerary).TextContent);
    }

    [Fact]
    public async Task Delete_day_removes_it_after_confirmation()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 2);
        var page = ctx.OpenTrip(trip, "?tab=1&page=1");

        // page=1 shows the second day, which is deleted once Confirm answers the dialog; one tab
        // remains.
        page.Click("Delete day", within: Itinerary);
        page.Confirm();

        await ctx.WaitForTripAsync(trip, t => t.Days.Count == 1);
        page.WaitForAssertion(() => Assert.Single(page.FindAll(".daytabs .nav-link")));
    }
}
