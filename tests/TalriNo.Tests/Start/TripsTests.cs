/*
 * Tests the trip list and the new-trip form for a logged-in user against the API replacement.
 * Trips are inserted through the service, and the page's cards are compared by sorted title. A
 * changed status filter is checked both on the page and in the user setting, which the page writes
 * without waiting.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Filters;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Pages.Trips;
using TalriNo.SharedUI.Services;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.Start;

/// <summary>
/// The list of the user's trips and the new-trip form against the API replacement.
/// </summary>
public class TripsTests
{
    private static iTalriNoService Api(ClientContext ctx) => ctx.Services.GetRequiredService<iTalriNoService>();

    /// <summary>
    /// Titles are sorted so the comparison ignores the order in which the cards render.
    /// </summary>
    private static string[] Cards(IRenderedComponent<Microsoft.AspNetCore.Components.Authorization.CascadingAuthenticationState> page) =>
        page.FindAll(".card-title").Select(c => c.TextContent.Trim()).Order().ToArray();

    [Fact]
    public async Task The_status_filter_narrows_the_list_and_is_kept_in_the_user_setting()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        await Api(ctx).TripInsertAsync(new TripInsert { Name = "Alps", Status = enmTripStatus.tsTrip });
        await Api(ctx).TripInsertAsync(new TripInsert { Name = "Idea", Status = enmTripStatus.tsInspiration });
        await Api(ctx).TripInsertAsync(new TripInsert { Name = "Old", Status = enmTripStatus.tsArchive });

        var page = ctx.RenderPage<TalriNo.SharedUI.Pages.Trips.Trips>();
        // The default status filter shows trips and inspirations but not the archived trip.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Alps", "Idea" }, Cards(page)), ClientContext.Wait);

        // The radio is changed on the renderer's dispatcher, as the page renders again while it
        // loads.
        await page.InvokeAsync(() => page.Find($"input[value=\"{enmStatusFilter.sfArchive}\"]").Change(enmStatusFilter.sfArchive.ToString()));
        page.WaitForAssertion(() => Assert.Equal(new[] { "Old" }, Cards(page)), ClientContext.Wait);
        // The page saves the filter without waiting, so the setting is read until it arrives.
        var filter = new OnlineTripListFilter();
        // Reads the user setting every 100 ms until it holds the archive filter or
        // ClientContext.Wait has passed.
        for (var started = DateTime.Now; filter.TripStatus != enmStatusFilter.sfArchive && DateTime.Now - started < ClientContext.Wait; await Task.Delay(100))
        {
            var saved = (await Api(ctx).UserSettingGetAsync()).LastOnlineTripListFilter;
            if (saved != null)
                filter.FromJson(saved);
        }
        Assert.Equal(enmStatusFilter.sfArchive, filter.TripStatus);
    }

    [Fact]
    public async Task Create_trip_saves_it_and_opens_it_and_refuses_a_missing_name()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        var page = ctx.RenderPage<Trip_Create>();
        // An empty name is refused in the client: the field is marked invalid and no navigation
        // happens.
        page.Find("form").Submit();
        Assert.Contains("invalid", page.Find("#name").ClassName);
        Assert.Equal("http://localhost/", ctx.Navigation.Uri);

        await page.InvokeAsync(() => page.Find("#name").Change("Alps"));
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.StartsWith("http://localhost/trips/", ctx.Navigation.Uri), ClientContext.Wait);
        // The saved trip is read back to compare its Guid with the address the page opened.
        var trips = await Api(ctx).GetTrips(new DataViewRequestFilter<TripFilter> { Filter = new TripFilter(), PageIndex = 1, PageSize = 30 });
        var trip = Assert.Single(trips.Data);
        Assert.Equal("Alps", trip.Name);
        Assert.Equal("http://localhost/trips/" + trip.Guid, ctx.Navigation.Uri);
    }
}
