/*
 * Tests the places of a trip through the rendered trip page: adding, editing and moving them,
 * copying them to another trip, deleting them, and their routes and web links. Each test seeds the
 * trip and its places through the API, acts on the page, then waits for the stored trip to show
 * the change; some also check the rendered markup. Map clicks and list drags are not browser
 * events here. The tests call, through InvokeAsync on the renderer's dispatcher, the component
 * handlers that the scripts would call.
 */
using AngleSharp.Dom;
using BlazorBootstrap;
using Bunit;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Trips.Components;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.Trips;

/// <summary>
/// The places of a day or without a day: their dialogs, menus and the dragging of the list.
/// </summary>
public class PoiTests
{
    /// <summary>The card of a place, whose menu and links the tests click.</summary>
    private static string Card(Poi poi) => "#poi-" + poi.Id;

    /// <summary>Clicks a spot on the map of the open dialog, as the map's script reports it.</summary>
    private static Task ClickMapAsync(Bunit.IRenderedComponent<Microsoft.AspNetCore.Components.Authorization.CascadingAuthenticationState> page, double lat, double lon) =>
        page.InvokeAsync(() => page.FindComponents<MapComponent>().Last().Instance.OnMapClick(lon, lat));

    [Fact]
    public async Task Add_place_saves_it_to_the_day_but_not_without_a_position_or_a_name()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 2);
        // page=1 opens the second of the two days, where the place must end up.
        var page = ctx.OpenTrip(trip, "?tab=1&page=1");

        page.Click("Add place", within: ".tab-pane.active");
        // Saving with neither a position nor a name gives the first message, asking for a search
        // or a map click.
        page.Click("Save", within: ".modal");
        page.WaitForAssertion(() => Assert.Contains(ctx.Messages(), m => m.Contains("Search for the place or click the map")));
        // With a position but still no name, the next save adds a second message, so the count
        // becomes 2.
        await ClickMapAsync(page, 45.33, 14.45);
        page.Click("Save", within: ".modal");
        page.WaitForAssertion(() => Assert.Equal(2, ctx.Messages().Count));
        page.Fill("#title", "Rijeka");
        page.Click("Save", within: ".modal");

        var saved = await ctx.WaitForTripAsync(trip, t => t.Days[1].Pois.Count == 1);
        // The stored coordinates equal the map click exactly: latitude 45.33, longitude 14.45.
        // ClickMapAsync passes them to OnMapClick longitude first.
        Assert.Equal(("Rijeka", 45.33, 14.45), (saved.Days[1].Pois[0].Title, saved.Days[1].Pois[0].Latitude, saved.Days[1].Pois[0].Longitude));
        page.WaitForAssertion(() => Assert.Contains("Rijeka", page.Find(".tab-pane.active").TextContent));
    }

    [Fact]
    public async Task Edit_place_saves_title_and_description()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        var poi = await ctx.AddPoiAsync(trip, 0, "Pula");
        var page = ctx.OpenTrip(trip, "?tab=1");

        page.Click("Edit", within: Card(poi));
        page.Fill("#title", "Pula arena");
        page.Fill("#description", "Roman amphitheatre");
        // Submitting the form saves both fields in one update.
        page.Find("#editPoiForm").Submit();

        var saved = await ctx.WaitForTripAsync(trip, t => t.Pois[0].Title == "Pula arena");
        Assert.Equal("Roman amphitheatre", saved.Pois[0].Description);
    }

    [Fact]
    public async Task Edit_position_moves_the_place_to_the_spot_picked_on_the_map()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        var poi = await ctx.AddPoiAsync(trip, 0, "Pula");
        var page = ctx.OpenTrip(trip, "?tab=1");

        page.Click("Edit position", within: Card(poi));
        // A click at 44.87, 13.85 becomes the new position once the dialog is saved.
        await ClickMapAsync(page, 44.87, 13.85);
        page.Click("Save", within: ".modal");

        await ctx.WaitForTripAsync(trip, t => t.Pois[0].Latitude == 44.87 && t.Pois[0].Longitude == 13.85);
    }

    [Fact]
    public async Task Move_down_and_up_change_the_order_of_the_day()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        var pula = await ctx.AddPoiAsync(trip, 0, "Pula");
        await ctx.AddPoiAsync(trip, 0, "Rovinj");
        var page = ctx.OpenTrip(trip, "?tab=1");

        // Pula is first and Rovinj second; moving Pula down swaps them, so Pula is at index 1 and
        // the first card heading reads Rovinj.
        page.Click("Move down", within: Card(pula));
        await ctx.WaitForTripAsync(trip, t => t.Days[0].Pois[1].Title == "Pula");
        page.WaitForAssertion(() => Assert.Equal("Rovinj", page.Find(".tab-pane.active .poi-item h5").TextContent.Trim()));
        // Moving Pula up restores the order the places were added in.
        page.Click("Move up", within: Card(pula));

        await ctx.WaitForTripAsync(trip, t => t.Days[0].Pois[0].Title == "Pula");
    }

    [Fact]
    public async Task Dragging_a_place_of_the_list_moves_it_there()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        // A null day makes these places without a day, shown on the tab that "?tab=2" opens.
        await ctx.AddPoiAsync(trip, null, "Pula");
        await ctx.AddPoiAsync(trip, null, "Rovinj");
        await ctx.AddPoiAsync(trip, null, "Porec");
        var page = ctx.OpenTrip(trip, "?tab=2");

        // The list is picked by holding three items, the number of places added.
        var list = page.FindComponents<SortableList<Poi>>().Single(l => l.Instance.Data!.Count == 3);
        // OnUpdateJS(0, 2) moves the first item to index 2: Pula, Rovinj, Porec becomes Rovinj,
        // Porec, Pula, which the check reads by Order.
        await page.InvokeAsync(() => list.Instance.OnUpdateJS(0, 2));

        await ctx.WaitForTripAsync(trip, t => string.Join(",", t.PoisWithoutDay.OrderBy(p => p.Order).Select(p => p.Title)) == "Rovinj,Porec,Pula");
    }

    [Fact]
    public async Task Move_to_another_day_puts_the_place_there()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 3);
        var poi = await ctx.AddPoiAsync(trip, null, "Pula");
        var page = ctx.OpenTrip(trip, "?tab=2");

        page.Click("Move to another day", within: Card(poi));
        // Here the select's value is the day's index, so "2" means the third day, Days[2].
        page.Fill("#selDay", "2");
        page.Click("Move", within: ".modal");

        await ctx.WaitForTripAsync(trip, t => t.Days[2].Pois.Count == 1);
    }

    [Fact]
    public async Task Copy_to_another_trip_puts_a_copy_into_the_chosen_day()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        // A second trip, "Porec", with two days and the same owner, so it can be chosen as the
        // copy's target.
        var other = (await ctx.ApiService().TripInsertAsync(new TripInsert { Name = "Porec", NumberOfDays = 2, ApplicationUserId = trip.ApplicationUserId })).Object!;
        var poi = await ctx.AddPoiAsync(trip, 0, "Pula");
        var page = ctx.OpenTrip(trip, "?tab=1");

        // Once the day knows of the user's trips, the menu offers the copy when the card renders
        // again, as it does when the pointer comes to it.
        page.WaitForAssertion(() => Assert.True(page.FindComponent<Poi_Item>().Instance.CanCopyPoi));
        // MouseEnter makes the card render again, now with the copy item.
        page.Find(Card(poi) + " .poi-item").MouseEnter();
        page.Click("Copy to another trip", within: Card(poi));
        // The place's own trip is not listed, and its own day is not offered.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".modal select#selDay option").Count));
        page.WaitForElement(".modal button.form-select").Click();
        Assert.DoesNotContain(page.FindAll(".modal .dropdown-menu a"), a => a.TextContent == "Istria");
        // Choosing Porec lists its days, which gives three options instead of two.
        page.Click("Porec", within: ".modal .dropdown-menu");
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll(".modal select#selDay option").Count));
        // Value "1" is Porec's second day, which the check below reads as Days[1].
        page.Fill("select#selDay", "1");
        page.Click("Copy place", within: ".modal");

        await ctx.WaitForTripAsync(other, t => t.Days[1].Pois.SingleOrDefault()?.Title == "Pula");
        // The first trip keeps its single place, so the place was copied, not moved.
        Assert.Single((await ctx.ReloadedAsync(trip)).Pois);

        // Opened again, the dialog lists the days of the preselected trip; a day chosen in one
        // trip is not carried over to the next trip chosen.
        var rovinj = (await ctx.ApiService().TripInsertAsync(new TripInsert { Name = "Rovinj", NumberOfDays = 1, ApplicationUserId = trip.ApplicationUserId })).Object!;
        page.Find(Card(poi) + " .poi-item").MouseEnter();
        page.Click("Copy to another trip", within: Card(poi));
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".modal select#selDay option").Count));
        page.WaitForElement(".modal button.form-select").Click();
        page.Click("Porec", within: ".modal .dropdown-menu");
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll(".modal select#selDay option").Count));
        // A day of Porec is chosen before switching to Rovinj, whose single day brings the count
        // back to two options.
        page.Fill("select#selDay", "1");
        page.WaitForElement(".modal button.form-select").Click();
        page.Click("Rovinj", within: ".modal .dropdown-menu");
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".modal select#selDay option").Count));
        page.Click("Copy place", within: ".modal");

        var copied = await ctx.WaitForTripAsync(rovinj, t => t.Pois.Count == 1);
        // Copied without choosing a day again, the place lands in Rovinj with a null DayId.
        Assert.Null(copied.Pois[0].DayId);
    }

    [Fact]
    public async Task Delete_place_removes_it_after_confirmation()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        var poi = await ctx.AddPoiAsync(trip, 0, "Pula");
        var page = ctx.OpenTrip(trip, "?tab=1");

        page.Click("Delete", within: Card(poi));
        // Confirm answers the confirmation dialog that the delete opens.
        page.Confirm();

        await ctx.WaitForTripAsync(trip, t => t.Pois.Count == 0);
        // With no places left, the day shows its empty-day text.
        page.WaitForAssertion(() => Assert.Contains("No places are planned for this day yet.", page.Find(".tab-pane.active").TextContent));
    }

    [Fact]
    public async Task Routing_is_turned_off_and_on_again_with_a_transport_type()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        await ctx.AddPoiAsync(trip, 0, "Pula");
        var rovinj = await ctx.AddPoiAsync(trip, 0, "Rovinj");
        var page = ctx.OpenTrip(trip, "?tab=1");

        // Rovinj is the second place, whose route leads from Pula; turning it off stores
        // not_route, which the check right after reads from the reloaded trip.
        await ctx.AfterReloadAsync(() => page.Click("Without a route", within: Card(rovinj)));
        Assert.Equal(enmPoiRouteType.not_route, (await ctx.ReloadedAsync(trip)).Days[0].Pois[1].RouteType);
        // Setting the route again gives any route type other than not_route.
        await ctx.AfterReloadAsync(() => page.Click("Set route", within: Card(rovinj)));
        Assert.NotEqual(enmPoiRouteType.not_route, (await ctx.ReloadedAsync(trip)).Days[0].Pois[1].RouteType);
        // The transport button is found by the display text TransportHelper gives its type, inside
        // the route element "#poiroute-" plus the place's Id.
        page.Click(TalriNo.SharedUI.Pages.Base.TransportHelper.GetDisplayName(enmPoiRouteTransportType.foot), within: "#poiroute-" + rovinj.Id);

        await ctx.WaitForTripAsync(trip, t => t.Days[0].Pois[1].RouteTransportType == enmPoiRouteTransportType.foot);

        // A place without a day is set the same way, as the menu of its card sets it.
        var porec = await ctx.AddPoiAsync(trip, null, "Porec");
        // For a place without a day, the test calls the trip service itself on the renderer's
        // dispatcher, with null as the second argument.
        await page.InvokeAsync(() => ctx.TripService().SetPoiRouting(new PoiRouting { Id = porec.Id, ConcurrencyCheck = porec.ConcurrencyCheck, Routable = false }, null));
        Assert.Equal(enmPoiRouteType.not_route, (await ctx.ReloadedAsync(trip)).PoisWithoutDay.Single().RouteType);
    }

    [Fact]
    public async Task Own_route_values_are_saved_with_the_route_note()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        await ctx.AddPoiAsync(trip, 0, "Pula");
        var rovinj = await ctx.AddPoiAsync(trip, 0, "Rovinj");
        var page = ctx.OpenTrip(trip, "?tab=1");

        // The route note link sits in Rovinj's route element, the route from Pula to Rovinj.
        page.Find($"#poiroute-{rovinj.Id} a[title='Route note']").Click();
        // Checking this box brings up the length and note inputs filled below.
        page.WaitForElement(".modal #_routeOwnLengthDuration").Change(true);
        // The 42.5 km typed here is stored as 42500, the length in metres.
        page.Fill("input[placeholder='Length (km)']", "42.5");
        page.Fill("input[placeholder='Note']", "coast road");
        page.Click("Save", within: ".modal");

        var saved = await ctx.WaitForTripAsync(trip, t => t.Days[0].Pois[1].RouteToPrevPoi_Comment == "coast road");
        Assert.Equal(42500, saved.Days[0].Pois[1].RouteToPrevPoi_Length);
    }

    [Fact]
    public async Task Open_on_the_web_lists_links_to_the_place_and_to_the_route_of_the_day()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        var poi = await ctx.AddPoiAsync(trip, 0, "Pula", 44.87, 13.85);
        await ctx.AddPoiAsync(trip, 0, "Rovinj", 45.08, 13.64);
        var page = ctx.OpenTrip(trip, "?tab=1");

        page.Click("Share on web", within: Card(poi));
        // Pula's latitude, 44.87, appears in the place's dialog.
        page.WaitForAssertion(() => Assert.Contains("44.87", page.Find(".modal").InnerHtml));
        // The dialog is closed before the day's route is opened, so the next lookup finds only the
        // new dialog.
        page.Find(".modal .btn-close").Click();
        page.Click("Open route on the web", within: ".tab-pane.active");

        // Rovinj's latitude, 45.08, in the route dialog shows that the day's route takes in its
        // second place too.
        page.WaitForAssertion(() => Assert.Contains("45.08", page.Find(".modal").InnerHtml));
    }
}
