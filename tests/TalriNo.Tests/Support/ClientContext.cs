extern alias api;
using Bunit;
using CommunityToolkit.Maui.Storage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.IdentityModel.Tokens;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.DTOs.ServiceResponses;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Authentication;
using TalriNo.SharedUI.Services;

namespace TalriNo.Tests.Support;

/// <summary>
/// The API replacement in-process, with the mails it writes to its log kept for the tests.
/// </summary>
public sealed class ApiFactory : WebApplicationFactory<api::Program>
{
    public List<string> Mails { get; } = new();

    private readonly Action<IWebHostBuilder>? configure;

    /// <param name="configure">changes to this host only, e.g. <c>b => b.UseSetting("Jwt:AccessTokenMinutes", "0")</c></param>
    public ApiFactory(Action<IWebHostBuilder>? configure = null)
    {
        this.configure = configure;
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.ConfigureLogging(logging => logging.AddProvider(new MailLog(Mails)));
        configure?.Invoke(builder);
    }

    /// <summary>
    /// The link of the last mail that went to the given address.
    /// </summary>
    public string LastLink(string to)
    {
        lock (Mails)
            return Mails.Last(m => m.Contains(to)).Split('\n').Last().Trim();
    }

    private sealed class MailLog(List<string> mails) : ILoggerProvider, ILogger
    {
        public ILogger CreateLogger(string categoryName) => this;
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
        public bool IsEnabled(LogLevel logLevel) => true;
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            var text = formatter(state, exception);
            if (text.StartsWith("Mail to"))
                lock (mails) mails.Add(text);
        }
        public void Dispose() { }
    }
}

/// <summary>
/// An API host whose answers on one path fail as an unreachable server's do: the client's call
/// throws an HttpRequestException.
/// </summary>
public sealed class Unreachable(string path) : IStartupFilter
{
    public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app =>
    {
        app.Use(async (context, go) =>
        {
            if (context.Request.Path.StartsWithSegments(path))
                throw new HttpRequestException("The server can't be reached.");
            await go();
        });
        next(app);
    };

    /// <summary>The change to a <see cref="ClientContext"/>'s API host.</summary>
    public static Action<IWebHostBuilder> At(string path) => api => api.ConfigureServices(s => s.AddSingleton<IStartupFilter>(new Unreachable(path)));
}

/// <summary>
/// Renders the real pages with the services registered as the client's Program.cs registers
/// them, against the API replacement; the browser's local storage is a dictionary.
/// </summary>
public class ClientContext : BunitContext
{
    public ApiFactory Api { get; }

    public Dictionary<string, string> LocalStorage => storage.Items;

    private readonly LocalStorageGet storage = new();

    /// <summary>
    /// This context's offline store, a temporary file deleted on dispose.
    /// </summary>
    public string OfflineDatabasePath { get; } = Path.Combine(Path.GetTempPath(), $"talrino-offline-{Guid.NewGuid():N}.db3");

    public ClientContext() : this(null)
    {
    }

    /// <param name="configureApi">changes to this test's API host (see <see cref="ApiFactory"/>)</param>
    public ClientContext(Action<IWebHostBuilder>? configureApi)
    {
        Api = new ApiFactory(configureApi);
        // bunit's stand-ins for authorization give way to the real services that Init adds.
        Services.RemoveAll<IAuthorizationService>();
        Services.RemoveAll<IAuthorizationPolicyProvider>();
        // One client per scope, as Program.cs registers it; a scope disposes the client it made.
        Services.AddScoped(sp => Api.CreateClient());
        Services.AddSingleton(sp => new ConnectivityService(Api.CreateClient()));
        Services.AddSingleton<IFileSaver>(FileSaver.Default);
        Services.AddScoped<iClientService, ClientService>();
        Services.AddSingleton<iOfflineService>(sp => new OfflineService(OfflineDatabasePath));
        UIServiceInit.Init(Services);

        JSInterop.Mode = JSRuntimeMode.Loose;
        JSInterop.AddInvocationHandler(storage);
        // The matchers keep what the page writes; matching twice writes the same value again.
        JSInterop.SetupVoid("localStorage.setItem", inv => { LocalStorage[(string)inv.Arguments[0]!] = (string)inv.Arguments[1]!; return true; }).SetVoidResult();
        JSInterop.SetupVoid("localStorage.removeItem", inv => LocalStorage.Remove((string)inv.Arguments[0]!) || true).SetVoidResult();
    }

    /// <summary>
    /// A WaitFor timeout for steps that go through the API host (bunit's default is one second);
    /// also the default of every WaitFor, as a loaded machine runs many hosts at once.
    /// </summary>
    public static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    static ClientContext()
    {
        DefaultWaitTimeout = Wait;
    }

    public NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    public IAuthenticationService Auth => Services.GetRequiredService<IAuthenticationService>();

    /// <summary>
    /// Opens a mailed link's page address (path and query) in the client, as a click on the link does.
    /// </summary>
    public void Follow(string link) => Navigation.NavigateTo(new Uri(link).PathAndQuery.TrimStart('/'));

    /// <summary>
    /// The query values of the last link mailed to the address; the token decoded as the pages decode it.
    /// </summary>
    public (string UserId, string Token) MailedToken(string to)
    {
        var query = QueryHelpers.ParseQuery(new Uri(Api.LastLink(to)).Query);
        return (query["userid"].ToString(), Base64UrlEncoder.Decode(query["token"].ToString()));
    }

    /// <summary>
    /// Registers a user (e-mail userName@example.com) and confirms the address with the mailed
    /// link's values, through the client's AuthenticationService.
    /// </summary>
    public async Task RegisterAsync(string userName, string password = "secret1")
    {
        var email = userName + "@example.com";
        var created = await Auth.CreateAccount(new CreateAccountDto { UserName = userName, Email = email, Password = password, ConfirmPassword = password });
        if (!created.Flag) throw new InvalidOperationException(created.Message);
        var (userId, token) = MailedToken(email);
        var confirmed = await Auth.ConfirmationEmail(new ConfirmationEmailDto { UserId = userId, Token = token });
        if (!confirmed.Flag) throw new InvalidOperationException(confirmed.Message);
    }

    /// <summary>
    /// <see cref="RegisterAsync"/>, then logs in through the client's AuthenticationService; the
    /// tokens land in <see cref="LocalStorage"/>.
    /// </summary>
    public async Task<LoginResponse> LogInNewUserAsync(string userName, string password = "secret1")
    {
        await RegisterAsync(userName, password);
        var login = await Auth.LoginAccount(new LoginAccountDto { UserName = userName, Password = password });
        if (!login.Flag) throw new InvalidOperationException(login.Message);
        return login;
    }

    /// <summary>
    /// The titles and messages of the notifications the pages raised, one a line.
    /// </summary>
    public string Notices => string.Join("\n", (Services.GetRequiredService<INotificationService>().Notifications ?? new())
        .SelectMany(g => g.Notifications.Select(n => $"{g.Title}: {n.Title} {n.Message}")));

    /// <summary>
    /// Renders a page inside the cascading authentication state, as Routes.razor does.
    /// </summary>
    public IRenderedComponent<CascadingAuthenticationState> RenderPage<TPage>(Action<ComponentParameterCollectionBuilder<TPage>>? parameters = null)
        where TPage : IComponent
    {
        return Render<CascadingAuthenticationState>(p => p.AddChildContent<TPage>(parameters ?? (_ => { })));
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            Api.Dispose();
            File.Delete(OfflineDatabasePath);
        }
    }

    /// <summary>
    /// Answers localStorage.getItem from the values that setItem and removeItem left.
    /// </summary>
    private sealed class LocalStorageGet : JSRuntimeInvocationHandlerBase<string?>
    {
        public Dictionary<string, string> Items { get; } = new();

        public LocalStorageGet() : base(inv => inv.Identifier == "localStorage.getItem", false)
        {
        }

        protected override Task<string?> HandleAsync(JSRuntimeInvocation invocation)
        {
            Items.TryGetValue((string)invocation.Arguments[0]!, out var value);
            SetResultBase(value);
            return base.HandleAsync(invocation);
        }
    }
}
