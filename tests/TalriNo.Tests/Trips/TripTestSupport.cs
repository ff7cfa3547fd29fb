using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Authentication;
using TalriNo.SharedUI.Pages.Trips;
using TalriNo.SharedUI.Services;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.Trips;

/// <summary>
/// The trip page of a new user's new trip, and the few looks at it that the trip tests share.
/// </summary>
public static class TripTestSupport
{
    public static iTalriNoService ApiService(this ClientContext ctx) => ctx.Services.GetRequiredService<iTalriNoService>();

    public static ICurrentTripService TripService(this ClientContext ctx) => ctx.Services.GetRequiredService<ICurrentTripService>();

    /// <summary>
    /// Logs a new user in and creates a trip with the given days (routing on) through the API.
    /// </summary>
    public static async Task<Trip> NewTripAsync(this ClientContext ctx, string user = "anna", int days = 2, string description = "By the sea")
    {
        var login = await ctx.LogInNewUserAsync(user);
        var userId = (await ctx.Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync()).User.GetUserId();
        var saved = await ctx.ApiService().TripInsertAsync(new TripInsert
        {
            Name = "Istria",
            Description = description,
            NumberOfDays = days,
            UseRouteForTrip = true,
            RouteNewlyAddedPois = true,
            ApplicationUserId = userId,
        });
        return await ctx.ReloadedAsync(saved.Object!);
    }

    /// <summary>
    /// A new trip of anna's that anyone may open and join.
    /// </summary>
    public static async Task<Trip> PublicTripAsync(this ClientContext ctx)
    {
        var trip = await ctx.NewTripAsync();
        await ctx.ApiService().TripUpdateAsync(new TripUpdate { Id = trip.Id, ConcurrencyCheck = trip.ConcurrencyCheck, Name = trip.Name, Description = trip.Description, DateOfStart = trip.DateOfStart, Status = trip.Status, UseRouteForTrip = true, Publication = enmTripPublication.tpPublic });
        return await ctx.ReloadedAsync(trip);
    }

    /// <summary>
    /// The user joins the trip in their own name; then anna is logged in again.
    /// </summary>
    public static async Task JoinAsAsync(this ClientContext ctx, string userName, Trip trip)
    {
        await ctx.LogInAsync(userName);
        var userId = (await ctx.Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync()).User.GetUserId();
        await ctx.ApiService().SetRole(new PermissionToObjectSetRoleDto { ObjectType = enmObjectType.otTrip, ObjectId = trip.Id, UserId = userId, Role = enmPermissionRole.prInvited });
        await ctx.LogInAsync("anna");
    }

    /// <summary>
    /// Opens trips/{guid} with the query, as the trips list's links do.
    /// </summary>
    public static IRenderedComponent<CascadingAuthenticationState> OpenTrip(this ClientContext ctx, Trip trip, string query = "")
    {
        BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        ctx.Navigation.NavigateTo($"trips/{trip.Guid}{query}");
        var page = ctx.RenderPage<Trip_Detail>(p => p.Add(x => x.guid, trip.Guid));
        page.WaitForAssertion(() => Assert.Contains("nav-tabs", page.Markup));
        return page;
    }

    /// <summary>
    /// Adds a routed place (by car) through the API: to the day at dayIndex, or without a day.
    /// </summary>
    public static async Task<Poi> AddPoiAsync(this ClientContext ctx, Trip trip, int? dayIndex, string title, double lat = 45.1, double lon = 13.6)
    {
        trip = await ctx.ApiService().GetTrip(trip.Guid);
        var insert = new PoiInsert { TripId = trip.Id, Title = title, Latitude = lat, Longitude = lon, DayId = dayIndex == null ? null : trip.Days[dayIndex.Value].Id, RouteTransportType = enmPoiRouteTransportType.car, RouteType = enmPoiRouteType.car_fast };
        var saved = dayIndex == null
            ? await ctx.ApiService().PoiInsertToTripAsync(insert, trip)
            : await ctx.ApiService().PoiInsertToDayAsync(insert, trip, trip.Days[dayIndex.Value]);
        return saved.Object!;
    }

    /// <summary>
    /// The trip as the server has it now, as a reload of the page would show it.
    /// </summary>
    public static Task<Trip> ReloadedAsync(this ClientContext ctx, Trip trip) => ctx.ApiService().GetTrip(trip.Guid);

    /// <summary>
    /// The messages of the notifications the page has raised.
    /// </summary>
    public static List<string> Messages(this ClientContext ctx) =>
        (ctx.Services.GetRequiredService<INotificationService>().Notifications ?? [])
            .SelectMany(g => g.Notifications.Select(n => n.Title + ": " + n.Message)).ToList();

    /// <summary>
    /// Polls the server until its trip passes the check, as reloading the page would show it.
    /// </summary>
    public static async Task<Trip> WaitForTripAsync(this ClientContext ctx, Trip trip, Func<Trip, bool> check)
    {
        for (var i = 0; ; i++)
        {
            var now = await ctx.ReloadedAsync(trip);
            if (check(now)) return now;
            if (i == 50) Assert.Fail("The trip on the server never reached the expected state: " + string.Join(", ", now.Days.Select(d => d.Title + "/" + d.Pois.Count)));
            await Task.Delay(100);
        }
    }

    /// <summary>
    /// Does the action and waits until the page has reloaded its trip from the server.
    /// </summary>
    public static async Task AfterReloadAsync(this ClientContext ctx, Action action)
    {
        var reloaded = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        Action handler = () => reloaded.TrySetResult();
        ctx.TripService().TripReloaded += handler;
        action();
        await reloaded.Task.WaitAsync(TimeSpan.FromSeconds(10));
        ctx.TripService().TripReloaded -= handler;
    }

    /// <summary>
    /// Registers and confirms a user without logging in (e-mail userName@example.com).
    /// </summary>
    public static async Task RegisterAsync(this ClientContext ctx, string userName)
    {
        var email = userName + "@example.com";
        await ctx.Auth.CreateAccount(new CreateAccountDto { UserName = userName, Email = email, Password = "secret1", ConfirmPassword = "secret1" });
        var (userId, token) = ctx.MailedToken(email);
        await ctx.Auth.ConfirmationEmail(new ConfirmationEmailDto { UserId = userId, Token = token });
    }

    public static Task LogInAsync(this ClientContext ctx, string userName) =>
        ctx.Auth.LoginAccount(new LoginAccountDto { UserName = userName, Password = "secret1" });

    /// <summary>
    /// Clicks the button, link or menu entry whose text is exactly the given one (the index-th
    /// such, inside the first element the selector finds).
    /// </summary>
    public static IElement Click(this IRenderedComponent<CascadingAuthenticationState> page, string text, int index = 0, string? within = null)
    {
        IElement? found = null;
        page.WaitForAssertion(() =>
        {
            found = (within == null ? page.FindAll("button, a") : page.Find(within).QuerySelectorAll("button, a")).Where(e => e.TextContent.Trim() == text).ElementAtOrDefault(index);
            Assert.NotNull(found);
        });
        found!.Click();
        return found;
    }

    /// <summary>
    /// Answers the open confirmation dialog with its Yes button.
    /// </summary>
    public static void Confirm(this IRenderedComponent<CascadingAuthenticationState> page) =>
        page.WaitForElement(".modal .modal-footer .btn-primary").Click();

    /// <summary>
    /// Types the value into the input (or picks it in the select) of the open dialog.
    /// </summary>
    public static void Fill(this IRenderedComponent<CascadingAuthenticationState> page, string selector, string value) =>
        page.WaitForElement(".modal " + selector).Change(value);
}
