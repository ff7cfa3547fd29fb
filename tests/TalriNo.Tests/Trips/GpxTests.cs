/*
 * Tests the GPX features of a trip page: uploading a track to a place, editing its length,
 * downloading and removing it, and importing waypoints as new places. Tests that need an existing
 * track build it through the API with TripWithTrackAsync, so only the step under test goes through
 * the page. Results are checked in the trip the server returns and, where the change shows, in the
 * markup or the recorded JS calls.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.Trips;

/// <summary>
/// GPX tracks of a place (upload, properties, download, removal) and the import of GPX waypoints.
/// </summary>
public class GpxTests
{
    /// <summary>
    /// Two waypoints, Rovinj with a description and Porec without one, plus a two-point track
    /// segment; the import test expects exactly the two waypoints, in file order.
    /// </summary>
    private const string Track = """
        <?xml version="1.0"?>
        <gpx version="1.1" creator="test" xmlns="http://www.topografix.com/GPX/1/1">
          <wpt lat="45.08" lon="13.64"><name>Rovinj</name><desc>Old town</desc></wpt>
          <wpt lat="45.23" lon="13.60"><name>Porec</name></wpt>
          <trk><trkseg><trkpt lat="44.87" lon="13.85"/><trkpt lat="45.08" lon="13.64"/></trkseg></trk>
        </gpx>
        """;

    /// <summary>
    /// Selects a place's card by the element id "poi-" plus the place's Id.
    /// </summary>
    private static string Card(Poi poi) => "#poi-" + poi.Id;

    /// <summary>
    /// A trip whose first day has Pula with the track above, uploaded through the API.
    /// </summary>
    private static async Task<(Trip Trip, Poi Poi)> TripWithTrackAsync(ClientContext ctx)
    {
        var trip = await ctx.NewTripAsync();
        var poi = await ctx.AddPoiAsync(trip, 0, "Pula");
        // Stores the track with the place's ConcurrencyCheck as AddPoiAsync returned it, and with
        // the file name that the download test looks for.
        var result = await ctx.ApiService().UpdateGeometryAsync(new PoiGeometryUpdateDto { PoiId = poi.Id, PoiConcurrencyCheck = poi.ConcurrencyCheck, Data = Track, FileName = "istria.gpx", MimeType = "application/gpx+xml", GeometryUsing = enmGeometryUsing.display });
        // A null list and an empty one both mean the track was accepted.
        Assert.True(result.validationResults == null || result.validationResults.Count == 0);
        return (trip, poi);
    }

    [Fact]
    public async Task Upload_track_makes_the_place_a_track_but_a_file_that_is_no_GPX_is_refused()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        var poi = await ctx.AddPoiAsync(trip, 0, "Pula");
        var page = ctx.OpenTrip(trip, "?tab=1");
        page.Click("Edit track (GPX)", within: Card(poi));

        // A file over the limit (10 MB) is reported, and the dialog takes another file.
        page.WaitForComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[10 * 1024 * 1024 + 1], "big.gpx"));
        page.WaitForAssertion(() => Assert.Contains(ctx.Messages(), m => m.Contains("exceeds")));
        // No spinner remains, so the refused file leaves the dialog idle.
        Assert.Empty(page.FindAll(".modal .spinner-border"));

        // Text that is not GPX passes the size check and is refused only when saved.
        page.WaitForComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("no track", "notes.txt"));
        page.Click("Save track", within: ".modal");
        page.WaitForAssertion(() => Assert.Contains(ctx.Messages(), m => m.Contains("not a valid GPX file")));
        page.WaitForComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText(Track, "istria.gpx"));
        page.Click("Save track", within: ".modal");

        // A place with a track is stored as ptRoute, and the upload keeps the file's name.
        var saved = await ctx.WaitForTripAsync(trip, t => t.Pois[0].PoiType == enmPoiType.ptRoute);
        Assert.Equal("istria.gpx", (await ctx.ApiService().GetGeometry_DocumentInfo(poi.Id)).FileName);
    }

    [Fact]
    public async Task Track_properties_save_the_length_of_the_track()
    {
        using var ctx = new ClientContext();
        var (trip, poi) = await TripWithTrackAsync(ctx);
        var page = ctx.OpenTrip(trip, "?tab=1");

        page.Click("Vlastnosti GPX", within: Card(poi));
        // The 31.5 km typed here is kept as 31500, the length in metres.
        page.Fill("input[placeholder='Length (km)']", "31.5");
        page.Click("Save", within: ".modal");

        await ctx.WaitForTripAsync(trip, t => t.Pois[0].GeometryRouteToPrevPoi_Length == 31500);
    }

    [Fact]
    public async Task Download_track_hands_the_file_to_the_browser()
    {
        using var ctx = new ClientContext();
        var (trip, poi) = await TripWithTrackAsync(ctx);
        var page = ctx.OpenTrip(trip, "?tab=1");

        page.Click("Download track", within: Card(poi));

        // ClientContext runs JSInterop in loose mode, so this call returns without a setup; the
        // test checks only that the call was made with the file name as its first argument.
        page.WaitForAssertion(() => Assert.Contains(ctx.JSInterop.Invocations, i => i.Identifier == "downloadFileFromStream" && (string)i.Arguments[0]! == "istria.gpx"));
    }

    [Fact]
    public async Task Remove_track_makes_it_a_plain_place_again_after_confirmation()
    {
        using var ctx = new ClientContext();
        var (trip, poi) = await TripWithTrackAsync(ctx);
        var page = ctx.OpenTrip(trip, "?tab=1");

        page.Click("Remove track", within: Card(poi));
        page.Confirm();

        await ctx.WaitForTripAsync(trip, t => t.Pois[0].PoiType != enmPoiType.ptRoute);
    }

    [Fact]
    public async Task Import_of_waypoints_adds_them_to_the_chosen_day_a_file_without_any_is_not_imported()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync(days: 2);
        var page = ctx.OpenTrip(trip);
        page.Click("Import places from GPX");

        // "<gpx/>" holds no waypoint, so the dialog shows its notice and stays open for another
        // file.
        page.WaitForComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("<gpx/>", "empty.gpx"));
        page.WaitForAssertion(() => Assert.Contains("Nepodařilo se načíst žádné místo", page.Find(".modal").TextContent));
        page.WaitForComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText(Track, "istria.gpx"));
        // In this dialog, the day select takes the day's Id as its value.
        page.Fill("#selDay", trip.Days[1].Id.ToString());
        page.Click("Importuj místa", within: ".modal");

        var saved = await ctx.WaitForTripAsync(trip, t => t.Days[1].Pois.Count == 2);
        // Both waypoints land in the second day, in the order of the file.
        Assert.Equal(["Rovinj", "Porec"], saved.Days[1].Pois.Select(p => p.Title));
        page.WaitForAssertion(() => Assert.Contains("Rovinj", page.Find(".tab-pane.active").TextContent));
    }

    [Fact]
    public async Task Import_that_cannot_reach_the_server_stops_with_a_notice()
    {
        // Unreachable throws an HttpRequestException for each request under /api/Poi/InsertToDay
        // and passes the rest, so creating and opening the trip still work.
        using var ctx = new ClientContext(Unreachable.At("/api/Poi/InsertToDay"));
        var trip = await ctx.NewTripAsync(days: 2);
        var page = ctx.OpenTrip(trip);
        page.Click("Import places from GPX");

        page.WaitForComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText(Track, "istria.gpx"));
        page.Fill("#selDay", trip.Days[1].Id.ToString());
        page.Click("Importuj místa", within: ".modal");

        // The exception's text, "The server can't be reached.", must reach the messages, and the
        // spinner must go away rather than stay.
        page.WaitForAssertion(() => Assert.Contains(ctx.Messages(), m => m.Contains("can't be reached")));
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".modal .spinner-border")));
    }
}
