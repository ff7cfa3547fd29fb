extern alias api;
using Bunit;
using CommunityToolkit.Maui.Storage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using TalriNo.SharedUI.Authentication;
using TalriNo.SharedUI.Services;

namespace TalriNo.Tests.Support;

/// <summary>
/// The API replacement in-process, with the mails it writes to its log kept for the tests.
/// </summary>
public sealed class ApiFactory : WebApplicationFactory<api::Program>
{
    public List<string> Mails { get; } = new();

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.ConfigureLogging(logging => logging.AddProvider(new MailLog(Mails)));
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
/// Renders the real pages with the services registered as the client's Program.cs registers
/// them, against the API replacement; the browser's local storage is a dictionary.
/// </summary>
public class ClientContext : BunitContext
{
    public ApiFactory Api { get; } = new();

    public Dictionary<string, string> LocalStorage => storage.Items;

    private readonly LocalStorageGet storage = new();

    public ClientContext()
    {
        // bunit's stand-ins for authorization give way to the real services that Init adds.
        Services.RemoveAll<IAuthorizationService>();
        Services.RemoveAll<IAuthorizationPolicyProvider>();
        var http = Api.CreateClient();
        Services.AddScoped(sp => http);
        Services.AddSingleton(sp => new ConnectivityService(Api.CreateClient()));
        Services.AddSingleton<IFileSaver>(FileSaver.Default);
        Services.AddScoped<iClientService, ClientService>();
        Services.AddScoped<iOfflineService, NotOfflineService>();
        UIServiceInit.Init(Services);

        JSInterop.Mode = JSRuntimeMode.Loose;
        JSInterop.AddInvocationHandler(storage);
        // The matchers keep what the page writes; matching twice writes the same value again.
        JSInterop.SetupVoid("localStorage.setItem", inv => { LocalStorage[(string)inv.Arguments[0]!] = (string)inv.Arguments[1]!; return true; }).SetVoidResult();
        JSInterop.SetupVoid("localStorage.removeItem", inv => LocalStorage.Remove((string)inv.Arguments[0]!) || true).SetVoidResult();
    }

    public NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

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
            Api.Dispose();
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
