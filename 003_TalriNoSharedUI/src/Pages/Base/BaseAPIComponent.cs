using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Base
{
    /// <summary>
    /// Base of the pages and components that work with the API through the shared services. It
    /// only injects those services; the derived classes call them.
    /// </summary>
    public abstract class BaseAPIComponent : ComponentBase
    {
        [Inject] protected ICurrentTripService CurrentTripService { get; set; } = default!;
        [Inject] protected IUserSettingService UserSettingService { get; set; } = default!;
        [Inject] protected INotificationService NotificationService { get; set; } = default!;
        [Inject] protected iClientService clientService { get; set; } = default!;
        [Inject] protected NavigationManager Navigation { get; set; } = default!;
        [Inject] protected AuthenticationStateProvider AuthenticationStateProvider { get; set; } = default!;
    }
}
