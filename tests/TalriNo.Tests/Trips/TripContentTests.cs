/*
 * Tests the trip's photo gallery, its documents and its comments through the rendered trip page.
 * The helpers seed content through the API and return the reloaded trip, so the tests hold the ids
 * and FileGuids the server gave. Each test acts on the page and waits for the stored trip to show
 * the change, and checks the markup where the change is visible. "?tab=3" opens the pane with the
 * documents and comments.
 */
using BlazorBootstrap;
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.Trips;

/// <summary>
/// The trip's photo gallery, its documents and its comments.
/// </summary>
public class TripContentTests
{
    /// <summary>
    /// The same few bytes serve as the data of every photo; the tests tell photos apart by their
    /// FileGuid only.
    /// </summary>
    private static readonly byte[] Jpeg = [0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3];

    /// <summary>
    /// A trip with three photos A, B and C in its gallery, inserted through the API.
    /// </summary>
    private static async Task<Trip> TripWithPhotosAsync(ClientContext ctx)
    {
        var trip = await ctx.NewTripAsync();
        // Orders 0, 1 and 2 fix the gallery order A, B, C that the tests rely on.
        for (var i = 0; i < 3; i++)
            await ctx.ApiService().PhotoInsertAsync(new PhotoInsert { TripId = trip.Id, Data = Jpeg, Order = i });
        return await ctx.ReloadedAsync(trip);
    }

    private static async Task<Trip> TripWithCommentsAsync(ClientContext ctx, params string[] titles)
    {
        var trip = await ctx.NewTripAsync();
        // Comments are inserted in the order of the titles given, each public with an empty
        // description.
        foreach (var title in titles)
            await ctx.ApiService().CommentInsertAsync(new CommentInsertDto { TripId = trip.Id, Title = title, Description = "", IsPublic = true });
        return await ctx.ReloadedAsync(trip);
    }

    private static async Task<(Trip Trip, Document Document)> TripWithDocumentAsync(ClientContext ctx, string fileName = "tickets.pdf")
    {
        var trip = await ctx.NewTripAsync();
        // A three-byte PDF; the download test reads these bytes back.
        await ctx.ApiService().DocumentInsertAsync(new DocumentInsert { TripId = trip.Id, Data = [1, 2, 3], FileName = fileName, ContentType = "application/pdf" });
        trip = await ctx.ReloadedAsync(trip);
        // Single throws unless the binder holds exactly one document.
        return (trip, trip.DocumentBinder!.Documents.Single());
    }

    [Fact]
    public async Task Edit_photos_saves_order_caption_and_deletion()
    {
        using var ctx = new ClientContext();
        var trip = await TripWithPhotosAsync(ctx);
        var (a, b, c) = (trip.PhotoGallery!.Photos[0].FileGuid, trip.PhotoGallery.Photos[1].FileGuid, trip.PhotoGallery.Photos[2].FileGuid);
        var page = ctx.OpenTrip(trip);

        page.Click("Edit photos");
        page.WaitForElements(".modal .img_container");
        // Each step finds and acts on the renderer, as the reloaded trip may render in between.
        await page.InvokeAsync(() => page.FindAll(".modal .img_container")[0].QuerySelector("button:nth-of-type(2)")!.Click());
        // The first caption now belongs to B, so "Harbour" lands on B.
        await page.InvokeAsync(() => page.FindAll(".modal .img_container input")[0].Change("Harbour"));
        // The third photo, C, is deleted, which leaves B, A as the check expects.
        await page.InvokeAsync(() => page.FindAll(".modal .img_container")[2].QuerySelector("button.delete")!.Click());
        page.Click("Save", within: ".modal");

        var saved = await ctx.WaitForTripAsync(trip, t => t.PhotoGallery!.Photos.Count == 2);
        Assert.Equal([b, a], saved.PhotoGallery!.Photos.Select(p => p.FileGuid));
        Assert.Equal("Harbour", saved.PhotoGallery.Photos[0].Description);
    }

    [Fact]
    public async Task A_photo_is_set_as_the_main_photo_of_the_trip()
    {
        using var ctx = new ClientContext();
        var trip = await TripWithPhotosAsync(ctx);
        var page = ctx.OpenTrip(trip);

        page.Click("Edit photos");
        // The titled button of the second photo makes it the main photo; no Save follows.
        page.WaitForElements(".modal .img_container")[1].QuerySelector("button[title]")!.Click();

        await ctx.WaitForTripAsync(trip, t => t.MainPhotoGuid == trip.PhotoGallery!.Photos[1].FileGuid);
        // The active pane's image then points at that photo's FileGuid.
        page.WaitForAssertion(() => Assert.Contains(trip.PhotoGallery!.Photos[1].FileGuid, page.Find(".tab-pane.active img").GetAttribute("src")));
    }

    [Fact]
    public async Task Add_document_uploads_the_chosen_file()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        var page = ctx.OpenTrip(trip, "?tab=3");

        page.Click("Add document");
        // A file over the limit (10 MB) is reported, and the dialog takes another file.
        page.WaitForComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[10 * 1024 * 1024 + 1], "big.pdf"));
        page.WaitForAssertion(() => Assert.Contains("exceeds", ctx.Notices));
        // A file within the limit is saved on upload, with no Save click.
        page.WaitForComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary([1, 2, 3], "tickets.pdf", contentType: "application/pdf"));

        var saved = await ctx.WaitForTripAsync(trip, t => t.DocumentBinder?.Documents.Count == 1);
        Assert.Equal("tickets.pdf", saved.DocumentBinder!.Documents[0].FileName);
        // The file name shows in the markup once the reloaded trip renders.
        page.WaitForAssertion(() => Assert.Contains("tickets.pdf", page.Markup));
    }

    [Fact]
    public async Task Download_document_saves_the_file()
    {
        using var ctx = new ClientContext();
        // A fresh name keeps the test from reading or deleting a file of the same name already in
        // Downloads.
        var fileName = Guid.NewGuid().ToString("N") + ".pdf";
        var (trip, document) = await TripWithDocumentAsync(ctx, fileName);
        var page = ctx.OpenTrip(trip, "?tab=3");
        // The test expects FileSaver.Default, registered by ClientContext, to write the file to
        // the Downloads folder of the user profile.
        var saved = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads", fileName);

        page.Click(fileName, within: "#document-" + document.Id);

        try
        {
            // The wait passes once the file holds the three seeded bytes.
            page.WaitForAssertion(() => Assert.Equal([1, 2, 3], File.ReadAllBytes(saved)));
        }
        finally
        {
            // The finally block deletes the file even when the wait fails.
            File.Delete(saved);
        }

        // As bytes (the offline copy), a document the server doesn't give is an error, not its bytes.
        await Assert.ThrowsAsync<HttpRequestException>(() => ctx.ApiService().DocumentByteAsync("missing", trip.Id));
    }

    [Fact]
    public async Task Edit_document_saves_its_name()
    {
        using var ctx = new ClientContext();
        var (trip, document) = await TripWithDocumentAsync(ctx);
        var page = ctx.OpenTrip(trip, "?tab=3");

        page.Click("Edit", within: "#document-" + document.Id);
        // The name field is looked up inside the document's own element, where the edit form
        // renders.
        page.WaitForElement($"#document-{document.Id} #name").Change("Ferry tickets");
        page.Find($"#document-{document.Id} form").Submit();

        await ctx.WaitForTripAsync(trip, t => t.DocumentBinder!.Documents[0].Name == "Ferry tickets");
        page.WaitForAssertion(() => Assert.Contains("Ferry tickets", page.Find("#document-" + document.Id).TextContent));
    }

    [Fact]
    public async Task Delete_document_removes_it_after_confirmation()
    {
        using var ctx = new ClientContext();
        var (trip, document) = await TripWithDocumentAsync(ctx);
        var page = ctx.OpenTrip(trip, "?tab=3");

        page.Click("Delete", within: "#document-" + document.Id);
        page.Confirm();

        // A missing binder and an empty one both mean the document is gone.
        await ctx.WaitForTripAsync(trip, t => t.DocumentBinder == null || t.DocumentBinder.Documents.Count == 0);
    }

    [Fact]
    public async Task Add_comment_saves_it_but_not_without_a_title()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        var page = ctx.OpenTrip(trip, "?tab=3");

        page.Click("Add comment");
        page.Fill("#description", "Book the ferry early, see https://youtu.be/abcdefghijk");
        // A comment without a title is refused, and the dialog lists the validation errors.
        page.Find("#insertCommentForm").Submit();
        page.WaitForElement(".modal .validation-errors li");
        page.Fill("#title", "Ferry");
        page.Find("#insertCommentForm").Submit();

        var saved = await ctx.WaitForTripAsync(trip, t => t.Comments.Count == 1);
        // The description is stored as typed, with its link included.
        Assert.Equal(("Ferry", "Book the ferry early, see https://youtu.be/abcdefghijk"), (saved.Comments[0].Title, saved.Comments[0].Description));
        page.WaitForAssertion(() => Assert.Contains("Ferry", page.Find("#comment-" + saved.Comments[0].Id).TextContent));
        // A video link among words stays a link, with the words kept.
        Assert.Contains("Book the ferry early, see", page.Find("#comment-" + saved.Comments[0].Id).TextContent);
        // No iframe is rendered, so the link is not embedded as a video.
        Assert.Empty(page.FindAll("#comment-" + saved.Comments[0].Id + " iframe"));
    }

    [Fact]
    public async Task Edit_comment_saves_its_text()
    {
        using var ctx = new ClientContext();
        var trip = await TripWithCommentsAsync(ctx, "Ferry");
        var page = ctx.OpenTrip(trip, "?tab=3");

        page.Click("Edit", within: "#comment-" + trip.Comments[0].Id);
        page.Fill("#title", "Ferry to Cres");
        page.Find("#editCommentForm").Submit();

        await ctx.WaitForTripAsync(trip, t => t.Comments[0].Title == "Ferry to Cres");
    }

    [Fact]
    public async Task Dragging_a_comment_reorders_the_comments()
    {
        using var ctx = new ClientContext();
        var trip = await TripWithCommentsAsync(ctx, "Ferry", "Food", "Weather");
        var page = ctx.OpenTrip(trip, "?tab=3");

        var list = page.WaitForComponent<SortableList<Comment>>();
        // OnUpdateJS(2, 0) moves the third comment to the front: Ferry, Food, Weather becomes
        // Weather, Ferry, Food.
        await page.InvokeAsync(() => list.Instance.OnUpdateJS(2, 0));

        await ctx.WaitForTripAsync(trip, t => string.Join(",", t.Comments.Select(c => c.Title)) == "Weather,Ferry,Food");
    }

    [Fact]
    public async Task Delete_comment_removes_it_after_confirmation()
    {
        using var ctx = new ClientContext();
        var trip = await TripWithCommentsAsync(ctx, "Ferry");
        var page = ctx.OpenTrip(trip, "?tab=3");

        page.Click("Delete", within: "#comment-" + trip.Comments[0].Id);
        page.Confirm();

        await ctx.WaitForTripAsync(trip, t => t.Comments.Count == 0);
        // The id comes from the trip loaded before the delete, and the element with that id must
        // be gone.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("#comment-" + trip.Comments[0].Id)));
    }
}
