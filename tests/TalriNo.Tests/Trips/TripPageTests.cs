using Bunit;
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

        var page = ctx.OpenTrip(trip, "?tab=1&page=1");

        page.WaitForAssertion(() => Assert.Contains("Rovinj", page.Find(".tab-pane.active").TextContent));
        Assert.Equal("Itinerary", page.Find(".nav-link.active").TextContent.Trim());
        Assert.Equal(trip.Guid, (await ctx.ApiService().UserSettingGetAsync()).LastTrip);
        await ctx.DisposeComponentsAsync();
        Assert.Null(ctx.TripService().Trip);
    }
}
