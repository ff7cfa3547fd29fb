/*
 * Tests client-wide switches: the language link, a page rendered in Czech, and the offline switch
 * of the client service. The language link writes the culture preference and the process's default
 * cultures, then forces a reload. The language tests share a collection that runs without parallel
 * tests. They restore the preference and the cultures in finally blocks, as both belong to the
 * whole test process.
 */
using System.Globalization;
using Bunit;
using Bunit.TestDoubles;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Offline;
using TalriNo.SharedUI.Pages.Trips;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.Start;

/// <summary>
/// The language switch changes the process's default culture and the saved preference, so it
/// runs alone.
/// </summary>
[CollectionDefinition(nameof(LanguageSwitch), DisableParallelization = true)]
public class LanguageSwitch;

[Collection(nameof(LanguageSwitch))]
public class LanguageSwitchTests
{
    [Fact]
    public void The_language_link_saves_the_other_culture_and_reloads_the_app()
    {
        // The saved preference and all three cultures are kept so they can be put back whatever
        // the outcome.
        var saved = Preferences.Get("blazorCulture", "");
        var (culture, uiCulture, current) = (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture, CultureInfo.CurrentCulture);
        // With English current, the selector offers the other language, labelled CZ.
        CultureInfo.CurrentCulture = new CultureInfo("en");
        try
        {
            using var ctx = new ClientContext();
            ctx.Navigation.NavigateTo("trips");
            var selector = ctx.Render<CultureSelector>();
            Assert.Contains("CZ", selector.Markup);
            selector.Find("a").Click();

            Assert.Equal("cs", Preferences.Get("blazorCulture", ""));
            Assert.Equal("cs", CultureInfo.DefaultThreadCurrentUICulture?.Name);
            // The click navigates to the current trips address with ForceLoad, so the app reloads
            // under the new culture.
            var reload = ctx.Services.GetRequiredService<BunitNavigationManager>().History.First();
            Assert.Equal("http://localhost/trips", reload.Uri);
            Assert.True(reload.Options.ForceLoad);
        }
        finally
        {
            Preferences.Set("blazorCulture", saved);
            (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture, CultureInfo.CurrentCulture) = (culture, uiCulture, current);
        }
    }

    [Fact]
    public async Task In_the_culture_cs_a_page_shows_its_Czech_texts()
    {
        var uiCulture = CultureInfo.CurrentUICulture;
        // Only the UI culture is set, and the resource texts follow it.
        CultureInfo.CurrentUICulture = new CultureInfo("cs");
        try
        {
            using var ctx = new ClientContext();
            await ctx.LogInNewUserAsync("anna");
            var page = ctx.RenderPage<Trip_Create>();

            // The title from UI.cs.resx (003), a means of transport from Model.cs.resx (002).
            Assert.Equal("Nový výlet", page.Find("h3").TextContent);
            Assert.Contains(page.FindAll("option"), o => o.TextContent == "Autem");
        }
        finally
        {
            CultureInfo.CurrentUICulture = uiCulture;
        }
    }
}

public class OfflineControlTests
{
    [Fact]
    public void The_offline_switch_takes_the_client_offline_and_back_online()
    {
        using var ctx = new ClientContext();
        var client = ctx.Services.GetRequiredService<iClientService>();
        var page = ctx.RenderPage<OfflineControl>();
        // A new client starts online.
        Assert.True(client.IsOnline());

        // Each radio change takes effect at once. While offline, the page shows the text
        // UI.Home_SeznamOfflineVyletu, which goes away when back online.
        page.Find("#offlineMode").Change("offline");
        Assert.False(client.IsOnline());
        Assert.Contains(UI.Home_SeznamOfflineVyletu, page.Markup);

        page.Find("#onlineMode").Change("online");
        Assert.True(client.IsOnline());
        Assert.DoesNotContain(UI.Home_SeznamOfflineVyletu, page.Markup);
    }
}
