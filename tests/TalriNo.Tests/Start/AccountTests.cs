/*
 * Drives the account pages as rendered components against the API replacement held by
 * ClientContext, following mailed links the way a user would. Each test builds its own
 * ClientContext and disposes it at the end. Helpers such as RegisterAsync and LogInNewUserAsync
 * set up a user, and ctx.Auth calls the account API directly to check what a page achieved. Pages
 * load asynchronously, so each check on rendered markup or navigation waits with WaitForAssertion
 * for up to ClientContext.Wait.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using TalriNo.Shared.DTOs;
using Microsoft.IdentityModel.Tokens;
using System.Security.Claims;
using TalriNo.SharedUI.Authentication;
using TalriNo.SharedUI.Layout;
using TalriNo.SharedUI.Pages.Login;
using TalriNo.SharedUI.Resources;
using TalriNo.Tests.Support;

namespace TalriNo.Tests.Start;

/// <summary>
/// The account pages against the API replacement: register, confirm, resend, log in and out,
/// forgotten password, and the token refresh behind every authorized call.
/// </summary>
public class AccountTests
{
    /// <summary>
    /// Types into the input with this placeholder; found and changed in one go on the renderer, as a
    /// page that loads something first renders again in between.
    /// </summary>
    internal static void Fill<T>(IRenderedComponent<T> page, string placeholder, string value) where T : Microsoft.AspNetCore.Components.IComponent
        => page.InvokeAsync(() => page.Find($"input[placeholder=\"{placeholder}\"]").Change(value)).GetAwaiter().GetResult();

    [Fact]
    public async Task Register_mails_a_link_whose_page_confirms_the_account_for_login()
    {
        using var ctx = new ClientContext();
        var page = ctx.RenderPage<Register>();
        Fill(page, UI.Login_UserName_Label, "anna");
        Fill(page, UI.Register_Email_Label, "anna@example.com");
        Fill(page, UI.Login_Password_Label, "secret1");
        Fill(page, UI.ChangePassword_ConfirmPasswordAria, "secret1");
        // The success text appears only once the API has answered the registration, hence the wait
        // that follows.
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains(UI.Register_Success, page.Markup), ClientContext.Wait);

        // Follow moves navigation to the mailed link. As the cut-short case below shows, the
        // confirmation page takes userid and token from the query string.
        ctx.Follow(ctx.Api.LastLink("anna@example.com"));
        var confirmation = ctx.RenderPage<ConfirmationEmail>();
        // A confirmed account is offered a login link that returns to the trip list afterwards.
        confirmation.WaitForAssertion(() => Assert.Contains("href=\"login?returnUrl=trips\"", confirmation.Markup), ClientContext.Wait);
        Assert.DoesNotContain(UI.ConfirmationEmail_Error, confirmation.Markup);
        // A login straight through the account API shows that the confirmation took effect.
        Assert.True((await ctx.Auth.LoginAccount(new LoginAccountDto { UserName = "anna", Password = "secret1" })).Flag);

        // A link cut short shows the error.
        ctx.Navigation.NavigateTo("login/confirmationemail?userid=x&token=a");
        confirmation = ctx.RenderPage<ConfirmationEmail>();
        confirmation.WaitForAssertion(() => Assert.Contains(UI.ConfirmationEmail_Error, confirmation.Markup), ClientContext.Wait);
    }

    [Fact]
    public async Task Register_shows_the_refusal_of_a_taken_user_name()
    {
        using var ctx = new ClientContext();
        // The name is registered in lower case and tried again with a capital, so the refusal
        // shows that the check ignores case.
        await ctx.RegisterAsync("anna");
        var page = ctx.RenderPage<Register>();
        Fill(page, UI.Login_UserName_Label, "Anna");
        Fill(page, UI.Register_Email_Label, "other@example.com");
        Fill(page, UI.Login_Password_Label, "secret1");
        Fill(page, UI.ChangePassword_ConfirmPasswordAria, "secret1");
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains(UI.Register_Error, page.Markup), ClientContext.Wait);
        // The server's reason is shown in the danger alert, not only the general error title.
        Assert.Contains("taken", page.Find(".alert-danger").TextContent);
        // A refused registration sends no confirmation mail to the new address.
        Assert.DoesNotContain(ctx.Api.Mails, m => m.Contains("other@example.com"));
    }

    [Fact]
    public async Task Resend_confirmation_mails_a_new_link_that_confirms()
    {
        using var ctx = new ClientContext();
        // Creating the account already mails one link, so after the resend the address holds two
        // mails.
        await ctx.Auth.CreateAccount(new CreateAccountDto { UserName = "anna", Email = "anna@example.com", Password = "secret1", ConfirmPassword = "secret1" });
        var page = ctx.RenderPage<ResendConfirmationEmail>();
        Fill(page, UI.ForgotPassword_UserNameOrEmail_Label, "anna");
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains(UI.ResendConfirmationEmail_Success, page.Markup), ClientContext.Wait);
        Assert.Equal(2, ctx.Api.Mails.Count(m => m.Contains("anna@example.com")));

        // A token taken from the mails still confirms the account after the resend.
        var (userId, token) = ctx.MailedToken("anna@example.com");
        Assert.True((await ctx.Auth.ConfirmationEmail(new ConfirmationEmailDto { UserId = userId, Token = token })).Flag);
    }

    [Fact]
    public async Task Login_keeps_the_token_and_goes_home_and_a_wrong_password_stays_with_a_notice()
    {
        using var ctx = new ClientContext();
        await ctx.RegisterAsync("anna");
        var page = ctx.RenderPage<Login>();
        Fill(page, UI.Login_UserName_Label, "anna");
        Fill(page, UI.Login_Password_Label, "wrong-one");
        page.Find("form").Submit();
        // A wrong password shows a notice, stores no token and leaves the address at the root.
        page.WaitForAssertion(() => Assert.Contains(UI.Login_LoginError, ctx.Notices), ClientContext.Wait);
        Assert.False(ctx.LocalStorage.ContainsKey("token"));
        Assert.Equal("http://localhost/", ctx.Navigation.Uri);

        // The returnUrl in the query decides where a successful login goes.
        ctx.Navigation.NavigateTo("login?returnUrl=trips");
        page = ctx.RenderPage<Login>();
        Fill(page, UI.Login_UserName_Label, "anna");
        Fill(page, UI.Login_Password_Label, "secret1");
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Equal("http://localhost/trips", ctx.Navigation.Uri), ClientContext.Wait);
        // The state provider now builds the user from the stored token, and the username claim
        // must carry the name.
        var state = await ctx.Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        Assert.Equal("anna", state.User.FindFirst("username")?.Value);

        // A return address to another host ("//host/path") leads home instead.
        ctx.Navigation.NavigateTo("login?returnUrl=%2F%2Fexample.org%2Ftrips");
        page = ctx.RenderPage<Login>();
        Fill(page, UI.Login_UserName_Label, "anna");
        Fill(page, UI.Login_Password_Label, "secret1");
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Equal("http://localhost/", ctx.Navigation.Uri), ClientContext.Wait);
    }

    [Fact]
    public void Login_shows_its_form_when_the_version_check_cannot_reach_the_server()
    {
        // Unreachable.At makes calls to the version path fail. The page must still show its form
        // and stay at the root.
        using var ctx = new ClientContext(Unreachable.At("/api/Version"));
        var page = ctx.RenderPage<Login>();
        page.WaitForAssertion(() => Assert.NotNull(page.Find("form")), ClientContext.Wait);
        Assert.Equal("http://localhost/", ctx.Navigation.Uri);
    }

    [Fact]
    public void A_role_claim_holding_one_role_gives_that_role()
    {
        // The role claim holds an array with a single entry, and the parser must still turn it
        // into one Role claim.
        var payload = Base64UrlEncoder.Encode("{\"http://schemas.microsoft.com/ws/2008/06/identity/claims/role\":[\"Admin\"],\"username\":\"anna\"}");
        var claims = JwtParser.ParseClaimsFromJwt("e30." + payload + ".x");
        // Single also fails if the array produced more than one role claim.
        Assert.Equal("Admin", claims.Single(c => c.Type == ClaimTypes.Role).Value);
    }

    [Fact]
    public async Task Logout_in_the_navbar_forgets_the_tokens_and_shows_login()
    {
        using var ctx = new ClientContext();
        // A logged-in user sees the logout link. Clicking it must clear both stored tokens and
        // switch the navbar back to login.
        await ctx.LogInNewUserAsync("anna");
        var navbar = ctx.RenderPage<NavBar>();
        navbar.WaitForAssertion(() => Assert.Contains(UI.Navbar_Logout, navbar.Markup), ClientContext.Wait);
        navbar.FindAll("a").Single(a => a.TextContent.Contains(UI.Navbar_Logout)).Click();
        navbar.WaitForAssertion(() => Assert.Contains(UI.Navbar_Login, navbar.Markup), ClientContext.Wait);
        Assert.False(ctx.LocalStorage.ContainsKey("token"));
        Assert.False(ctx.LocalStorage.ContainsKey("refreshToken"));
    }

    [Fact]
    public async Task Forgotten_password_mails_a_link_whose_page_sets_a_new_password()
    {
        using var ctx = new ClientContext();
        await ctx.RegisterAsync("anna");
        var forgot = ctx.RenderPage<ForgotPassword>();
        Fill(forgot, UI.ForgotPassword_UserNameOrEmail_Label, "anna@example.com");
        forgot.Find("form").Submit();
        forgot.WaitForAssertion(() => Assert.Contains(UI.ForgotPassword_Success, forgot.Markup), ClientContext.Wait);

        ctx.Follow(ctx.Api.LastLink("anna@example.com"));
        var reset = ctx.RenderPage<ResetPassword>();
        // Only the new password is typed on the reset page opened from the mailed link.
        Fill(reset, UI.ChangePassword_NewPassword, "better1");
        reset.Find("form").Submit();
        reset.WaitForAssertion(() => Assert.Contains(UI.ChangePassword_SuccessMessage, reset.Markup), ClientContext.Wait);
        // After the reset, the old password fails and the new one works.
        Assert.False((await ctx.Auth.LoginAccount(new LoginAccountDto { UserName = "anna", Password = "secret1" })).Flag);
        Assert.True((await ctx.Auth.LoginAccount(new LoginAccountDto { UserName = "anna", Password = "better1" })).Flag);
    }

    [Fact]
    public async Task An_expiring_token_is_renewed_before_an_authorized_call()
    {
        // An access-token lifetime of zero minutes makes the token expire, so the first authorized
        // call has to renew it.
        using var ctx = new ClientContext(api => api.UseSetting("Jwt:AccessTokenMinutes", "0"));
        var login = await ctx.LogInNewUserAsync("anna");
        var trips = ctx.RenderPage<TalriNo.SharedUI.Pages.Trips.Trips>();
        trips.WaitForAssertion(() => Assert.Contains(UI.Trips_NoTripsMessage, trips.Markup), ClientContext.Wait);
        // The list loaded, and the stored refresh token differs from the one login returned, so a
        // renewal ran and stored its result.
        Assert.NotEqual(login.RefreshToken, ctx.LocalStorage["refreshToken"]);
    }
}
