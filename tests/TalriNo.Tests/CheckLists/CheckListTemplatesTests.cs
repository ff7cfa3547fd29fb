/*
 * Checks the paging of the templates page: with 31 templates, page one shows 30 rows starting at
 * Template 01, and the pager's "2" leads to a page holding only Template 31.
 */
using Bunit;
using TalriNo.SharedUI.Pages.CheckLists;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.CheckLists;

public class CheckListTemplatesTests
{
    [Fact]
    public async Task Templates_come_thirty_to_a_page_and_the_pager_shows_the_next()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        for (var i = 1; i <= 31; i++)
            await ctx.NewCheckListAsync($"Template {i:00}");

        var page = ctx.RenderPage<CheckListTemplates>();
        // Until waits for the rows to appear, because they are filled in after the first render.
        page.Until(() => Assert.Equal(30, page.FindAll("tbody tr").Count));
        Assert.Equal("Template 01", page.Find("tbody a").TextContent);

        page.Click("2", ".pagination");
        page.Until(() => Assert.Equal("Template 31", page.Find("tbody tr a").TextContent));
        Assert.Single(page.FindAll("tbody tr"));
    }
}
