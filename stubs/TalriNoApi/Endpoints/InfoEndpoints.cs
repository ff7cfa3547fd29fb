// Part of TalriNoApi, the stand-in for the unreachable TalriNo API server (see Program.cs).
using System.Security.Claims;
using TalriNo.Shared;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Managers;
using TalriNo.Shared.Models;

namespace TalriNoApi.Endpoints;

/// <summary>
/// The API version, the client configuration, the user's settings, the client's error log and
/// the address suggestions.
/// </summary>
public static class InfoEndpoints
{
    public static void MapInfoEndpoints(this WebApplication app)
    {
        // The client parses the plain number; HEAD serves its connectivity probe.
        app.MapMethods("/api/Version/GetRequestedAPIVersion", [HttpMethods.Get, HttpMethods.Head],
            () => Results.Text(VersionManager.APIVersion.ToString()));

        app.MapGet("/api/configuration", (IConfiguration configuration) => Api.Reply(new TalriNoConfigurationDto
        {
            Configuration = { ["MapyCz:ApiKey"] = configuration["MapyCz:ApiKey"] ?? "" },
        }));

        app.MapGet("/api/UserSetting/Get", (ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync) return Api.Reply(Setting(store, caller.UserId()!));
        }).RequireAuthorization();

        app.MapPut("/api/UserSetting/Update", (UserSettingUpdateDto dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var setting = Setting(store, caller.UserId()!);
                Store.CheckConcurrency(setting, dto.ConcurrencyCheck);
                setting.LastMap = dto.LastMap;
                setting.LastTrip = dto.LastTrip;
                setting.LastDay = dto.LastDay;
                setting.LastOnlineTripListFilter = dto.LastOnlineTripListFilter;
                Store.Touch(setting);
                return Api.Saved(setting);
            }
        }).RequireAuthorization();

        // Errors the client reports; anonymous callers too.
        app.MapPost("/api/ActionLog/Insert", (ActionLogInsertDto dto, Store store, ILogger<ActionLog> logger) =>
        {
            lock (store.Sync) store.ActionLogs.Add(store.New(new ActionLog { Type = dto.Type, Message = dto.Message }));
            logger.LogWarning("Client reports ({Type}): {Message}", dto.Type, dto.Message);
            return Api.Done();
        });

        // Stand-in for the outside address search: places found among the stored pois and trips.
        app.MapGet("/api/Suggest", (string? query, string? apikey, Store store) =>
        {
            var items = new List<object>();
            if (!string.IsNullOrWhiteSpace(query))
            {
                bool Matches(string? text) => text?.Contains(query.Trim(), StringComparison.CurrentCultureIgnoreCase) == true;
                lock (store.Sync)
                {
                    foreach (var trip in store.Trips)
                    {
                        if (Matches(trip.Name) && trip.Pois.FirstOrDefault() is { } first)
                            items.Add(Item(trip.Name, "Trip", first, "trip", first.Title));
                        items.AddRange(trip.Pois.Where(p => Matches(p.Title)).Select(p => Item(p.Title, "Place", p, "poi", trip.Name)));
                    }
                }
            }
            return Api.Reply(new { items = items.Take(10) });
        });
    }

    private static object Item(string name, string label, Poi at, string type, string location) =>
        new { name, label, position = new { lon = at.Longitude, lat = at.Latitude }, type, location };

    /// <summary>The user's settings, made on the first read.</summary>
    private static UserSetting Setting(Store store, string userId)
    {
        var setting = store.UserSettings.FirstOrDefault(s => s.ApplicationUserId == userId);
        if (setting == null)
            store.UserSettings.Add(setting = store.New(new UserSetting { ApplicationUserId = userId }));
        return setting;
    }
}
