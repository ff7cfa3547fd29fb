/*
 * Renders the photo gallery of a Poi, Trip or PhotosForWholeTrip as thumbnail links to full-size
 * images and starts a JS lightbox on them. The container's CSS class is UseId or the inherited Id,
 * and the same value is passed to the lightbox init. That init runs after the first render and
 * again on each TripReloaded event. A PhotoGallery_Edit is always rendered beside the gallery so
 * that EditPhotoGallery can open it.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Pages.Base;

namespace TalriNo.SharedUI.Components
{

    public class PhotoGallery_Detail : JSComponentBase
    {
        [Parameter] public Trip? Trip { get; set; }
        [Parameter] public PhotosForWholeTrip? PhotosForWholeTrip { get; set; }
        [Parameter] public Poi? Poi { get; set; }

        [Parameter] public string? UseId { get; set; } = default!;
        [Parameter] public bool? Display { get; set; } = default;

        /// <summary>
        /// Precedence is Poi, then Trip, then PhotosForWholeTrip. With none set, this throws, and
        /// BuildRenderTree reads it on every render, so at least one must be given.
        /// </summary>
        IObjectWithPhotoGallery objectWithPhotoGallery
        {
            get
            {
                if (Poi != null) return Poi;
                if (Trip != null) return Trip;
                if (PhotosForWholeTrip != null) return PhotosForWholeTrip;
                throw new Exception("No object.");
            }
        }
        [Parameter] public int width { get; set; }
        [Parameter] public int height { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing is rendered when there are no photos or Display is explicitly false. A null
            // Display counts as shown.
            if (objectWithPhotoGallery.PhotoGallery?.Photos?.Count > 0 && Display != false)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", (UseId ?? Id) + " gallery");
                foreach (var photo in objectWithPhotoGallery.PhotoGallery.Photos)
                {
                    builder.OpenElement(2, "a");
                    // The link uses GetImageUrl with both extra arguments null. The thumbnail
                    // below passes 100 as the third argument instead.
                    builder.AddAttribute(3, "href", CurrentTripService.GetImageUrl(photo.FileGuid, null, null));
                    builder.OpenElement(4, "img");
                    builder.AddAttribute(5, "src", CurrentTripService.GetImageUrl(photo.FileGuid, null, 100));
                    builder.AddAttribute(6, "alt");
                    builder.AddAttribute(7, "loading", "lazy");
                    builder.AddAttribute(8, "title", photo.Description);
                    builder.AddAttribute(9, "class", "rounded");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Rendered outside the photo check, so the reference used by EditPhotoGallery exists
            // even for an empty gallery.
            builder.OpenComponent<PhotoGallery_Edit>(10);
            builder.AddComponentReferenceCapture(11, value => photoGallery_Edit = (PhotoGallery_Edit)value);
            builder.CloseComponent();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await JSRuntime.InvokeVoidAsync("window.sharedui.lightbox.init", UseId ?? Id);
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Reloading a trip re-runs the lightbox init on the same container class. The
            // subscription is removed in DisposeAsyncCore.
            CurrentTripService.TripReloaded += OnReloadTrip;
        }

        void OnReloadTrip()
        {
            JSRuntime.InvokeVoidAsync("window.sharedui.lightbox.init", UseId ?? Id);
        }

        protected override async ValueTask DisposeAsyncCore(bool disposing)
        {
            if (disposing)
            {
                CurrentTripService.TripReloaded -= OnReloadTrip;
            }
            await base.DisposeAsyncCore(disposing);
        }



        PhotoGallery_Edit photoGallery_Edit = default!;
        /// <summary>
        /// If both Poi and Trip are set, the editor is opened for Poi. With only
        /// PhotosForWholeTrip set, nothing opens.
        /// </summary>
        public async Task EditPhotoGallery()
        {
            if (this.Poi != null)
            {
                await photoGallery_Edit.ShowModal(Poi);

            }
            else if (this.Trip != null)
            {
                await photoGallery_Edit.ShowModal(Trip);
            }

        }
    }
}
