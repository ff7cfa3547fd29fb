/*
 * Tests the trip detail page as a whole. The address query chooses the tab and day, the page
 * stores the trip as the user's last one and unloads it when its components are disposed, and the
 * menu entries depend on the user's role. Map events are imitated by calling ICurrentTripService
 * inside page.InvokeAsync, so they run on the renderer's dispatcher just as events from the page
 * would. One test renders ResponsiveMenu in a small host component to check that an item which
 * leaves and comes back is listed only once.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components.ResponsiveMenu;
using TalriNo.SharedUI.Pages.Trips.Components;
using TalriNo.SharedUI.Services;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.Trips;

/// <summary>
/// The trip page itself: loading by the address, tabs, the trip menu and the map's events.
/// </summary>
public class TripPageTests
{
    [Fact]
    public async Task Opens_on_the_tab_and_day_of_the_address_remembers_the_trip_and_unloads_it_on_leave()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 3);
        await ctx.AddPoiAsync(trip, 1, "Rovinj");

        // The test expects tab=1 to open Itinerary and page=1 to show the day at index 1, where
        // Rovinj was added.
        var page = ctx.OpenTrip(trip, "?tab=1&page=1");

        page.WaitForAssertion(() => Assert.Contains("Rovinj", page.Find(".tab-pane.active").TextContent));
        Assert.Equal("Itinerary", page.Find(".nav-link.active").TextContent.Trim());
        // The last trip is saved asynchronously, so this polls up to 50 times at 100 ms, about 5
        // seconds, before the assert below reports the actual value.
        for (var i = 0; i < 50 && (await ctx.ApiService().UserSettingGetAsync()).LastTrip != trip.Guid; i++) await Task.Delay(100);
        Assert.Equal(trip.Guid, (await ctx.ApiService().UserSettingGetAsync()).LastTrip);
        // Disposing the components plays the part of leaving the page; the service must then hold
        // no trip.
        await ctx.DisposeComponentsAsync();
        Assert.Null(ctx.TripService().Trip);
        // The itinerary renders with no trip loaded, as its guards mean it to.
        ctx.Render<Trip_Itinerary>();
    }

    [Fact]
    public void A_menu_item_taken_off_and_shown_again_is_listed_once()
    {
        using var ctx = new ClientContext();
        // The first render shows both items.
        var menu = ctx.Render<MenuHost>(p => p.Add(h => h.ShowJoin, true));
        Assert.Single(menu.FindAll("a"), a => a.TextContent.Trim() == "Join the trip");

        // Taking the item off must remove its link.
        menu.Render(p => p.Add(h => h.ShowJoin, false));
        Assert.DoesNotContain(menu.FindAll("a"), a => a.TextContent.Trim() == "Join the trip");
        // Single would fail if the item returned was registered a second time.
        menu.Render(p => p.Add(h => h.ShowJoin, true));
        Assert.Single(menu.FindAll("a"), a => a.TextContent.Trim() == "Join the trip");
    }

    /// <summary>A menu whose second item is rendered only while ShowJoin is set.</summary>
    private sealed class MenuHost : ComponentBase
    {
        /// <summary>
        /// Changing it re-renders the host, which adds or drops the second menu item.
        /// </summary>
        [Parameter] public bool ShowJoin { get; set; }

        /// <summary>
        /// Sequence numbers stay fixed per call site, so the diff can follow the conditional item
        /// across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ResponsiveMenu>(0);
            builder.AddComponentParameter(1, "HasEditPermission", true);
            // The cast is needed because AddComponentParameter takes object, and the fragment puts
            // the items inside ResponsiveMenu.
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<ResponsiveMenuItem>(3);
                items.AddComponentParameter(4, "Text", "Share");
                items.CloseComponent();
                // Only this item depends on the parameter; Share stays for every render.
                if (ShowJoin)
                {
                    items.OpenComponent<ResponsiveMenuItem>(5);
                    items.AddComponentParameter(6, "Text", "Join the trip");
                    items.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Reads the link texts of the first dropdown menu in order, so list equality checks the order
    /// as well.
    /// </summary>
    private static List<string> Menu(Bunit.IRenderedComponent<Microsoft.AspNetCore.Components.Authorization.CascadingAuthenticationState> page) =>
        page.FindAll(".dropdown-menu")[0].QuerySelectorAll("a").Select(a => a.TextContent.Trim()).ToList();

    [Fact]
    public async Task The_owner_gets_the_editing_menu_and_another_user_joins_a_public_trip()
    {
        using var ctx = new ClientContext();
        await ctx.RegisterAsync("bert");
        var trip = await ctx.PublicTripAsync();
        var page = ctx.OpenTrip(trip);
        // The owner sees all five entries, editing ones included.
        Assert.Equal(["Edit trip", "Share", "Import places from GPX", "Save for offline use", "Delete trip"], Menu(page));
        // The owner's page is disposed before bert logs in and the page is rendered again.
        await ctx.DisposeComponentsAsync();

        await ctx.LogInAsync("bert");
        page = ctx.OpenTrip(trip);
        // Bert, who is not yet a member of the public trip, gets Join but no editing entries.
        page.WaitForAssertion(() => Assert.Equal(["Share", "Join the trip", "Save for offline use"], Menu(page)));
        page.Click("Join the trip");

        // After joining, Join disappears and the service holds bert as a visitor.
        page.WaitForAssertion(() => Assert.Equal(["Share", "Save for offline use"], Menu(page)));
        Assert.Equal(enmPermissionRole.prVisitor, ctx.TripService().Trip!.Role);
    }

    [Fact]
    public async Task Delete_trip_removes_it_after_confirmation_and_goes_to_the_trips()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        var page = ctx.OpenTrip(trip);

        page.Click("Delete trip");
        page.Confirm();

        // Confirming the delete navigates to the trips list.
        page.WaitForAssertion(() => Assert.Equal("http://localhost/trips", ctx.Navigation.Uri));
        // The list query is expected to return no trip once the only one is deleted.
        var trips = await ctx.ApiService().GetTrips(new() { Filter = new(), PageIndex = 1, PageSize = 10 });
        Assert.Empty(trips.Data);
    }

    [Fact]
    public async Task Add_place_here_on_the_map_opens_the_new_place_at_that_position()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        var page = ctx.OpenTrip(trip);

        // Stands in for the map's "add place here" event.
        await page.InvokeAsync(() => ctx.TripService().AddPoiFromMap(new GPS(45.08, 13.64)));
        page.Fill("#title", "Rovinj");
        page.Click("Save", within: ".modal");

        var saved = await ctx.WaitForTripAsync(trip, t => t.Pois.Count == 1);
        // A place added from the map carries the clicked position and no day.
        Assert.Equal((45.08, 13.64, (int?)null), (saved.Pois[0].Latitude, saved.Pois[0].Longitude, saved.Pois[0].DayId));
    }

    [Fact]
    public async Task A_new_place_for_a_day_opens_with_that_day_chosen()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 3);
        var page = ctx.OpenTrip(trip);

        // Days[2] is the third day; the dialog should preselect it.
        await page.InvokeAsync(() => ctx.TripService().AddNewPoiToDay(trip.Days[2].Id, new GPS(45.3, 13.9)));

        // The select's value is the day's Id as text.
        page.WaitForAssertion(() => Assert.Equal(trip.Days[2].Id.ToString(), page.Find(".modal select#selDay").GetAttribute("value")));
    }

    [Fact]
    public async Task A_marker_clicked_on_the_map_shows_its_day_and_scrolls_to_the_place()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 2);
        var poi = await ctx.AddPoiAsync(trip, 1, "Opatija");
        var page = ctx.OpenTrip(trip);

        // Imitates a marker click on the map for the place on day index 1.
        await page.InvokeAsync(() => ctx.TripService().HighlightPoi(poi.Id, HighlightType.Marker));

        page.WaitForAssertion(() => Assert.Contains("Opatija", page.Find(".tab-pane.active").TextContent));
        Assert.Equal("Itinerary", page.Find(".nav-link.active").TextContent.Trim());
        // JSInterop records every call, and the first argument names the element to scroll to,
        // "poi-" followed by the place's Id.
        page.WaitForAssertion(() => Assert.Contains(ctx.JSInterop.Invocations, i => i.Identifier == "window.sharedui.scrollToElement" && (string)i.Arguments[0]! == "poi-" + poi.Id));
    }

    [Fact]
    public async Task Leaving_the_trip_is_refused_while_a_dialog_is_open()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        var page = ctx.OpenTrip(trip);
        page.Click("Edit trip");
        // Navigation is tried only once a dialog actually reports itself visible.
        page.WaitForAssertion(() => Assert.Contains(page.FindComponents<TalriNo.SharedUI.Components.DefaultModal>(), m => m.Instance.IsModalVisible));

        // Expected to be refused while the dialog is open.
        ctx.Navigation.NavigateTo("trips");

        page.WaitForAssertion(() => Assert.Contains(ctx.Messages(), m => m.Contains("Save or close the open dialog first.")));
        // The address is still the trip's, so the navigation did not happen.
        Assert.Contains("/trips/" + trip.Guid, ctx.Navigation.Uri);
        // Once the dialog is closed, the same navigation goes through.
        page.Click("Cancel", within: ".modal");
        ctx.Navigation.NavigateTo("trips");
        page.WaitForAssertion(() => Assert.Equal("http://localhost/trips", ctx.Navigation.Uri));
    }
}
