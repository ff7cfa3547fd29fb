// The start of the client: the phone app hosts the TalriNo.SharedUI components in a web view; here
// ASP.NET Core hosts them with interactive server rendering, which runs the same .NET code and
// renders into a browser.
using System.Globalization;
using CommunityToolkit.Maui.Storage;
using Microsoft.Extensions.FileProviders;
using Microsoft.Maui.Storage;
using TalriNo.ClientMaui.Components;
using TalriNo.SharedUI.Services;

var builder = WebApplication.CreateBuilder(args);
// Serves the component libraries' _content files from their build output when run from source.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents().AddInteractiveServerComponents();

var apiBaseAddress = new Uri(builder.Configuration["ApiBaseAddress"] ?? "http://127.0.0.1:5080/");
builder.Services.AddScoped(sp => new HttpClient { BaseAddress = apiBaseAddress });
builder.Services.AddSingleton(sp => new ConnectivityService(
    new HttpClient { BaseAddress = apiBaseAddress }, sp.GetService<ILogger<ConnectivityService>>()));
builder.Services.AddSingleton<IFileSaver>(FileSaver.Default);
builder.Services.AddScoped<iClientService, ClientService>();
builder.Services.AddSingleton<iOfflineService>(sp => new OfflineService(builder.Configuration["OfflineDatabasePath"]));
UIServiceInit.Init(builder.Services);

// ClientService saves the chosen language under "blazorCulture" and reloads the app.
var culture = Preferences.Get("blazorCulture", "");
if (!string.IsNullOrEmpty(culture))
{
    CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(culture);
    CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(culture);
}

var app = builder.Build();

if (!app.Environment.IsDevelopment())
{
    app.UseExceptionHandler("/500", createScopeForErrors: true);
}
// An address that no page answers, loaded directly, shows the 404 page (Routes' NotFoundPage).
app.UseStatusCodePagesWithReExecute("/404", createScopeForStatusCodePages: true);
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules")),
    RequestPath = "/lib"
});
app.UseAntiforgery();

app.MapStaticAssets();
// As in the phone's web view, a page's [Authorize] is checked by the router (Routes' AuthorizeRouteView),
// not by the endpoint: the host has no authentication of its own.
app.MapRazorComponents<App>()
    .AllowAnonymous()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(TalriNo.SharedUI.Layout.MainLayout).Assembly);

app.Run();

/// <summary>Visible to WebApplicationFactory in the tests.</summary>
public partial class Program { }
