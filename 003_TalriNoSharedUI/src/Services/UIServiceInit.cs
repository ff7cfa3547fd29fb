/*
 * Registers the shared UI services into a dependency-injection container in one call. Most
 * services are scoped, so each scope gets its own instance; OpenPoiOnWebService,
 * ActionTimerService and the client configuration service are singletons shared by every consumer.
 */
using Microsoft.Extensions.DependencyInjection;

namespace TalriNo.SharedUI.Services;

using Microsoft.AspNetCore.Components.Authorization;
using TalriNo.SharedUI.Authentication;
using TalriNo.Shared.Managers;
using BlazorBootstrap;
using Blazored.LocalStorage;

public static class UIServiceInit
{
    public static void Init(IServiceCollection Services)
    {
        // APITalriNoService is the iTalriNoService that UserSettingService uses for server reads
        // and writes.
        Services.AddScoped<iTalriNoService, APITalriNoService>();
        Services.AddScoped<iHttpService, HttpService>();        
             
        Services.AddAuthorizationCore();
        Services.AddBlazoredLocalStorage();

        // Authorization core plus this provider supply the login state that UserSettingService
        // reads through AuthenticationStateProvider.
        Services.AddScoped<AuthenticationStateProvider, CustomAuthenticationStateProvider>();
        Services.AddScoped<IAuthenticationService, AuthenticationService>();

        Services.AddLocalization();

        Services.AddBlazorBootstrap();

        Services.AddScoped<Shared.Notifications.INotificationService, Shared.Notifications.NotificationService>();

        Services.AddScoped<ICurrentTripService, CurrentTripService>();
        Services.AddScoped<ICurrentCheckListService, CurrentCheckListService>();

        Services.AddScoped<IUserSettingService, UserSettingService>();

        Services.AddScoped<ILayoutService, LayoutService>();

        Services.AddSingleton<OpenPoiOnWebService>();

        Services.AddSingleton<ActionTimerService>();

        Services.AddSingleton<IClientConfigurationService, ClientConfigurationService>();
    }
}
