/*
 * Exercises the checklist template page for a logged-in user against the API replacement. A
 * template created through the service must show in the list. The page's new-template form must
 * save a template and open it. A failing list request must show its error in the page.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Filters;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Pages.CheckLists;
using TalriNo.SharedUI.Services;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.Start;

/// <summary>
/// The user's checklist templates: the list and a new template, against the API replacement.
/// </summary>
public class CheckListTemplatesTests
{
    [Fact]
    public async Task The_templates_are_listed_and_a_new_one_is_saved_and_opened()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        var api = ctx.Services.GetRequiredService<iTalriNoService>();
        // The template is made through the service first, so the page has one to list. Object
        // holds the saved checklist with its id.
        var packing = (await api.CheckListInsertAsync(new CheckListInsertDto { Name = "Packing", CheckListType = enmCheckListType.cltTemplate })).Object!;

        var page = ctx.RenderPage<CheckListTemplates>();
        page.WaitForAssertion(() => Assert.Equal("Packing", page.Find($"a[href=\"checklists/{packing.Id}\"]").TextContent), ClientContext.Wait);

        // The nav link opens the new-template form, and waiting for #name covers its render.
        page.Find("ul.nav a.nav-link").Click();
        page.WaitForAssertion(() => page.Find("form #name"), ClientContext.Wait);
        await page.InvokeAsync(() => page.Find("#name").Change("Winter"));
        page.Find("form").Submit();
        // Leaving the root means the save finished. The exact address is checked after the id is
        // read back.
        page.WaitForAssertion(() => Assert.NotEqual("http://localhost/", ctx.Navigation.Uri), ClientContext.Wait);

        // The templates are read back through the API to learn the id the new one got.
        var templates = await api.GetCheckLists(new DataViewRequestFilter<CheckListFilter> { Filter = new CheckListFilter { CheckListType = enmCheckListType.cltTemplate }, PageIndex = 1, PageSize = 30 });
        var winter = Assert.Single(templates.Data, t => t.Name == "Winter");
        Assert.Equal($"http://localhost/checklists/{winter.Id}", ctx.Navigation.Uri);
    }

    [Fact]
    public async Task A_failed_request_shows_its_error_in_place_of_the_loader()
    {
        // Only the list request fails, so login still works and the page must show the message
        // where its loader was.
        using var ctx = new ClientContext(Unreachable.At("/api/CheckList/List"));
        await ctx.LogInNewUserAsync("anna");
        var page = ctx.RenderPage<CheckListTemplates>();
        page.WaitForAssertion(() => Assert.Contains("The server can't be reached.", page.Find(".alert-danger").TextContent), ClientContext.Wait);
    }
}
