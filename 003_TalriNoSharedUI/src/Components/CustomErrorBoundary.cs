using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Components;

/// <summary>
/// Catches exceptions thrown inside ChildContent. It never shows error markup. It logs the error,
/// then always navigates away.
/// </summary>
public class CustomErrorBoundary : ErrorBoundary
{
    [Inject]
    private iTalriNoService apiService { get; set; }

    [Inject]
    private iClientService clientService { get; set; }

    [Inject]
    private iOfflineService OfflineService { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }
    [Inject]
    private NavigationManager navManager { get; set; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        // Replaces the base rendering with no error markup: after an error nothing is rendered,
        // so the failing content is not rendered again, until the navigation below brings new
        // content (OnParametersSet).
        if (CurrentException == null)
            builder.AddContent(0, ChildContent);
    }

    protected override void OnParametersSet() => Recover();

    protected override async Task OnErrorAsync(Exception exception)
    {
        // Log locally to browser console
        await JSRuntime.InvokeVoidAsync("console.error", $"Error: {exception.Message}");
        await JSRuntime.InvokeVoidAsync("console.error", $"Stack Trace: {exception.StackTrace}");

        // Log to server if possible (dont fail here)
        try
        {
            // Server logging is skipped while offline. Any failure is swallowed so the redirect
            // below still happens.
            if (clientService.IsOnline())
                await apiService.ActionLogInsertAsync(new ActionLogInsertDto()
                {
                    Type = enmActionLogType.altError,
                    Message = exception.ToString()
                });
        }
        catch (Exception)
        {
        }

        // redirect to Offline page if it's an HTTP error and the offline service is available
        if ((exception is HttpRequestException && OfflineService.IsOfflineServiceAvailable()))
        {
            // Only an HttpRequestException with the offline service available goes to the offline
            // page. Every other error goes to the relative route "500".
            navManager.NavigateTo_OfflineControlWithError();
            return;
        }

        // otherwise redirect to 500 page
        navManager.NavigateTo("500");
    }

}
