using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Pages.Base;

namespace TalriNo.SharedUI.Components;

public class TDImage : JSComponentBaseWithService
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (showImage)
        {
            if (MainTripImage)
            {
                builder.OpenElement(0, "img");
                builder.AddAttribute(1, "style", styleParam);
                builder.AddAttribute(2, "class", "rounded");
                builder.AddAttribute(3, "src", CurrentTripService.GetImageUrl(CurrentTripService.Trip!.MainPhotoGuid, width, height));
                builder.AddAttribute(4, "id", Id);
                builder.AddAttribute(5, "title", CurrentTripService.Trip.Name);
                builder.CloseElement();
            }
            else
            {
                // A null imageIndex picks the first photo. showImage only proves the list is
                // non-empty, so callers must keep imageIndex below Photos.Count.
                var photo = objectWithPhotoGallery!.PhotoGallery.Photos[imageIndex ?? 0];
                builder.OpenElement(6, "img");
                builder.AddAttribute(7, "style", styleParam);
                builder.AddAttribute(8, "class", "rounded");
                builder.AddAttribute(9, "src", CurrentTripService.GetImageUrl(photo.FileGuid, width, height));
                builder.AddAttribute(10, "id", Id);
                builder.AddAttribute(11, "title", photo.Description);
                builder.CloseElement();
            }
        }
        else if (!string.IsNullOrEmpty(noImageSrc))
        {
            builder.OpenElement(12, "img");
            builder.AddAttribute(13, "style", styleParam);
            // A trailing space is appended, so the fallback image's id never equals Id itself.
            builder.AddAttribute(14, "id", Id + " ");
            builder.AddAttribute(15, "src", noImageSrc);
            builder.CloseElement();
        }
    }

    [Parameter]
    public IObjectWithPhotoGallery? objectWithPhotoGallery { get; set; } = default!;

    [Parameter]
    public int width { get; set; } = 0;
    [Parameter]
    public int height { get; set; } = 0;
    [Parameter]
    public int? imageIndex { get; set; }
    [Parameter]
    public bool MainTripImage { get; set; } = false;

    [Parameter]
    public string styleParam { get; set; } = "";

    [Parameter]
    public string noImageSrc { get; set; } = "";
    private bool showImage
    {
        get
        {
            if (MainTripImage)
            {
                return !string.IsNullOrEmpty(CurrentTripService.Trip?.MainPhotoGuid);
            }
            else
            {
                // A null gallery or null PhotoGallery makes the comparison false, so the fallback
                // path is taken.
                return objectWithPhotoGallery?.PhotoGallery?.Photos.Count > 0;
            }
        }

    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    [Inject]
    private IJSRuntime JS { get; set; } = default!;

    
}
