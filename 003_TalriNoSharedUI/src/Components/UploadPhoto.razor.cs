using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Security.Claims;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Authentication;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Components;

public class UploadPhoto : JSComponentBase
{
    //https://www.dropzone.dev/js/

    [Parameter]
    public EventCallback OnClose { get; set; }

    /// <summary>
    /// This is handed to the script on every initialize, so it has to stay alive until the
    /// component is disposed.
    /// </summary>
    private DotNetObjectReference<UploadPhoto> objRef = default!;

    private string userId = default;
    private string title = UI.UploadPhoto_Title;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Modal>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddComponentParameter(2, "Size", ModalSize.Regular);
        builder.AddComponentParameter(3, "OnHidden", EventCallback.Factory.Create(this, OnModalHidingAsync));
        builder.AddComponentParameter(4, "Fullscreen", ModalFullscreen.SmallDown);
        builder.AddAttribute(5, "BodyTemplate", new RenderFragment(body =>
        {
            body.OpenElement(6, "form");
            body.AddAttribute(7, "method", "post");
            body.AddAttribute(8, "enctype", "multipart/form-data");
            body.AddAttribute(9, "id", "imageUploadForm");
            body.AddAttribute(10, "class", "dropzone");
            body.OpenElement(11, "div");
            body.AddAttribute(12, "class", "dz-message");
            body.AddAttribute(13, "data-dz-message");
            body.OpenElement(14, "span");
            body.AddContent(15, new MarkupString(UI.UploadPhoto_Info));
            body.CloseElement();
            body.CloseElement();
            body.CloseElement();
        }));
        builder.AddAttribute(16, "FooterTemplate", new RenderFragment(footer =>
        {
            footer.OpenComponent<Button>(17);
            footer.AddComponentParameter(18, "Color", ButtonColor.Secondary);
            footer.AddComponentParameter(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            footer.AddAttribute(20, "ChildContent", new RenderFragment(content => content.AddContent(21, UI._Close)));
            footer.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(22, value => modal = (Modal)value);
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }
    protected override async Task OnInitializedAsync()
    {
        // The null check means a reference is only created when none exists yet.
        if (objRef == null)
        {
            objRef = DotNetObjectReference.Create(this);
        }
        var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
        ClaimsPrincipal user = authState.User;
        if (user.Identity != null && user.Identity.IsAuthenticated)
        {
            // userId stays null for anonymous users or when the NameIdentifier claim is missing.
            userId = user.FindFirst(c => c.Type == ClaimTypes.NameIdentifier)?.Value;
        }
        await base.OnInitializedAsync();
    }

    protected override async ValueTask DisposeAsyncCore(bool disposing)
    {
        if (disposing)
        {
            // Released only on a disposing call, after which the script can no longer call back
            // into this component through it.
            objRef?.Dispose();
        }
        await base.DisposeAsyncCore(disposing);
    }

    private Modal modal = default!;

    public async Task ShowModal(Trip trip)
    {
        // Only the trip overload refreshes the connection before uploading, while the point
        // overload goes straight to showing the modal.
        await CurrentTripService.RefreshConnectionBeforeUploadingPhotos();
        await modal.ShowAsync();
        
        // The token is fetched on each opening, so every upload session receives the one current
        // at that moment.
        var token = await authenticationService.GetActualToken();
        await JSRuntime.InvokeVoidAsync("window.sharedui.uploadzone.initialize", objRef, trip.Guid, 0, httpService.GetAPIBaseAddress(), token);
    }

    public async Task ShowModal(Poi poi)
    {
        await modal.ShowAsync();

        
        var token= await authenticationService.GetActualToken();
        // The point's own Trip supplies the Guid, and poi.Id takes the place of the 0 used for
        // trip-level uploads.
        await JSRuntime.InvokeVoidAsync("window.sharedui.uploadzone.initialize", objRef, poi.Trip.Guid, poi.Id, httpService.GetAPIBaseAddress(), token);
    }

    private async Task Close()
    {
        await HideModal();
    }

    [Inject]
    private IAuthenticationService authenticationService { get; set; } = default!;

    [Inject]
    private iHttpService httpService { get; set; } = default!;

    public async Task HideModal()
    {
        await modal.HideAsync();
    }

    private async Task OnModalHidingAsync()
    {
        await OnClose.InvokeAsync();
        // The parent's OnClose runs before the script-side dispose call.
        await JSRuntime.InvokeVoidAsync("window.sharedui.uploadzone.dispose");
    }
}
