// TalriNoApi: a stand-in for the TalriNo API server, which is not part of this repository and
// can't be had. It is a small working replacement written from the client's calls (003
// Services/APITalriNoService.cs, HttpService.cs, UserSettingService.cs,
// ClientConfigurationService.cs, Authentication/*, 001 ClientService.cs; see
// shared census/api.md): a minimal API on the framework's own web server with an in-memory store
// that starts empty, System.Text.Json with integer enums, and the shared library's models, DTOs,
// filters and OrderingList. Failures answer with the result envelopes; mails go to the log.
// Start: dotnet run --project stubs/TalriNoApi --urls http://127.0.0.1:5080
using Microsoft.AspNetCore.Authentication.JwtBearer;
using TalriNoApi;
using TalriNoApi.Endpoints;

var builder = WebApplication.CreateBuilder(args);

builder.Services.ConfigureHttpJsonOptions(o => Api.Configure(o.SerializerOptions));
builder.Services.AddSingleton<Store>();
builder.Services.AddSingleton<Tokens>();
builder.Services.AddSingleton<Mailer>();
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer();
builder.Services.AddOptions<JwtBearerOptions>(JwtBearerDefaults.AuthenticationScheme)
    .Configure<Tokens>((options, tokens) =>
    {
        // The claim types stay as written, the long URIs the client reads.
        options.MapInboundClaims = false;
        options.TokenValidationParameters = tokens.Parameters(validateLifetime: true);
    });
builder.Services.AddAuthorization();
// The browser calls the address suggestions (and uploads) from the client's own origin.
builder.Services.AddCors(o => o.AddDefaultPolicy(p => p.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));

var app = builder.Build();

app.UseCors();
app.UseAuthentication();
app.UseAuthorization();
app.Use(Api.Envelope);

app.MapAccountEndpoints();
app.MapInfoEndpoints();
app.MapTripEndpoints();
app.MapDayEndpoints();
app.MapCommentEndpoints();
app.MapPoiEndpoints();
app.MapPhotoEndpoints();
app.MapDocumentEndpoints();
app.MapCheckListEndpoints();
app.MapPermissionEndpoints();

app.Run();

/// <summary>Visible to WebApplicationFactory in the tests.</summary>
public partial class Program { }
