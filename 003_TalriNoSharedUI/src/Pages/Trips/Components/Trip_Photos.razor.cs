/*
 * Shows the trip's photos in a collapsible section that starts collapsed when neither the
 * whole-trip collection nor the trip's own gallery has photos. A checkbox switches between showing
 * the whole-trip gallery and showing only the trip gallery. In both modes a trip gallery component
 * is rendered, so EditPhotos has a target. The menu opens the UploadPhoto modal; once it closes,
 * the trip is reloaded and the section expanded.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Components.ResponsiveMenu;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Trips.Components;

public class Trip_Photos : JSComponentBaseWithService
{
    [Inject] private iOfflineService OfflineService { get; set; }

    /// <summary>
    /// wholeTripPhotoGallery holds the whole-trip gallery, and photoGallery holds the trip's own
    /// gallery, which EditPhotos acts on.
    /// </summary>
    PhotoGallery_Detail? wholeTripPhotoGallery;
    PhotoGallery_Detail? photoGallery;
    /// <summary>
    /// Backing cache for the PhotosForWholeTrip property. It is created on first access and
    /// replaced in OnReloadTrip.
    /// </summary>
    private PhotosForWholeTrip _photosForWholeTrip;
    /// <summary>
    /// Filled by the component reference capture in BuildRenderTree, so it stays null until the
    /// first render has been applied.
    /// </summary>
    private UploadPhoto uploadPhoto {
        get;
        set;
    }

    /// <summary>
    /// Starts true, so the whole-trip gallery shows on first render; the checkbox binding updates
    /// it.
    /// </summary>
    private bool showPhotosForWholeTrip = true;
    private CollapsibleSection? collapsibleSection;

    /// <summary>
    /// Builds the wrapper from the current trip on first access and returns that same instance
    /// afterwards.
    /// </summary>
    public PhotosForWholeTrip PhotosForWholeTrip
    {
        get
        {
            if (_photosForWholeTrip == null)
            {
                _photosForWholeTrip = new PhotosForWholeTrip(CurrentTripService.Trip);
            }
            return _photosForWholeTrip;
        }
    }


    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CollapsibleSection>(0);
        builder.AddAttribute(1, "Title", UI.TripDetailPhotos_Photos);
        // HasAnyPhotos is evaluated on every render and logs its result to the browser console
        // each time.
        builder.AddAttribute(2, "IsCollapsed", !HasAnyPhotos);
        builder.AddAttribute(3, "ResponsiveMenuContent", (RenderFragment)(menu => {

            menu.OpenComponent<ResponsiveMenu>(4);
            menu.AddAttribute(5, "HasEditPermission", CurrentTripService.UserCanEditTrip());
            menu.AddAttribute(6, "ChildContent", (RenderFragment)(items => {
                items.OpenComponent<ResponsiveMenuItem>(7);
                items.AddAttribute(8, "Icon", "fa-solid fa-image");
                items.AddAttribute(9, "Text", UI.TripDetailPhotos_AddPhoto);
                items.AddAttribute(10, "OnClick", EventCallback.Factory.Create(this, ShowUploadPhoto));
                items.AddAttribute(11, "ShowInMainMenu", true);
                items.CloseComponent();
                items.AddMarkupContent(12, "\r\n            ");
                items.OpenComponent<ResponsiveMenuItem>(13);
                items.AddAttribute(14, "Icon", "fa-solid fa-edit");
                items.AddAttribute(15, "Text", UI.TripDetailPhotos_EditPhoto);
                items.AddAttribute(16, "OnClick", EventCallback.Factory.Create(this, EditPhotos));
                // The edit item is hidden when the trip has no PhotoGallery, since EditPhotos
                // works on the trip's own gallery.
                items.AddAttribute(17, "IsVisible", CurrentTripService.Trip.PhotoGallery != null);
                items.CloseComponent();
            }
            ));
            menu.SetKey(CurrentTripService.Trip.BlazorKey);
            menu.CloseComponent();
        }
        ));
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(content => {
            {
                content.OpenElement(19, "div");
                content.AddAttribute(20, "class", "form-check mb-3");
                content.OpenElement(21, "input");
                content.AddAttribute(22, "class", "form-check-input");
                content.AddAttribute(23, "type", "checkbox");
                content.AddAttribute(24, "id", "chbShowPhotosForWholeTrip");
                // The value, the onchange binder and SetUpdatesAttributeName form a two-way
                // binding. The renderer knows the change event updates "checked", and the binder
                // writes the new value into showPhotosForWholeTrip before the re-render.
                content.AddAttribute(25, "checked", BindConverter.FormatValue(showPhotosForWholeTrip));
                content.AddAttribute(26, "onchange", EventCallback.Factory.CreateBinder(this, value => showPhotosForWholeTrip = value, showPhotosForWholeTrip));
                content.SetUpdatesAttributeName("checked");
                content.CloseElement();

                content.AddMarkupContent(27, "\r\n            ");

                content.OpenElement(28, "label");
                content.AddAttribute(29, "class", "form-check-label");
                content.AddAttribute(30, "for", "chbShowPhotosForWholeTrip");
                content.AddContent(31, UI.TripDetailPhotos_ShowAllPhotos);
                content.CloseElement();

                content.CloseElement();

                if (showPhotosForWholeTrip)
                {
                    content.OpenComponent<PhotoGallery_Detail>(32);
                    content.AddAttribute(33, "PhotosForWholeTrip", PhotosForWholeTrip);
                    content.AddAttribute(34, "height", 100);
                    content.AddComponentReferenceCapture(35, (value) =>
                    {
                        wholeTripPhotoGallery = (PhotoGallery_Detail)value;
                    }
                    );
                    content.CloseComponent();

                    content.AddMarkupContent(36, "\r\n            ");

                    // The trip's own gallery is still rendered here, with Display set to false.
                    // This keeps photoGallery captured, so the Edit menu item works while the
                    // whole-trip view is shown.
                    content.OpenComponent<PhotoGallery_Detail>(37);
                    content.AddAttribute(38, "Trip", CurrentTripService.Trip);
                    content.AddAttribute(39, "height", 100);
                    content.AddAttribute(40, "Display", (bool?)false);
                    content.AddComponentReferenceCapture(41, (value) =>
                    {
                        photoGallery = (PhotoGallery_Detail)value;
                    }
                    );
                    content.CloseComponent();
                }
                else
                {
                    // With the checkbox cleared, only the trip gallery is rendered, and it
                    // captures into the same photoGallery field.
                    content.OpenComponent<PhotoGallery_Detail>(42);
                    content.AddAttribute(43, "Trip", CurrentTripService.Trip);
                    content.AddAttribute(44, "height", 100);
                    content.AddComponentReferenceCapture(45, (value) =>
                    {
                        photoGallery = (PhotoGallery_Detail)value;
                    }
                    );
                    content.CloseComponent();

                }
            }

        }
        ));
        // UploadPhotoOnClosed needs this reference to expand the section.
        builder.AddComponentReferenceCapture(46, (value) =>
        {
            collapsibleSection = (CollapsibleSection)value;
        }
        );
        builder.CloseComponent();

        builder.AddMarkupContent(47, "\r\n\r\n   \r\n  \r\n\r\n");

        // Placed outside the collapsible section, so the modal is present even while the section
        // is collapsed.
        builder.OpenComponent<UploadPhoto>(48);
        builder.AddAttribute(49, "OnClose", EventCallback.Factory.Create(this, UploadPhotoOnClosed));
        builder.AddComponentReferenceCapture(50, (value) =>
        {
            uploadPhoto = (UploadPhoto)value;
        }
        );
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        CurrentTripService.TripReloaded += OnReloadTrip;
    }

    /// <summary>
    /// A new PhotosForWholeTrip is built before re-rendering, because the cached one holds the Trip
    /// value from when it was created.
    /// </summary>
    private void OnReloadTrip()
    {
        _photosForWholeTrip = new PhotosForWholeTrip(CurrentTripService.Trip);
        StateHasChanged();
    }

    protected override async ValueTask DisposeAsyncCore(bool disposing)
    {
        if (disposing)
        {
            CurrentTripService.TripReloaded -= OnReloadTrip; // Deabonnieren
        }
        await base.DisposeAsyncCore(disposing);
    }

    async Task ShowUploadPhoto()
    {
        // Does nothing when no trip is loaded. uploadPhoto must already have been captured, which
        // happens on first render.
        if (CurrentTripService.Trip != null)
        {
            await uploadPhoto.ShowModal(CurrentTripService.Trip);
        }
    }

    async Task UploadPhotoOnClosed()
    {
        // The trip is reloaded first so the uploaded photo is in the data. Then the section is
        // expanded to show it, even if it started collapsed.
        await CurrentTripService.ReloadTrip(null);
        await collapsibleSection.Expand();

    }

    async Task EditPhotos()
    {
        // Targets the trip's own gallery in both checkbox modes, not the whole-trip gallery.
        await photoGallery.EditPhotoGallery();
    }

    private bool HasAnyPhotos
    {
        get
        {
            // A null at any step yields a null count, and the lifted comparison null > 0 is false,
            // so a missing gallery counts as no photos.
            var hasAnyPhotoForWholeTrip = PhotosForWholeTrip.PhotoGallery?.Photos?.Count > 0;
            var isAnyPhotoForTrip = CurrentTripService.Trip.PhotoGallery?.Photos?.Count > 0;
            bool result = hasAnyPhotoForWholeTrip || isAnyPhotoForTrip;

            this.LogToBrowserConsole("HasAnyPhotos: " + result.ToString());
            return result;
        }
    }

}
