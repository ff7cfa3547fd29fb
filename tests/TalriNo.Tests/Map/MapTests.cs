/*
 * Tests the map and upload components by letting them call their script functions through bUnit's
 * JS interop. The tests either drive the C# callbacks those scripts would call or read the
 * arguments the calls carried. CallAsync polls the recorded invocations of one identifier until
 * the count-th one exists, and it fails after 100 tries 100 ms apart. Invocations are counted per
 * identifier over the whole context, so later steps ask for count 2 or updates + 1 to get a fresh
 * call. UploadAsync posts a photo straight to the API with the arguments the upload zone's
 * initialize call received.
 */
using System.Net.Http.Headers;
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Offline;
using TalriNo.SharedUI.Pages.Trips.Components;
using TalriNo.Tests.Support;
using TalriNo.Tests.Trips;

namespace TalriNo.Tests.Map;

/// <summary>
/// What sharedui.js reports back to the components: the map's menu, its layer switch, a picked
/// address, a swipe across the itinerary and the photos the upload zone posts.
/// </summary>
public class MapTests
{
    /// <summary>The count-th call of the script function, once the components have made it.</summary>
    private static async Task<JSRuntimeInvocation> CallAsync(ClientContext ctx, string identifier, int count = 1)
    {
        // Waits about ten seconds at most: 100 checks with 100 ms between them before Assert.Fail.
        for (var i = 0; ctx.JSInterop.Invocations[identifier].Count < count; i++)
        {
            if (i == 100) Assert.Fail(identifier + " was not called.");
            await Task.Delay(100);
        }
        // count is 1-based, so count 1 returns index 0 of the recorded calls.
        return ctx.JSInterop.Invocations[identifier][count - 1];
    }

    [Fact]
    public async Task Add_place_here_in_the_maps_menu_opens_the_new_place_there_but_not_from_the_dialogs_map()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        var page = ctx.OpenTrip(trip);
        // The page's map, as the layout's map section holds it.
        var pageMap = ctx.RenderPage<MapComponent>().FindComponent<MapComponent>().Instance;

        // The page's map offers adding a place from the map; the dialog's map below does not.
        Assert.True(pageMap.IsAddPOIFromMapAvailable());
        await page.InvokeAsync(() => pageMap.OnAddPOI(13.64, 45.08));

        var marker = await CallAsync(ctx, "window.sharedui.mapcomponent.addOrUpdateMarker");
        // The coordinates reach addOrUpdateMarker as arguments 1 and 2, in the order OnAddPOI was
        // given them.
        Assert.Equal((13.64, 45.08), ((double)marker.Arguments[1]!, (double)marker.Arguments[2]!));
        // This map is found inside the trip page's render, not the layout's map section.
        var dialogMap = page.FindComponent<MapComponent>().Instance;
        Assert.False(dialogMap.IsAddPOIFromMapAvailable());
        await page.InvokeAsync(() => dialogMap.OnAddPOI(14.0, 45.0));
        // There is still only one marker call, so OnAddPOI on the dialog's map added nothing.
        Assert.Single(ctx.JSInterop.Invocations["window.sharedui.mapcomponent.addOrUpdateMarker"]);
    }

    [Fact]
    public async Task A_picked_address_names_and_places_the_new_place()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 1);
        var page = ctx.OpenTrip(trip, "?tab=1&page=0");
        page.Click("Add place", within: ".tab-pane.active");

        var search = page.WaitForComponent<AutoCompletePoi>();
        // HandleOnSelection is called directly with the address the search would report, so no
        // script is involved.
        await search.InvokeAsync(() => search.Instance.HandleOnSelection(new AutoCompletePoi.AddressData
        {
            Name = "Pula",
            Label = "City",
            Position = new AutoCompletePoi.Position { Lon = 13.85, Lat = 44.87 },
        }));
        page.Click("Save", within: ".modal");

        // WaitForTripAsync waits until the first day holds exactly one place.
        var saved = await ctx.WaitForTripAsync(trip, t => t.Days[0].Pois.Count == 1);
        // Lat 44.87 becomes Latitude and Lon 13.85 becomes Longitude, and the picked name becomes
        // the title.
        Assert.Equal(("Pula", 44.87, 13.85), (saved.Days[0].Pois[0].Title, saved.Days[0].Pois[0].Latitude, saved.Days[0].Pois[0].Longitude));
    }

    [Fact]
    public async Task The_chosen_map_layer_is_saved_and_the_next_map_starts_on_it()
    {
        using var ctx = new ClientContext();
        await ctx.NewTripAsync();
        var map = ctx.RenderPage<MapComponent>();
        // initialize's argument at index 7 carries the starting layer; a new user starts on 0.
        Assert.Equal(0, (await CallAsync(ctx, "window.sharedui.mapcomponent.initialize")).Arguments[7]);

        await map.InvokeAsync(() => map.FindComponent<MapComponent>().Instance.SetLastMapLayer(2));

        // The chosen layer is stored in the user's setting as LastMap.
        Assert.Equal(2, (await ctx.ApiService().UserSettingGetAsync()).LastMap);
        ctx.RenderPage<MapComponent>();
        // The second initialize call, from the newly rendered map, starts on layer 2.
        Assert.Equal(2, (await CallAsync(ctx, "window.sharedui.mapcomponent.initialize", 2)).Arguments[7]);
    }

    [Fact]
    public async Task A_swipe_across_the_itinerary_shows_the_next_day()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 2);
        await ctx.AddPoiAsync(trip, 1, "Motovun");
        var page = ctx.OpenTrip(trip, "?tab=1&page=0");

        var itinerary = page.FindComponent<Trip_Itinerary>().Instance;
        // SetTabToActiveDay(1) is what a swipe reports, which moves to the second day.
        await page.InvokeAsync(() => itinerary.SetTabToActiveDay(1));

        page.WaitForAssertion(() => Assert.Contains("Motovun", page.Find(".daytabs + .tab-content .tab-pane.active").TextContent));
        // The script is told to select index 1, the same day the tab now shows.
        Assert.Equal(1, (await CallAsync(ctx, "window.sharedui.trip_itinerary.selectIndex")).Arguments[0]);
    }

    [Fact]
    public async Task Maps_turned_off_in_the_offline_control_show_no_map_until_turned_on_again()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 1);
        var poi = await ctx.AddPoiAsync(trip, 0, "Pula");
        var control = ctx.RenderPage<OfflineControl>();
        // Choosing notuse on the offline control turns maps off before any map renders.
        control.Find("#notuse").Change("notuse");

        var map = ctx.RenderPage<MapComponent>();
        ctx.OpenTrip(trip);
        // Id names the map's container element, which is looked for below.
        var id = map.FindComponent<MapComponent>().Instance.Id;
        // The trip is handed on to the script, which keeps it for a map that isn't made.
        await CallAsync(ctx, "window.sharedui.mapcomponent.UpdateTrip");
        // Neither the container nor an initialize call exists while maps are off.
        Assert.Empty(map.FindAll("#" + id));
        Assert.Empty(ctx.JSInterop.Invocations["window.sharedui.mapcomponent.initialize"]);
        // The count so far is kept so the wait below asks for an UpdateTrip made after maps are
        // turned back on.
        var updates = ctx.JSInterop.Invocations["window.sharedui.mapcomponent.UpdateTrip"].Count;

        control.Find("#use").Change("use");
        map.WaitForElement("#" + id);
        await CallAsync(ctx, "window.sharedui.mapcomponent.initialize");
        var update = await CallAsync(ctx, "window.sharedui.mapcomponent.UpdateTrip", updates + 1);
        // That newer update carries the trip's single place, Pula.
        Assert.Equal(poi.Id, Assert.Single((IEnumerable<MapComponent.POI>)update.Arguments[0]!).Id);
    }

    /// <summary>A 1×1 PNG.</summary>
    private static readonly byte[] Photo = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC");

    /// <summary>
    /// Posts a photo as the upload zone does with the values it was started with: the trip's guid,
    /// the place (0 = the trip), the API's address and the bearer token.
    /// </summary>
    private static async Task UploadAsync(ClientContext ctx, JSRuntimeInvocation zone)
    {
        // The form mirrors the upload zone's post: the file part plus the trip guid and place id
        // from the zone's arguments.
        var file = new ByteArrayContent(Photo);
        file.Headers.ContentType = new MediaTypeHeaderValue("image/png");
        var form = new MultipartFormDataContent
        {
            { file, "file", "photo.png" },
            { new StringContent((string)zone.Arguments[1]!), "tripGuid" },
            { new StringContent(zone.Arguments[2]!.ToString()!), "poiId" },
        };
        // The zone's third argument is the API's base address, to which the upload path is
        // appended.
        var request = new HttpRequestMessage(HttpMethod.Post, zone.Arguments[3] + "/api/Photo/Upload") { Content = form };
        // The bearer token comes from the zone's arguments, so the upload runs as the user the
        // page was started for.
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", (string)zone.Arguments[4]!);
        (await ctx.Api.CreateClient().SendAsync(request)).EnsureSuccessStatusCode();
    }

    [Fact]
    public async Task Photos_uploaded_to_the_trip_and_to_a_place_show_in_their_galleries_when_the_zone_closes()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 1);
        var poi = await ctx.AddPoiAsync(trip, 0, "Rovinj");
        var page = ctx.OpenTrip(trip);

        // The trip-level button starts a zone whose place id is 0, so both uploads go to the trip.
        page.Click("Add photo");
        var zone = await CallAsync(ctx, "window.sharedui.uploadzone.initialize");
        await UploadAsync(ctx, zone);
        await UploadAsync(ctx, zone);
        page.Click("Close", within: ".modal");
        // The gallery is refreshed when the dialog closes and then shows both photos.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".gallery a").Count));

        page.Click("Itinerary");
        page.Click("Add photo", within: "#poi-" + poi.Id);
        // The second initialize call comes from the place's button.
        zone = await CallAsync(ctx, "window.sharedui.uploadzone.initialize", 2);
        // That zone carries the place's id, so the next upload goes to the place.
        Assert.Equal(poi.Id, zone.Arguments[2]);
        await UploadAsync(ctx, zone);
        page.Click("Close", within: ".modal");
        // Only the place's gallery is checked, and it holds the one photo sent to it.
        page.WaitForAssertion(() => Assert.Single(page.FindAll($"#poi-{poi.Id} .gallery a")));
    }
}
