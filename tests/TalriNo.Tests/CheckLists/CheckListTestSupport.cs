using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Pages.CheckLists;
using TalriNo.SharedUI.Services;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.CheckLists;

/// <summary>
/// Setup for the checklist tests: a logged-in user, lists and trips made through the client's
/// API service, and the checklist page rendered as the router opens it.
/// </summary>
public static class CheckListTestSupport
{
    public static iTalriNoService Service(this ClientContext ctx) => ctx.Services.GetRequiredService<iTalriNoService>();

    public static async Task<CheckList> NewCheckListAsync(this ClientContext ctx, string name, int? tripId = null, bool useQuantity = false, bool useWeight = false)
    {
        var saved = await ctx.Service().CheckListInsertAsync(new CheckListInsertDto
        {
            Name = name,
            TripId = tripId,
            CheckListType = tripId == null ? enmCheckListType.cltTemplate : enmCheckListType.cltList,
            UseQuantity = useQuantity,
            UseWeight = useWeight,
        });
        return saved.Object!;
    }

    public static async Task<Trip> NewTripAsync(this ClientContext ctx, string name) =>
        (await ctx.Service().TripInsertAsync(new TripInsert { Name = name })).Object!;

    /// <returns>the new group's id</returns>
    public static async Task<int> AddGroupAsync(this ClientContext ctx, int checkListId, string name) =>
        (await ctx.Service().CheckListGroupInsertAsync(new CheckListGroupInsertDto { CheckListId = checkListId, Name = name })).Object!.Id;

    public static async Task AddItemAsync(this ClientContext ctx, int checkListId, string name, int? groupId = null, int? weight = null, bool consumability = false) =>
        await ctx.Service().CheckListItemInsertAsync(new CheckListItemInsertDto { CheckListId = checkListId, CheckListGroupId = groupId, Name = name, Weight = weight, Consumability = consumability });

    /// <summary>The checklist page at checklists/{id}, once it shows the list.</summary>
    public static IRenderedComponent<CascadingAuthenticationState> RenderCheckList(this ClientContext ctx, int id)
    {
        ctx.Navigation.NavigateTo($"checklists/{id}");
        var page = ctx.RenderPage<CheckList_Detail>(p => p.Add(c => c.checklistId, id));
        page.Until(() => page.Find("h2"));
        return page;
    }

    /// <summary>The messages of the notifications of this type shown so far.</summary>
    public static IEnumerable<string> Notifications(this ClientContext ctx, enmNotificationType type) =>
        ctx.Services.GetRequiredService<INotificationService>().Notifications!.Where(g => g.Type == type).SelectMany(g => g.Notifications).Select(n => n.Message);

    /// <summary>The stored checklist as the server now answers it.</summary>
    public static Task<CheckList> StoredAsync(this ClientContext ctx, int id) => ctx.Service().GetCheckList(id);
}

/// <summary>Clicks on the rendered page as a user does, and waits for what the API host answers.</summary>
public static class PageActions
{
    public static void Until<T>(this IRenderedComponent<T> page, Action assertion) where T : IComponent =>
        page.WaitForAssertion(assertion, ClientContext.Wait);

    /// <summary>Clicks the first link or button with this text, inside <paramref name="within"/> when given.</summary>
    public static void Click(this IRenderedComponent<CascadingAuthenticationState> page, string text, string within = "*")
    {
        page.Until(() => Assert.Contains(page.FindAll($"{within} a, {within} button"), e => e.TextContent.Trim() == text));
        // Found and clicked in one step, so no render comes between them.
        page.InvokeAsync(() => page.FindAll($"{within} a, {within} button").First(e => e.TextContent.Trim() == text).Click()).Wait();
    }

    /// <summary>Opens the select of the open dialog and picks the option with this text.</summary>
    public static void Pick(this IRenderedComponent<CascadingAuthenticationState> page, string option)
    {
        page.Until(() => page.Find(".modal .form-select"));
        page.Find(".modal .form-select").Click();
        page.Click(option, ".modal .dropdown-menu");
    }
}
