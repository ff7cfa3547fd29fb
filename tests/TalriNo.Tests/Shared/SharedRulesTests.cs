/*
 * Checks rules of the shared library on in-memory data, with no client or server. The rules are:
 * parsing typed coordinates, keeping order keys in an ordered list, filtering trip and checklist
 * queries, encoding text as HTML, reading GPX geometry and finding a trip's centre, and accepting
 * a server's API version. The queries are in-memory IQueryable sources, so the filters run as LINQ
 * to Objects here.
 */
using TalriNo.Shared;
using TalriNo.Shared.Filters;
using TalriNo.Shared.Managers;
using TalriNo.Shared.Models;

namespace TalriNo.Tests.Shared;

/// <summary>
/// Rules of the shared library that the client and the API replacement both rest on.
/// </summary>
public class SharedRulesTests
{
    [Fact]
    public void LocationStringParse_ReadsDecimalPairAndMapLink_RejectsText()
    {
        // ParseString writes its result through these references and returns whether it found a
        // location. gps is set back to null before each case, so a check never reads the result of
        // the case before.
        GPS? gps = null;
        string? search = null;

        Assert.True(LocationStringParseManager.ParseString("50.0875 14.4213", ref gps, ref search));
        Assert.Equal(50.0875, gps!.Latitude, 6);
        Assert.Equal(14.4213, gps.Longitude, 6);

        gps = null;
        // Degrees, minutes and seconds add up as 50 + 5/60 + 15/3600 = 50.0875 and 14 + 25/60 +
        // 17/3600 ≈ 14.4214, hence the looser precision of three places.
        Assert.True(LocationStringParseManager.ParseString("N 50°5'15\" E 14°25'17\"", ref gps, ref search));
        Assert.Equal(50.0875, gps!.Latitude, 3);
        Assert.Equal(14.4214, gps.Longitude, 3);

        // A hemisphere letter on the latitude alone leaves the longitude whole.
        gps = null;
        Assert.True(LocationStringParseManager.ParseString("n50.0875 14.4213", ref gps, ref search));
        Assert.Equal(14.4213, gps!.Longitude, 6);

        // Minutes of a negative degree lead further from zero.
        gps = null;
        // Traced: -50 degrees with 30 minutes gives -(50 + 30/60) = -50.5, not -50 + 0.5 = -49.5,
        // and the same holds for the longitude.
        Assert.True(LocationStringParseManager.ParseString("-50 30 -14 30", ref gps, ref search));
        Assert.Equal(-50.5, gps!.Latitude, 6);
        Assert.Equal(-14.5, gps.Longitude, 6);

        gps = null;
        // Text with no numbers is refused and leaves gps null.
        Assert.False(LocationStringParseManager.ParseString("nowhere", ref gps, ref search));
        Assert.Null(gps);
    }

    /// <summary>
    /// The smallest IOrdering implementer: it has only the Order key, which the list fills in.
    /// </summary>
    private class Item : IOrdering
    {
        public string Order { get; set; } = "";
    }

    [Fact]
    public void OrderingList_InsertAndMove_KeysSortInListOrder()
    {
        var list = new OrderingList<Item>();
        var a = new Item(); var b = new Item(); var c = new Item();
        list.Add(a);
        list.Add(b);
        // Inserting at index 1 puts c between a and b, so its key must sort between theirs.
        list.Insert(1, c);
        Assert.Equal(new[] { a, c, b }, list);

        // A move is a removal and an insert at the new index, which re-keys the item.
        list.Remove(a);
        // Index 5 is past the end of the two remaining items, yet the item lands last, so an index
        // beyond the count appends.
        list.Insert(5, a);
        Assert.Equal(new[] { c, b, a }, list);
        // Sorting the keys ordinally must give the list order back, so keys compare as plain
        // strings, not by culture.
        Assert.Equal(list.Select(i => i.Order).OrderBy(o => o, StringComparer.Ordinal), list.Select(i => i.Order));

        // A comment without its trip loaded has no index.
        Assert.Null(new Comment { Id = 1 }.OrderIndex());
    }

    [Fact]
    public void FilterTrips_ByPublicationAndStatus()
    {
        // Trip 1 is owned by u1. Trip 3 belongs to u2 but grants u1 the visitor role. Trip 2 is
        // public and archived.
        var trips = new List<Trip>
        {
            new() { Id = 1, ApplicationUserId = "u1", Status = enmTripStatus.tsTrip, PermissionToObjects = new List<PermissionToObject>() },
            new() { Id = 2, ApplicationUserId = "u2", Publication = enmTripPublication.tpPublic, Status = enmTripStatus.tsArchive, PermissionToObjects = new List<PermissionToObject>() },
            new() { Id = 3, ApplicationUserId = "u2", Status = enmTripStatus.tsInspiration,
                PermissionToObjects = new List<PermissionToObject> { new() { UserId = "u1", Role = enmPermissionRole.prVisitor } } },
        }.AsQueryable();

        // Own-and-visitor for u1, with trips and inspirations, yields 1 (owned) and 3 (visitor).
        // Trip 2 falls out by both owner and status.
        var mine = trips.FilterTrips(new TripFilter { Publication = enmPublicationFilter.pfOwnAndVisitor, ApplicationUserId = new() { "u1" }, Status = enmStatusFilter.sfTripsAndInspirations });
        Assert.Equal(new[] { 1, 3 }, mine.Select(t => t.Id));

        var publicArchive = trips.FilterTrips(new TripFilter { Publication = enmPublicationFilter.pfPublic, Status = enmStatusFilter.sfArchive });
        Assert.Equal(new[] { 2 }, publicArchive.Select(t => t.Id));

        // Two filters are refused with ArgumentException rather than returning everything: an
        // empty one, and one that sets only pfOwn with no user and no status.
        Assert.Throws<ArgumentException>(() => trips.FilterTrips(new TripFilter()));
        Assert.Throws<ArgumentException>(() => trips.FilterTrips(new TripFilter { Publication = enmPublicationFilter.pfOwn }));
    }

    [Fact]
    public void FilterCheckLists_OfATripWithoutAUser_ListsItsPublicLists()
    {
        // A public trip and a filter with no user: only lists marked public pass, so list 2 stays
        // hidden even though its trip is public.
        var trip = new Trip { Id = 1, ApplicationUserId = "u1", Publication = enmTripPublication.tpPublic, PermissionToObjects = new List<PermissionToObject>() };
        var checkLists = new List<CheckList>
        {
            new() { Id = 1, TripId = 1, Trip = trip, IsPublic = true },
            new() { Id = 2, TripId = 1, Trip = trip, IsPublic = false },
        }.AsQueryable();

        Assert.Equal(new[] { 1 }, checkLists.FilterCheckLists(new CheckListFilter { TripId = 1 }).Select(c => c.Id));
    }

    [Fact]
    public void FormatHtml_EncodesMarkupAndBreaksLines()
    {
        // The angle brackets of the text are encoded, but the <br /> put in for the newline is
        // left as markup.
        Assert.Equal("a &lt;b&gt;<br />c", TextHelper.FormatHtml("a <b>\nc"));
    }

    [Fact]
    public void GeometryManager_ReadsGpxTrack_CentresTripAndRejectsOtherXml()
    {
        const string gpx = """
            <?xml version="1.0" encoding="UTF-8"?>
            <gpx version="1.1" creator="test" xmlns="http://www.topografix.com/GPX/1/1">
              <trk><trkseg>
                <trkpt lat="50.0" lon="14.0"><ele>200</ele></trkpt>
                <trkpt lat="50.1" lon="14.2"><ele>210</ele></trkpt>
              </trkseg></trk>
            </gpx>
            """;

        Assert.True(GeometryManager.ValidateGeometry(gpx));
        var geoJson = GeometryManager.ConvertGpxToGeoJson(gpx);
        Assert.Contains("\"LineString\"", geoJson);
        // GeoJSON coordinates come longitude first, so the second track point appears as
        // [14.2,50.1.
        Assert.Contains("[14.2,50.1", geoJson);

        // Well-formed XML that is not GPX is refused, and so is text that isn't XML.
        Assert.False(GeometryManager.ValidateGeometry("<kml><Placemark/></kml>"));
        Assert.False(GeometryManager.ValidateGeometry("not xml"));

        // The third point has no coordinates and is left out. The centre lies halfway between the
        // other two: (50 + 51) / 2 = 50.5 and (14 + 16) / 2 = 15.
        var trip = new Trip { Pois = new List<Poi> { new() { Latitude = 50, Longitude = 14 }, new() { Latitude = 51, Longitude = 16 }, new() } };
        var center = GeometryManager.CalculateGPSCenter(trip);
        Assert.Equal(50.5, center!.Latitude, 6);
        Assert.Equal(15, center.Longitude, 6);
        // A trip with no points has no centre, so the result is null.
        Assert.Null(GeometryManager.CalculateGPSCenter(new Trip { Pois = new List<Poi>() }));
    }

    [Fact]
    public void VersionManager_AcceptsServersUpToOwnVersion()
    {
        // The client accepts a server asking for its own API version or an older one, and refuses
        // a newer one.
        Assert.True(VersionManager.CheckVersion(VersionManager.APIVersion));
        Assert.True(VersionManager.CheckVersion(VersionManager.APIVersion - 1));
        Assert.False(VersionManager.CheckVersion(VersionManager.APIVersion + 1));
    }
}
