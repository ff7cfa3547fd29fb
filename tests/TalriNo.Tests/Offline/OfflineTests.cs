/*
 * Tests the offline copy of a trip, from saving it to reading it back without the server.
 * SavedTripAsync creates a trip with a document and a one-item checklist and saves it through the
 * trip page's menu. It waits for the confirmation message, then disposes the components so later
 * renders start fresh. GoOffline switches the mode on the offline control page and waits until the
 * client service reports it is not online. The device copy is read through iOfflineService (Store)
 * and the server through ApiService, so a test can compare the two, as the setting test does.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Authentication;
using TalriNo.SharedUI.Pages.CheckLists;
using TalriNo.SharedUI.Pages.Offline;
using TalriNo.SharedUI.Pages.Trips;
using TalriNo.SharedUI.Services;
using TalriNo.Tests.Support;
using TalriNo.Tests.Trips;

namespace TalriNo.Tests.Offline;

/// <summary>
/// Offline copies: saved from the trip page into the context's SQLite file, then listed, opened,
/// read and deleted with the app set offline on the offline control page.
/// </summary>
public class OfflineTests
{
    private static iOfflineService Store(ClientContext ctx) => ctx.Services.GetRequiredService<iOfflineService>();

    /// <summary>
    /// anna's trip with a document and a checklist of one item, saved through the trip menu.
    /// </summary>
    private static async Task<(Trip Trip, Document Document, CheckList CheckList)> SavedTripAsync(ClientContext ctx)
    {
        var trip = await ctx.NewTripAsync();
        // The Guid gives each run its own file name, which the download test also uses as the path
        // in the Downloads folder.
        var document = (await ctx.ApiService().DocumentInsertAsync(new DocumentInsert { TripId = trip.Id, FileName = $"ferry-{Guid.NewGuid():N}.txt", ContentType = "text/plain", Data = "Ferry at 7:40"u8.ToArray() })).document!;
        var checkList = (await ctx.ApiService().CheckListInsertAsync(new CheckListInsertDto { Name = "Packing", TripId = trip.Id, CheckListType = enmCheckListType.cltList })).Object!;
        await ctx.ApiService().CheckListItemInsertAsync(new CheckListItemInsertDto { CheckListId = checkList.Id, Name = "Towel" });

        var page = ctx.OpenTrip(trip);
        page.Click("Save for offline use");
        // Only the end of the message is matched, so any text before it does not matter.
        page.WaitForAssertion(() => Assert.Contains(ctx.Messages(), m => m.EndsWith("The trip is saved for use without a connection.")));
        // The trip page is disposed so the next render in the test starts without it.
        await ctx.DisposeComponentsAsync();
        return (trip, document, checkList);
    }

    private static void GoOffline(ClientContext ctx)
    {
        var page = ctx.RenderPage<OfflineControl>();
        page.Find("#offlineMode").Change("offline");
        // The mode change takes effect asynchronously, so the test waits for IsOnline to turn
        // false.
        page.WaitForAssertion(() => Assert.False(ctx.Services.GetRequiredService<iClientService>().IsOnline()));
    }

    [Fact]
    public async Task Save_for_offline_use_keeps_the_trip_its_document_bytes_and_its_checklists()
    {
        using var ctx = new ClientContext();
        var (trip, document, _) = await SavedTripAsync(ctx);

        Assert.Equal("Istria", (await Store(ctx).GetOfflineTripByGuidAsync(trip.Guid))!.Name);
        // The document is found by its FileGuid, and the test compares its stored bytes, not only
        // its name.
        Assert.Equal("Ferry at 7:40"u8.ToArray(), (await Store(ctx).GetOfflineDocumentByGuidAsync(document.FileGuid))!.Data);
        // The trip's one checklist was saved with it under the trip's Guid.
        Assert.Equal(["Packing"], (await Store(ctx).GetOfflineCheckListsByTripGuidAsync(trip.Guid))!.Select(c => c.Name));
    }

    [Fact]
    public async Task Offline_the_saved_trips_are_listed_and_one_opens_from_its_copy()
    {
        using var ctx = new ClientContext();
        var (trip, _, _) = await SavedTripAsync(ctx);
        GoOffline(ctx);

        var list = ctx.RenderPage<OfflineTrips>();
        // Each saved trip is linked with ?offline=1 so that it opens from its copy.
        var link = list.WaitForElement($"a[href='trips/{trip.Guid}?offline=1']");
        Assert.Contains("Istria", link.TextContent);

        var page = ctx.OpenTrip(trip, "?offline=1");
        Assert.Equal("Istria", page.Find("h3").TextContent);
        // LoadedOfflineVersion shows the trip page read the copy and not the server.
        Assert.True(ctx.TripService().LoadedOfflineVersion);
    }

    [Fact]
    public async Task Offline_a_checklist_of_the_saved_trip_opens_from_its_copy()
    {
        using var ctx = new ClientContext();
        var (trip, _, checkList) = await SavedTripAsync(ctx);
        GoOffline(ctx);
        // Tab 3 shows the trip's checklist and document links, here with ?offline=1 kept on them.
        var tripPage = ctx.OpenTrip(trip, "?tab=3&offline=1");
        tripPage.WaitForElement($"a[href='checklists/{checkList.Id}?offline=1']");
        Assert.DoesNotContain("The trip has no checklists yet", tripPage.Markup);
        // The trip page is disposed so the checklist page renders on its own.
        await ctx.DisposeComponentsAsync();

        // The URI is set before rendering, as RenderCheckList also does, so the page sees
        // ?offline=1.
        ctx.Navigation.NavigateTo($"checklists/{checkList.Id}?offline=1");
        var page = ctx.RenderPage<CheckList_Detail>(p => p.Add(c => c.checklistId, checkList.Id));

        page.WaitForAssertion(() => Assert.Contains("Towel", page.Markup));
        // The back link to the trip keeps ?offline=1.
        Assert.NotNull(page.Find($"a[href='trips/{trip.Guid}?tab=3&offline=1']"));
    }

    [Fact]
    public async Task Offline_a_document_of_the_saved_trip_downloads_from_its_copy()
    {
        using var ctx = new ClientContext();
        var (trip, document, _) = await SavedTripAsync(ctx);
        GoOffline(ctx);
        var page = ctx.OpenTrip(trip, "?tab=3&offline=1");
        // The download is expected in the user's Downloads folder under the document's file name.
        var saved = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads", document.FileName);
        try
        {
            page.Click(document.FileName);
            // The file appears only after the click has been handled, so the read is retried until
            // the text matches.
            page.WaitForAssertion(() => Assert.Equal("Ferry at 7:40", File.ReadAllText(saved)));
        }
        finally
        {
            // The file is deleted in finally, so it goes away even when the assertion fails.
            File.Delete(saved);
        }
    }

    [Fact]
    public async Task Delete_on_the_offline_trips_removes_the_copy()
    {
        using var ctx = new ClientContext();
        var (trip, document, _) = await SavedTripAsync(ctx);

        var list = ctx.RenderPage<OfflineTrips>();
        // Delete runs with the app still online; it removes only the device copy.
        list.Click("Delete");

        list.WaitForAssertion(() => Assert.Contains("No trips are saved on this device", list.Markup));
        Assert.Null(await Store(ctx).GetOfflineTripByGuidAsync(trip.Guid));
        Assert.Null(await Store(ctx).GetOfflineDocumentByGuidAsync(document.FileGuid));
        // The trip, its document and its checklists are all gone from the device.
        Assert.Empty((await Store(ctx).GetOfflineCheckListsByTripGuidAsync(trip.Guid))!);
    }

    /// <summary>
    /// The setting on the device once it remembers the trip; the page saves it after it shows the trip.
    /// </summary>
    private static async Task<UserSetting> SettingWithLastTripAsync(ClientContext ctx, string guid)
    {
        // Polls the device setting up to 51 times, 100 ms apart, until LastTrip matches the guid.
        for (var i = 0; ; i++)
        {
            var setting = await Store(ctx).GetUserSettingAsync();
            // After the last try the setting is returned even when it does not match, so the
            // caller's assertion reports the mismatch.
            if (setting?.LastTrip == guid || i == 50) return setting!;
            await Task.Delay(100);
        }
    }

    [Fact]
    public async Task The_users_setting_is_kept_on_the_device_and_changed_there_while_offline()
    {
        using var ctx = new ClientContext();
        var (saved, _, _) = await SavedTripAsync(ctx);
        var other = (await ctx.ApiService().TripInsertAsync(new TripInsert { Name = "Krk" })).Object!;
        ctx.OpenTrip(other);
        var userId = (await ctx.Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync()).User.GetUserId();
        var setting = await SettingWithLastTripAsync(ctx, other.Guid);
        // Online, the device copy of the setting belongs to the logged-in user and records the
        // trip just opened.
        Assert.Equal((userId, other.Guid), (setting.ApplicationUserId, setting.LastTrip));
        await ctx.DisposeComponentsAsync();

        GoOffline(ctx);
        // Opening the saved trip while offline changes LastTrip only in the device copy.
        ctx.OpenTrip(saved, "?offline=1");

        Assert.Equal(saved.Guid, (await SettingWithLastTripAsync(ctx, saved.Guid)).LastTrip);
        // The server's setting still names the other trip, so the offline change was not sent.
        Assert.Equal(other.Guid, (await ctx.ApiService().UserSettingGetAsync()).LastTrip);
    }

    [Fact]
    public async Task Offline_my_trips_send_to_the_offline_control()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        GoOffline(ctx);

        ctx.RenderPage<TalriNo.SharedUI.Pages.Trips.Trips>();

        // Offline, the trips page sends the user to the offline control with httpexception=true in
        // the query.
        Assert.Equal("http://localhost/offlineControl?httpexception=true", ctx.Navigation.Uri);
    }

    [Fact]
    public async Task Public_trips_lists_the_public_trips_of_other_users()
    {
        using var ctx = new ClientContext();
        var trip = await ctx.NewTripAsync();
        // Only this trip is made public; the trip Krk below stays private.
        await ctx.ApiService().TripUpdateAsync(new TripUpdate { Id = trip.Id, ConcurrencyCheck = trip.ConcurrencyCheck, Name = trip.Name, Description = trip.Description, DateOfStart = trip.DateOfStart, Status = trip.Status, UseRouteForTrip = true, Publication = enmTripPublication.tpPublic });
        await ctx.ApiService().TripInsertAsync(new TripInsert { Name = "Krk" });
        await ctx.RegisterAsync("bert");
        // bert is logged in, so anna's public trip is now another user's.
        await ctx.LogInAsync("bert");

        var page = ctx.RenderPage<PublicTrips>();

        // Only anna's public trip is shown; each card sits inside the link to its trip.
        page.WaitForAssertion(() => Assert.Equal([$"trips/{trip.Guid}"], page.FindAll(".card").Select(c => c.ParentElement!.GetAttribute("href"))));
        // The card names the trip's owner, anna.
        Assert.Contains("anna", page.Find(".card").TextContent);
    }
}
