/*
 * Checks the home page's API version check and the error boundary. One client runs against the
 * normal API. A second runs against one whose startup filter answers the version request with a
 * number above the client's, which must send Home to badversion. The boundary test renders a
 * component that throws, expects navigation to the error page, then gives the boundary other
 * content.
 */
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using TalriNo.Shared.Managers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.Start;

public class HomeTests
{
    [Fact]
    public async Task Home_passes_the_version_check_of_the_API_and_leaves_for_badversion_when_the_server_is_newer()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        var home = ctx.RenderPage<Home>();
        // The spinner of the last-trip button goes once the check and the setting are read.
        home.WaitForAssertion(() => Assert.DoesNotContain("spinner-border", home.Markup), ClientContext.Wait);
        // The last-trip button links to the trip list, and the address stays at home because the
        // version check passed.
        Assert.Contains("href=\"trips\"", home.Markup);
        Assert.Equal("http://localhost/", ctx.Navigation.Uri);

        using var newer = new ClientContext(api => api.ConfigureServices(s => s.AddSingleton<IStartupFilter>(new NewerApi())));
        var outdated = newer.RenderPage<Home>();
        outdated.WaitForAssertion(() => Assert.Equal("http://localhost/badversion", newer.Navigation.Uri), ClientContext.Wait);
    }

    [Fact]
    public async Task A_page_that_fails_to_render_leads_to_the_error_page_and_the_next_page_shows()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        var boundary = ctx.Render<CustomErrorBoundary>(p => p.AddChildContent<Failing>());
        // The error is logged first, then the boundary moves on.
        for (var i = 0; i < 100 && ctx.Navigation.Uri != "http://localhost/500"; i++) await Task.Delay(100);
        // The loop polls up to 100 times at 100 ms, about ten seconds. After the failure, the
        // boundary itself renders nothing.
        Assert.Equal("http://localhost/500", ctx.Navigation.Uri);
        Assert.Equal("", boundary.Markup);

        // New child content brings the boundary back, so the next page renders.
        boundary.Render(p => p.AddChildContent("<p>Next page</p>"));
        Assert.Contains("Next page", boundary.Markup);
    }

    private sealed class Failing : ComponentBase
    {
        /// <summary>
        /// Throws on every render, to trip the boundary.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder) => throw new InvalidOperationException("broken");
    }

    /// <summary>A server that asks for an API version above the client's.</summary>
    private sealed class NewerApi : IStartupFilter
    {
        /// <summary>
        /// The middleware is added before next(app), so it answers the version path ahead of the
        /// rest of the pipeline and passes every other request on.
        /// </summary>
        public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app =>
        {
            app.Use(async (context, go) =>
            {
                if (context.Request.Path == "/api/Version/GetRequestedAPIVersion")
                    await context.Response.WriteAsync((VersionManager.APIVersion + 1).ToString());
                else
                    await go();
            });
            next(app);
        };
    }
}
