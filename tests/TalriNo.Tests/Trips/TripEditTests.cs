/*
 * Drives the trip page's overview tab and its Edit trip and Share dialogs through the rendered
 * markup. Each test sets up its user and trip through the API, acts in the page, and then checks
 * the markup or reads the trip or its permissions back from the server. Submits reach the server
 * asynchronously, so markup checks go through WaitForAssertion and server checks poll with
 * WaitForTripAsync. Tests about shared access register a second user, bert, before anna's public
 * trip is made, and some have bert join before the page opens.
 */
using Bunit;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.Trips;

/// <summary>
/// The overview tab, and the trip's edit and share dialogs from the trip menu.
/// </summary>
public class TripEditTests
{
    [Fact]
    public async Task Overview_shows_days_description_and_the_hint_for_a_trip_without_places()
    {
        // A fresh context per test; using disposes it when the test ends.
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 3, description: "Coast and hills");

        var page = ctx.OpenTrip(trip);

        var overview = page.Find(".tab-pane.active");
        // QuerySelector takes the first .statistic value, so with days: 3 that first statistic
        // must read "3".
        Assert.Equal("3", overview.QuerySelector(".statistic .value")!.TextContent);
        Assert.Contains("Coast and hills", overview.TextContent);
        // No place is added, so the empty-trip hint must show.
        Assert.Contains("The trip has no places yet.", overview.TextContent);
    }

    [Fact]
    public async Task A_day_of_the_day_list_opens_the_itinerary_at_that_day()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 3);
        // Day index 2 is the third day of the zero-based Days list.
        await ctx.AddPoiAsync(trip, 2, "Motovun");
        var page = ctx.OpenTrip(trip);

        // Single fails unless exactly one heading in the active tab reads "Days".
        page.FindAll(".tab-pane.active h5").Single(h => h.TextContent == "Days").Click();
        // nth-child is 1-based in CSS, so child 3 is the third day, the one holding Motovun.
        page.WaitForElement(".tab-pane.active .list-group button:nth-child(3)").Click();

        page.WaitForAssertion(() => Assert.Equal("Itinerary", page.Find(".nav-link.active").TextContent.Trim()));
        page.WaitForAssertion(() => Assert.Contains("Motovun", page.Find(".tab-pane.active").TextContent));
    }

    [Fact]
    public async Task Edit_trip_saves_the_name_and_a_stale_trip_is_answered_with_a_message()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        var page = ctx.OpenTrip(trip);

        page.Click("Edit trip");
        page.Fill("#name", "Istria and Kvarner");
        page.Find("#editTripForm").Submit();
        // Polls the server first, so the heading check below runs only after the name is stored.
        await ctx.WaitForTripAsync(trip, t => t.Name == "Istria and Kvarner");
        page.WaitForAssertion(() => Assert.Equal("Istria and Kvarner", page.Find("h3").TextContent));

        // The trip changes on the server after the dialog has taken its copy.
        page.Click("Edit trip");
        // The fresh ConcurrencyCheck lets the API update below pass, while the open dialog still
        // holds the value from before it.
        var now = await ctx.ReloadedAsync(trip);
        await ctx.ApiService().TripUpdateAsync(new TripUpdate { Id = now.Id, ConcurrencyCheck = now.ConcurrencyCheck, Name = "Kvarner", Description = "", DateOfStart = now.DateOfStart, Status = now.Status });
        page.Fill("#name", "Mine");
        page.Find("#editTripForm").Submit();
        // The refused submit shows up only as a notification.
        page.WaitForAssertion(() => Assert.NotEmpty(ctx.Messages()));
        // The server keeps the API's name, not "Mine".
        Assert.Equal("Kvarner", (await ctx.ReloadedAsync(trip)).Name);
    }

    [Fact]
    public async Task Share_changes_the_publication_and_then_the_right_of_new_users()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        var page = ctx.OpenTrip(trip);

        page.Click("Share");
        // The select's option values are the enum names, hence ToString.
        page.Fill("select#type", enmTripPublication.tpPublic.ToString());
        page.Find("#editTripForm").Submit();
        await ctx.WaitForTripAsync(trip, t => t.Publication == enmTripPublication.tpPublic);
        // Once the trip is public, a second select#type appears in the dialog.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".modal select#type").Count));
        // Fill would take the first select#type, so the second one is changed directly.
        page.FindAll(".modal select#type")[1].Change(Right.Edit.ToString());
        page.Find("#editTripForm").Submit();

        await ctx.WaitForTripAsync(trip, t => t.NewUserRight == Right.Edit);
    }

    [Fact]
    public async Task Invite_by_email_lists_the_user_with_a_future_role_an_unknown_address_is_refused()
    {
        using var ctx = new ClientContext();
        // Registering does not log bert in, so the trip made next is still anna's.
        await ctx.RegisterAsync("bert");
        var trip = await ctx.PublicTripAsync();
        var page = ctx.OpenTrip(trip);
        page.Click("Share");

        page.Click("Invite user");
        // An address with no registered user is refused with a notification.
        page.Fill("#name", "nobody@example.com");
        page.Find("#selectRoleForm").Submit();
        page.WaitForAssertion(() => Assert.Contains(ctx.Messages(), m => m.Contains("No user is registered")));
        page.Fill("#name", "bert@example.com");
        page.Find("#selectRoleForm").Submit();
        // A known address is listed as invited, with Editor as its future role.
        page.WaitForAssertion(() => Assert.Contains("Future role: Editor", page.Markup));

        page.Click("Change future role to Visitor");
        page.WaitForAssertion(() => Assert.Contains("Future role: Visitor", page.Markup));
    }

    [Fact]
    public async Task Change_role_of_a_user_who_joined_from_visitor_to_editor()
    {
        using var ctx = new ClientContext();
        await ctx.RegisterAsync("bert");
        var trip = await ctx.PublicTripAsync();
        // Bert joins in his own name, and anna is logged in again before the page opens.
        await ctx.JoinAsAsync("bert", trip);
        var page = ctx.OpenTrip(trip);
        page.Click("Share");

        page.Click("Change role to Editor");

        page.WaitForAssertion(() => Assert.Contains("Role: Editor", page.Markup));
        // Single requires exactly one permission row for this trip on the first page of ten.
        var rows = await ctx.ApiService().GetPermissionToObjects(new() { Filter = new() { ObjectType = enmObjectType.otTrip, Id = [trip.Id] }, PageIndex = 1, PageSize = 10 });
        Assert.Equal(enmPermissionRole.prEditor, rows.Data.Single().Role);
    }

    [Fact]
    public async Task Remove_user_takes_the_access_away_after_confirmation()
    {
        using var ctx = new ClientContext();
        await ctx.RegisterAsync("bert");
        var trip = await ctx.PublicTripAsync();
        await ctx.JoinAsAsync("bert", trip);
        var page = ctx.OpenTrip(trip);
        page.Click("Share");

        page.Click("Remove user");
        // Confirm clicks the primary button in the confirmation dialog's footer.
        page.Confirm();

        // With bert's access removed, the empty-list text takes his place.
        page.WaitForAssertion(() => Assert.Contains("No other users share this trip.", page.Markup));
    }
}
