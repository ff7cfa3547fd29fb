/*
 * Shows a modal dialog in which a GPX file is uploaded for a Poi and the geometry usage and
 * transport type are chosen, then hands the result to the parent through UpdateGeometry. ShowModal
 * must be called first: it stores the Poi, builds the PoiGeometryUpdateDto that the form controls
 * edit in place, and opens the modal captured during rendering. UploadFile reads the chosen file
 * into that DTO as text. While it reads, a busy flag shows a spinner and disables the update
 * button. Update checks the text, closes the dialog and only then invokes the callback; Cancel
 * just closes it.
 */
using System.Linq;
using System.Linq.Expressions;
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Managers;
using TalriNo.Shared.Models;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Components
{
    public class EditGeometry : ComponentBase
    {
        /// <summary>
        /// Service for displaying notifications to the user
        /// </summary>
        [Inject]
        INotificationService NotificationService { get; set; } = default!;

        /// <summary>
        /// Modal title displayed in the dialog header
        /// </summary>
        string title = UI.EditGeometry_Title;

        /// <summary>
        /// Maximum allowed file size for GPX upload (10 MB)
        /// </summary>
        int maxFileSize = 1024 * 1024 * 10;

        /// <summary>
        /// Event callback that is invoked when the user confirms the geometry update.
        /// Parent components can subscribe to this parameter to receive updated geometry data.
        /// </summary>
        [Parameter]
        public EventCallback<PoiGeometryUpdateDto> UpdateGeometry { get; set; }

        /// <summary>
        /// Builds the markup by hand with RenderTreeBuilder. Each sequence number must stay fixed
        /// for its source position, because diffing matches frames by these numbers. The outer
        /// frames, the body (4 to 45) and the footer (47 to 58) use separate ranges, so a new frame
        /// needs an unused number, not one computed at run time.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Modal>(0);
            builder.AddComponentParameter(1, "Title", UI.EditGeometry_Title);
            builder.AddComponentParameter(2, "Fullscreen", ModalFullscreen.SmallDown);
            builder.AddAttribute(3, "BodyTemplate", (RenderFragment)BuildBodyTemplate);
            builder.AddAttribute(46, "FooterTemplate", (RenderFragment)BuildFooterTemplate);
            // Keeps a reference to the rendered Modal. ShowModal and HideModal call through it, so
            // they work only after this component has rendered once.
            builder.AddComponentReferenceCapture(59, value => modal = (Modal)value);
            builder.CloseComponent();
        }

        private void BuildBodyTemplate(RenderTreeBuilder builder)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "mb-3");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex align-items-center");
            builder.OpenElement(8, "label");
            builder.AddAttribute(9, "for", "gpxFile");
            builder.AddAttribute(10, "class", "form-label");
            builder.AddContent(11, UI.EditGeometry_GpxFile);
            builder.CloseElement();
            // UploadFile sets isUploadingFile and calls StateHasChanged, then clears it and calls
            // StateHasChanged again, so the spinner appears and disappears around the read.
            if (isUploadingFile)
            {
                builder.AddMarkupContent(12, "<div class=\"spinner-border spinner-border-sm text-primary ms-2\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>");
            }
            builder.CloseElement();
            builder.OpenComponent<InputFile>(14);
            builder.AddComponentParameter(15, "id", "gpxFile");
            // Choosing a file starts UploadFile at once; nothing is read before this event fires.
            builder.AddComponentParameter(16, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, UploadFile));
            builder.AddComponentParameter(17, "class", "form-control");
            builder.CloseComponent();
            builder.CloseElement();

            // The usage choice is offered only for a Poi that has a Day. Other Poi are fixed to
            // display in ShowModal.
            if (_poi?.Day is not null)
            {
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "mb-3");
                builder.OpenElement(20, "label");
                builder.AddAttribute(21, "for", "geometryUsing");
                builder.AddAttribute(22, "class", "form-label");
                builder.AddContent(23, UI.EditGeometryProperties_HowToWorkWithGPX);
                builder.CloseElement();

                builder.OpenComponent<InputSelect<enmGeometryUsing>>(25);
                builder.AddComponentParameter(26, "id", "geometryUsing");
                builder.AddComponentParameter(27, "class", "form-select");
                // Value, ValueChanged and ValueExpression bind the select directly to _geometry,
                // so a choice changes the DTO at once. The next ShowModal builds a new DTO, so a
                // choice made before a cancel does not carry over.
                builder.AddComponentParameter(28, "Value", _geometry.GeometryUsing);
                builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<enmGeometryUsing>(this, value => _geometry.GeometryUsing = value));
                builder.AddComponentParameter(30, "ValueExpression", (Expression<Func<enmGeometryUsing>>)(() => _geometry.GeometryUsing));
                builder.AddComponentParameter(31, "ChildContent", (RenderFragment)(options =>
                {
                    // Renders one option per enmGeometryUsing member, labelled by
                    // Helper.GetDisplayName.
                    foreach (var d in Enum.GetValues(typeof(enmGeometryUsing)).Cast<enmGeometryUsing>())
                    {
                        options.OpenElement(32, "option");
                        options.AddAttribute(33, "value", d);
                        options.AddContent(34, Helper.GetDisplayName(d));
                        options.CloseElement();
                    }
                }));
                builder.CloseComponent();

                // This is checked on every render, so the warning appears as soon as routing is
                // picked for a Poi that ShowModal flagged, and goes away when another usage is
                // chosen. The choice itself is not blocked.
                if (dontAllowSetRoute && _geometry.GeometryUsing == enmGeometryUsing.routing)
                {
                    builder.OpenElement(35, "div");
                    builder.AddAttribute(36, "class", "form-text text-warning");
                    builder.AddContent(37, UI.EditGeometry_RoutingNotAvailableWarning);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "mb-3");
            builder.OpenElement(40, "label");
            builder.AddAttribute(41, "for", "type");
            builder.AddAttribute(42, "class", "form-label");
            builder.AddContent(43, UI.Poi_EditRouting_TransportType);
            builder.CloseElement();
            // TransportHelper supplies the transport select. Its callback writes the new type into
            // the DTO through OnRouteTransportTypeChange and completes synchronously.
            builder.AddContent(45, TransportHelper.GenerateSelect(this, _geometry.GeometryRouteTransportType, newType =>
            {
                OnRouteTransportTypeChange(newType);
                return Task.CompletedTask;
            }));
            builder.CloseElement();
        }

        private void BuildFooterTemplate(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Button>(47);
            builder.AddComponentParameter(48, "Color", ButtonColor.Secondary);
            builder.AddComponentParameter(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(50, "ChildContent", (RenderFragment)(content => content.AddContent(51, UI._Cancel)));
            builder.CloseComponent();

            builder.OpenComponent<Button>(53);
            builder.AddComponentParameter(54, "Color", ButtonColor.Primary);
            builder.AddComponentParameter(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Update));
            // The button cannot be pressed while UploadFile is still filling in Data, FileName and
            // MimeType.
            builder.AddComponentParameter(56, "Disabled", isUploadingFile);
            builder.AddAttribute(57, "ChildContent", (RenderFragment)(content => content.AddContent(58, UI.EditGeometry_Update)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows the geometry editing modal with the specified POI's current geometry
        /// </summary>
        /// <param name="poi">The Point of Interest whose geometry is to be edited</param>
        public async Task ShowModal(Poi poi)
        {
            // BuildBodyTemplate reads _poi to decide whether the usage select is shown.
            _poi = poi;

            // Usage defaults: no Day gives display; otherwise the stored usage, or statistics if
            // none is stored. The transport type falls back to the Poi's own RouteTransportType.
            _geometry = new PoiGeometryUpdateDto
            {
                PoiId = poi.Id,
                PoiConcurrencyCheck = poi.ConcurrencyCheck,
                GeometryUsing = poi.Day is null ? enmGeometryUsing.display : poi.GeometryUsing ?? enmGeometryUsing.statistics,
                GeometryRouteTransportType = poi.GeometryRouteTransportType ?? poi.RouteTransportType
            };

            // Reset first because the same component instance serves every call; otherwise a flag
            // set for an earlier Poi would stay set.
            dontAllowSetRoute = false;
            // Routing is flagged unavailable when the Poi has no Day or its RouteType is not_route.
            if (poi.Day is null || poi.RouteType == enmPoiRouteType.not_route)
            {
                dontAllowSetRoute = true;
            }

            // The modal opens only after _geometry and the flag are set, so it renders with this
            // Poi's values.
            await modal.ShowAsync();
        }

        private void OnRouteTransportTypeChange(enmPoiRouteTransportType selectedValue)
        {
            _geometry.GeometryRouteTransportType = selectedValue;
        }

        async Task HideModal()
        {
            await modal.HideAsync();
        }

        async Task Cancel()
        {
            // Starts the hide without awaiting it. Cancel leaves _geometry as it is and invokes no
            // callback.
            HideModal();
        }

        async Task Update()
        {
            // The check runs on whatever text Data holds, and only a successful UploadFile sets
            // it. On failure the dialog stays open, so another file can be chosen.
            if (!GeometryManager.ValidateGeometry(_geometry.Data)) 
            {
                NotificationService.AddNotification(enmNotificationType.Error, UI.EditGeometry_ErrorTitle, UI.EditGeometry_InvalidGpxFile);
                return;
            }

            await HideModal();

            // The parent's handler runs only after the modal is hidden and a further 300 ms have
            // passed.
            await Task.Delay(300);
            await UpdateGeometry.InvokeAsync(_geometry);
        }

        /// <summary>
        /// Set by the reference capture in BuildRenderTree; default! until the first render.
        /// </summary>
        Modal modal = default!;
        /// <summary>
        /// Replaced by each ShowModal call, then edited in place by the form controls and
        /// UploadFile.
        /// </summary>
        PoiGeometryUpdateDto _geometry = default!;
        bool isUploadingFile;

        async Task UploadFile(InputFileChangeEventArgs e)
        {
            // Nothing happens when the event carries no file.
            if (e.File != null)
            {
                isUploadingFile = true;
                StateHasChanged();

                try
                {
                    // OpenReadStream rejects a file larger than maxFileSize (1024 × 1024 × 10 =
                    // 10,485,760 bytes). The catch below reports that as an error.
                    using var fileStream = e.File.OpenReadStream(maxFileSize);
                    var fileBytes = new byte[e.File.Size];
                    // OpenReadStream has already turned away anything over the limit, so the cast
                    // to int stays in range. ReadExactlyAsync either fills the whole buffer or
                    // throws.
                    await fileStream.ReadExactlyAsync(fileBytes, 0, (int)e.File.Size);

                    // Convert byte array to string
                    using var ms = new MemoryStream(fileBytes);
                    using var reader = new StreamReader(ms);
                    // StreamReader takes the encoding from a byte order mark if there is one and
                    // reads UTF-8 otherwise. The whole file text ends up in Data.
                    _geometry.Data = await reader.ReadToEndAsync();

                    _geometry.FileName = e.File.Name;
                    _geometry.MimeType = e.File.ContentType;
                    // A null or empty content type is replaced by the GPX MIME type.
                    if (string.IsNullOrEmpty(_geometry.MimeType))
                    {
                        _geometry.MimeType = "application/gpx+xml";
                    }
                }
                catch (Exception ex)
                {
                    // A file over the limit or a failed read is reported, and another file can be chosen.
                    NotificationService.AddNotification(enmNotificationType.Error, UI.EditGeometry_ErrorTitle, ex.Message);
                }
                finally
                {
                    // Runs after success and failure alike, so the spinner is removed and the
                    // update button is enabled again in both cases.
                    isUploadingFile = false;
                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// Set by ShowModal; the body template reads it only to decide on the routing warning.
        /// </summary>
        bool dontAllowSetRoute = false;

        /// <summary>
        /// Set by ShowModal. Until then it is null, and the usage select is not rendered.
        /// </summary>
        Poi? _poi = null;
    }
}
