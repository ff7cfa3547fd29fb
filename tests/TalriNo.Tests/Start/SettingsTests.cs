/*
 * Tests the settings pages of a logged-in user against the API replacement: changing the nickname,
 * password and email, and exporting trips to a zip. Each result is checked in one of four ways:
 * through the authentication state, a new login through ctx.Auth, the mailed confirmation link, or
 * the exported file on disk. Fill is imported from AccountTests.
 */
using System.IO.Compression;
using System.Security.Claims;
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using TalriNo.Shared.DTOs;
using TalriNo.SharedUI.Pages.Settings;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;
using TalriNo.Tests.Support;
using static TalriNo.Tests.Start.AccountTests;

namespace TalriNo.Tests.Start;

/// <summary>
/// The settings pages of a logged-in user against the API replacement.
/// </summary>
public class SettingsTests
{
    /// <summary>
    /// Reads the current principal from the state provider, so its claims show what the pages
    /// stored after each change.
    /// </summary>
    private static async Task<ClaimsPrincipal> User(ClientContext ctx) =>
        (await ctx.Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync()).User;

    [Fact]
    public async Task A_new_nickname_is_saved_and_becomes_the_name_of_the_user()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        var page = ctx.RenderPage<Settings>();
        // The form appears only after the settings load, so the wait comes before typing.
        page.WaitForAssertion(() => page.Find($"input[placeholder=\"{UI.Settings_NickName_Label}\"]"), ClientContext.Wait);
        Fill(page, UI.Settings_NickName_Label, "Anička");
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains(UI.Settings_NickNameChange_Success_Title, ctx.Notices), ClientContext.Wait);
        // The new nickname becomes the Identity name of the user's principal.
        Assert.Equal("Anička", (await User(ctx)).Identity!.Name);
    }

    [Fact]
    public async Task Change_password_takes_the_current_one_and_the_new_one_then_works_for_login()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        var page = ctx.RenderPage<ChangePassword>();
        Fill(page, UI.ChangePassword_CurrentPassword, "secret1");
        Fill(page, UI.ChangePassword_NewPassword, "better1");
        Fill(page, UI.ChangePassword_ConfirmPassword, "better1");
        page.Find("form").Submit();
        // Success returns to the settings page, and the new password is then checked by a login.
        page.WaitForAssertion(() => Assert.Equal("http://localhost/settings", ctx.Navigation.Uri), ClientContext.Wait);
        Assert.True((await ctx.Auth.LoginAccount(new LoginAccountDto { UserName = "anna", Password = "better1" })).Flag);
    }

    [Fact]
    public async Task Change_email_mails_the_new_address_whose_link_makes_the_change()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        var page = ctx.RenderPage<ChangeEmail>();
        Fill(page, UI.ChangeEmail_CurrentPassword, "secret1");
        Fill(page, UI.ChangeEmail_NewEmail, "anna@new.example");
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Equal("http://localhost/settings", ctx.Navigation.Uri), ClientContext.Wait);

        // The change takes effect only through the link mailed to the new address. Afterwards the
        // email claim carries that address.
        ctx.Follow(ctx.Api.LastLink("anna@new.example"));
        var confirmation = ctx.RenderPage<ConfirmationChangeEmail>();
        confirmation.WaitForAssertion(() => Assert.Contains(UI.ConfirmationEmail_EmailChangedSuccessfully, confirmation.Markup), ClientContext.Wait);
        Assert.Equal("anna@new.example", (await User(ctx)).FindFirst(ClaimTypes.Email)?.Value);
    }

    [Fact]
    public async Task Export_saves_all_trips_of_the_user_in_one_zip()
    {
        using var ctx = new ClientContext();
        await ctx.LogInNewUserAsync("anna");
        var trip = (await ctx.Services.GetRequiredService<iTalriNoService>().TripInsertAsync(new TripInsert { Name = "Alps" })).Object!;
        // Where the phone's Downloads folder stands here (stubs/MauiPlatform).
        var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads", "TalriNo_export.zip");
        // An older export is removed first and again in finally, so the check can only see this
        // test's file.
        if (File.Exists(file)) File.Delete(file);
        try
        {
            var page = ctx.RenderPage<Settings>();
            // The button is found and clicked inside the wait, since it appears only once the page
            // has loaded.
            page.WaitForAssertion(() => page.FindAll("button").Single(b => b.TextContent == UI.Settings_Export).Click(), ClientContext.Wait);
            page.WaitForAssertion(() =>
            {
                // Opening the zip is retried until the export has written it. One trip gives one
                // entry, named by its Guid with .json.
                using var zip = ZipFile.OpenRead(file);
                Assert.Equal(trip.Guid + ".json", Assert.Single(zip.Entries).Name);
            }, ClientContext.Wait);
        }
        finally
        {
            if (File.Exists(file)) File.Delete(file);
        }
    }
}
