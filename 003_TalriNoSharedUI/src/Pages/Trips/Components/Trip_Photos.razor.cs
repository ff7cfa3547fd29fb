using Microsoft.AspNetCore.Components;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Components.ResponsiveMenu;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Trips.Components;

/// <summary>
/// Photo section of the trip detail. It shows either the whole-trip photos or only the trip's own
/// gallery, with menu actions to upload and edit.
/// </summary>
public class Trip_Photos : JSComponentBaseWithService
{
    [Inject] private iOfflineService OfflineService { get; set; }

    /// <summary>
    /// photoGallery2 holds the whole-trip gallery, and photoGallery holds the trip's own gallery,
    /// which EditPhotos acts on.
    /// </summary>
    PhotoGallery_Detail? photoGallery2;
    PhotoGallery_Detail? photoGallery;
    private PhotosForWholeTrip _photosForWholeTrip;
    private UploadPhoto2 uploadPhoto {
        get;
        set;
    }

    private bool showPhotosForWholeTrip = true;
    private CollapsibleSection? collapsibleSection;

    /// <summary>
    /// This is created lazily from the current trip and cached, so each render passes the same
    /// instance. It is rebuilt only in OnReloadTrip.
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


    protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::TalriNo.SharedUI.Components.CollapsibleSection>(0);
        __builder.AddAttribute(1, "Title", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((string)(TalriNo.SharedUI.Resources.UI.TripDetailPhotos_Photos)));
        // HasAnyPhotos is evaluated on every render. The section starts collapsed only when
        // neither gallery has a photo.
        __builder.AddAttribute(2, "IsCollapsed", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((bool)(!HasAnyPhotos)));
        __builder.AddAttribute(3, "ResponsiveMenuContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {

            __builder2.OpenComponent<global::TalriNo.SharedUI.Components.ResponsiveMenu.ResponsiveMenu>(4);
            __builder2.AddAttribute(5, "HasEditPermission", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((bool)(CurrentTripService.UserCanEditTrip())));
            __builder2.AddAttribute(6, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<TalriNo.SharedUI.Components.ResponsiveMenu.ResponsiveMenuItem>(7);
                __builder3.AddAttribute(8, "Icon", "fa-solid fa-image");
                __builder3.AddAttribute(9, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((string)(TalriNo.SharedUI.Resources.UI.TripDetailPhotos_AddPhoto)));
                __builder3.AddAttribute(10, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((global::Microsoft.AspNetCore.Components.EventCallback)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, ShowUploadPhoto))));
                __builder3.AddAttribute(11, "ShowInMainMenu", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((bool)(true)));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(12, "\r\n            ");
                __builder3.OpenComponent<TalriNo.SharedUI.Components.ResponsiveMenu.ResponsiveMenuItem>(13);
                __builder3.AddAttribute(14, "Icon", "fa-solid fa-edit");
                __builder3.AddAttribute(15, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((string)(TalriNo.SharedUI.Resources.UI.TripDetailPhotos_EditPhoto)));
                __builder3.AddAttribute(16, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((global::Microsoft.AspNetCore.Components.EventCallback)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, EditPhotos))));
                // The edit item is shown only when the trip has its own PhotoGallery, since
                // EditPhotos works on that gallery.
                __builder3.AddAttribute(17, "IsVisible", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((bool)(CurrentTripService.Trip.PhotoGallery != null)));
                __builder3.CloseComponent();
            }
            ));
            // Keyed on the trip, so the menu is recreated when BlazorKey changes.
            __builder2.SetKey(CurrentTripService.Trip.BlazorKey);
            __builder2.CloseComponent();
        }
        ));
        __builder.AddAttribute(18, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            {
                __builder2.OpenElement(19, "div");
                __builder2.AddAttribute(20, "class", "form-check mb-3");
                __builder2.OpenElement(21, "input");
                __builder2.AddAttribute(22, "class", "form-check-input");
                __builder2.AddAttribute(23, "type", "checkbox");
                __builder2.AddAttribute(24, "id", "chbShowPhotosForWholeTrip");
                __builder2.AddAttribute(25, "checked", global::Microsoft.AspNetCore.Components.BindConverter.FormatValue(showPhotosForWholeTrip));
                // This two-way binding writes the checkbox state into showPhotosForWholeTrip.
                // SetUpdatesAttributeName tells Blazor that this event updates "checked".
                __builder2.AddAttribute(26, "onchange", global::Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => showPhotosForWholeTrip = __value, showPhotosForWholeTrip));
                __builder2.SetUpdatesAttributeName("checked");
                __builder2.CloseElement();

                __builder2.AddMarkupContent(27, "\r\n            ");

                __builder2.OpenElement(28, "label");
                __builder2.AddAttribute(29, "class", "form-check-label");
                __builder2.AddAttribute(30, "for", "chbShowPhotosForWholeTrip");
                __builder2.AddContent(31, TalriNo.SharedUI.Resources.UI.TripDetailPhotos_ShowAllPhotos);
                __builder2.CloseElement();

                __builder2.CloseElement();

                // In both branches a gallery bound to Trip is captured into photoGallery. In
                // whole-trip mode it is rendered with Display false, so EditPhotos has a target in
                // either mode.
                if (showPhotosForWholeTrip)
                {
                    __builder2.OpenComponent<TalriNo.SharedUI.Components.PhotoGallery_Detail>(32);
                    __builder2.AddAttribute(33, "PhotosForWholeTrip", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((TalriNo.Shared.Models.PhotosForWholeTrip)(PhotosForWholeTrip)));
                    __builder2.AddAttribute(34, "height", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((int)(100)));
                    __builder2.AddComponentReferenceCapture(35, (__value) =>
                    {
                        photoGallery2 = (TalriNo.SharedUI.Components.PhotoGallery_Detail)__value;
                    }
                    );
                    __builder2.CloseComponent();

                    __builder2.AddMarkupContent(36, "\r\n            ");

                    __builder2.OpenComponent<TalriNo.SharedUI.Components.PhotoGallery_Detail>(37);
                    __builder2.AddAttribute(38, "Trip", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((TalriNo.Shared.Models.Trip)(CurrentTripService.Trip)));
                    __builder2.AddAttribute(39, "height", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((int)(100)));
                    __builder2.AddAttribute(40, "Display", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((bool?)(false)));
                    __builder2.AddComponentReferenceCapture(41, (__value) =>
                    {
                        photoGallery = (TalriNo.SharedUI.Components.PhotoGallery_Detail)__value;
                    }
                    );
                    __builder2.CloseComponent();
                }
                else
                {
                    // This uses different sequence numbers from the other branch, so toggling the
                    // checkbox disposes the trip gallery and creates a new one.
                    __builder2.OpenComponent<TalriNo.SharedUI.Components.PhotoGallery_Detail>(42);
                    __builder2.AddAttribute(43, "Trip", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((TalriNo.Shared.Models.Trip)(CurrentTripService.Trip)));
                    __builder2.AddAttribute(44, "height", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((int)(100)));
                    __builder2.AddComponentReferenceCapture(45, (__value) =>
                    {
                        photoGallery = (TalriNo.SharedUI.Components.PhotoGallery_Detail)__value;
                    }
                    );
                    __builder2.CloseComponent();

                }
            }

        }
        ));
        // The section reference is used by UploadPhotoOnClosed to expand the section.
        __builder.AddComponentReferenceCapture(46, (__value) =>
        {
            collapsibleSection = (TalriNo.SharedUI.Components.CollapsibleSection)__value;
        }
        );
        __builder.CloseComponent();

        __builder.AddMarkupContent(47, "\r\n\r\n   \r\n  \r\n\r\n");

        // The upload dialog sits outside the collapsible section, so it is rendered whatever the
        // section's state.
        __builder.OpenComponent<global::TalriNo.SharedUI.Components.UploadPhoto2>(48);
        __builder.AddAttribute(49, "OnClose", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((global::Microsoft.AspNetCore.Components.EventCallback)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, UploadPhotoOnClosed))));
        __builder.AddComponentReferenceCapture(50, (__value) =>
        {
            uploadPhoto = (TalriNo.SharedUI.Components.UploadPhoto2)__value;
        }
        );
        __builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        CurrentTripService.TripReloaded += OnReloadTrip;
    }

    private void OnReloadTrip()
    {
        // Rebuilt from the reloaded trip. Otherwise the whole-trip gallery would keep showing the
        // previous trip's photos.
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
        // With no trip loaded the click does nothing. uploadPhoto is set only after the first
        // render.
        if (CurrentTripService.Trip != null)
        {
            await uploadPhoto.ShowModal(CurrentTripService.Trip);
        }
    }

    async Task UploadPhotoOnClosed()
    {
        // Reload first so the uploaded photo is part of the trip, then expand the section so it is
        // visible.
        await CurrentTripService.ReloadTrip(null);
        await collapsibleSection.Expand();

    }

    async Task EditPhotos()
    {
        // This edits the trip's own gallery, never the whole-trip view. photoGallery is null until
        // the section content has rendered once.
        await photoGallery.EditPhotoGallery();
    }

    private bool HasAnyPhotos
    {
        get
        {
            // A null gallery or photo list yields a null count, and null > 0 is false, so it
            // counts as no photos.
            var hasAnyPhotoForWholeTrip = PhotosForWholeTrip.PhotoGallery?.Photos?.Count > 0;
            var isAnyPhotoForTrip = CurrentTripService.Trip.PhotoGallery?.Photos?.Count > 0;
            bool result = hasAnyPhotoForWholeTrip || isAnyPhotoForTrip;

            // Logs on every read, which means on every render.
            this.LogToBrowserConsole("HasAnyPhotos: " + result.ToString());
            return result;
        }
    }

}
