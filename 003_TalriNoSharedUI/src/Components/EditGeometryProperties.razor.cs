/*
 * Shows a modal dialog for editing a Poi's geometry settings without a new file: geometry usage,
 * transport type, length, duration and start time. When the user submits, the values go to the
 * parent through UpdateGeometryProperties. ShowModal must run after the first render, because it
 * opens the modal and fills the InputDuration, and both are captured during rendering. The usage
 * and transport selects write straight into the DTO. Length, duration and start time are kept in
 * separate fields, and only Update copies them into the DTO. Update then hides the dialog and
 * invokes the callback.
 */
using System.Globalization;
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
    public class EditGeometryProperties : ComponentBase
    {
        /// <summary>
        /// Service for displaying notifications to the user
        /// </summary>
        [Inject]
        INotificationService NotificationService { get; set; } = default!;

        string title = UI.EditGeometry_Title;

        /// <summary>
        /// Event callback that is invoked when the user confirms the geometry update.
        /// Parent components can subscribe to this parameter to receive updated geometry data.
        /// </summary>
        [Parameter]
        public EventCallback<PoiGeometryUpdatePropertiesDto> UpdateGeometryProperties { get; set; }

        /// <summary>
        /// Uses the same hand-built modal layout as the upload dialog: body frames use 4 to 73, the
        /// footer 75 to 85 and the reference capture 86. Each sequence number must stay fixed for
        /// its source position, so a new frame needs an unused number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Modal>(0);
            builder.AddComponentParameter(1, "Title", UI.EditGeometryProperties_Title);
            builder.AddComponentParameter(2, "Fullscreen", ModalFullscreen.SmallDown);
            builder.AddAttribute(3, "BodyTemplate", (RenderFragment)BuildBodyTemplate);
            builder.AddAttribute(74, "FooterTemplate", (RenderFragment)BuildFooterTemplate);
            builder.AddComponentReferenceCapture(86, value => modal = (Modal)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Reads _poi and _geometryProperties, which ShowModal sets before it opens the modal.
        /// </summary>
        private void BuildBodyTemplate(RenderTreeBuilder builder)
        {
            // The usage choice is shown only for a Poi that has a Day. Other Poi always get
            // display.
            if (_poi?.Day is not null)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "mb-3");
                builder.OpenElement(6, "label");
                builder.AddAttribute(7, "for", "type");
                builder.AddAttribute(8, "class", "form-label");
                builder.AddContent(9, UI.EditGeometryProperties_HowToWorkWithGPX);
                builder.CloseElement();

                builder.OpenComponent<InputSelect<enmGeometryUsing>>(11);
                builder.AddComponentParameter(12, "id", "geometryUsing");
                builder.AddComponentParameter(13, "class", "form-select");
                builder.AddComponentParameter(14, "Value", _geometryProperties.GeometryUsing);
                builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<enmGeometryUsing>(this, value => _geometryProperties.GeometryUsing = value));
                builder.AddComponentParameter(16, "ValueExpression", (Expression<Func<enmGeometryUsing>>)(() => _geometryProperties.GeometryUsing));
                builder.AddComponentParameter(17, "ChildContent", (RenderFragment)(options =>
                {
                    // Renders one option per enmGeometryUsing member, labelled by
                    // Helper.GetDisplayName.
                    foreach (var d in Enum.GetValues(typeof(enmGeometryUsing)).Cast<enmGeometryUsing>())
                    {
                        options.OpenElement(18, "option");
                        options.AddAttribute(19, "value", d);
                        options.AddContent(20, Helper.GetDisplayName(d));
                        options.CloseElement();
                    }
                }));
                builder.CloseComponent();

                // This only warns; Routing stays selectable when the Poi's RouteType is not_route.
                var routingNotAvailable = _poi is not null && _poi.RouteType == enmPoiRouteType.not_route;
                // This is checked on each render, so the warning follows the current selection in
                // the DTO.
                if (routingNotAvailable && _geometryProperties.GeometryUsing == enmGeometryUsing.routing)
                {
                    builder.OpenElement(21, "div");
                    builder.AddAttribute(22, "class", "form-text text-warning");
                    builder.AddContent(23, UI.EditGeometry_RoutingNotAvailableWarning);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "mb-3");
            builder.OpenElement(26, "label");
            builder.AddAttribute(27, "for", "type");
            builder.AddAttribute(28, "class", "form-label");
            builder.AddContent(29, UI.Poi_EditRouting_TransportType);
            builder.CloseElement();
            // The transport choice comes back through this callback and goes into the DTO via
            // OnRouteTransportTypeChange.
            builder.AddContent(31, TransportHelper.GenerateSelect(this, _geometryProperties.GeometryRouteTransportType, newType =>
            {
                OnRouteTransportTypeChange(newType);
                return Task.CompletedTask;
            }));
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "card mb-3");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "card-body");

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "mb-3");
            builder.OpenElement(39, "label");
            builder.AddAttribute(40, "class", "form-label");
            builder.AddContent(41, UI.Poi_EditRouting_Length);
            builder.CloseElement();
            // Bound to the length field, not to the DTO. A cleared box gives null, which Update
            // turns into a null GeometryLength.
            builder.OpenComponent<InputNumber<decimal?>>(43);
            builder.AddComponentParameter(44, "placeholder", UI.Poi_EditRouting_Length);
            builder.AddComponentParameter(45, "class", "form-control card-title");
            builder.AddComponentParameter(46, "Value", length);
            builder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => length = value));
            builder.AddComponentParameter(48, "ValueExpression", (Expression<Func<decimal?>>)(() => length));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "mb-3");
            builder.OpenElement(52, "label");
            builder.AddAttribute(53, "class", "form-label");
            builder.AddContent(54, UI.Poi_EditRouting_Duration);
            builder.CloseElement();
            builder.OpenComponent<InputDuration>(56);
            // The duration control holds its own value. ShowModal pushes the Poi's seconds into
            // it, and Update reads them back through this reference.
            builder.AddComponentReferenceCapture(57, value => inputDuration = (InputDuration)value);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "mb-3");
            builder.OpenElement(61, "label");
            builder.AddAttribute(62, "class", "form-label");
            builder.AddContent(63, UI.EditGeometryProperties_StartDateTime);
            builder.CloseElement();
            builder.OpenElement(65, "input");
            builder.AddAttribute(66, "type", "datetime-local");
            builder.AddAttribute(67, "class", "form-control");
            // This input is not bound two ways. Its value is rendered from geometryStart, and
            // changes come back only through the onchange handler below.
            builder.AddAttribute(68, "value", FormatForInput(geometryStart));
            builder.AddAttribute(69, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnDateTimeLocalChanged));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "text-muted small");
            builder.AddContent(73, UI.EditGeometryProperties_ParametersFromGPX);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildFooterTemplate(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Button>(75);
            builder.AddComponentParameter(76, "Color", ButtonColor.Secondary);
            builder.AddComponentParameter(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(78, "ChildContent", (RenderFragment)(content => content.AddContent(79, UI._Cancel)));
            builder.CloseComponent();

            // Unlike in the upload dialog, Update runs no check first, and this button is not
            // disabled in any state.
            builder.OpenComponent<Button>(81);
            builder.AddComponentParameter(82, "Color", ButtonColor.Primary);
            builder.AddComponentParameter(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Update));
            builder.AddAttribute(84, "ChildContent", (RenderFragment)(content => content.AddContent(85, UI._Submit)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows the geometry editing modal with the specified POI's current geometry
        /// </summary>
        /// <param name="poi">The Point of Interest whose geometry is to be edited</param>
        public async Task ShowModal(Poi poi)
        {
            _poi = poi;

            // Unlike the upload dialog, a Day-bound Poi with no stored usage defaults to display
            // here.
            var geometryUsing = poi.Day is null ? enmGeometryUsing.display : (poi.GeometryUsing ?? enmGeometryUsing.display);

            // GetValueOrDefault gives the enum's default value when the Poi has no stored
            // GeometryRouteTransportType. It does not fall back to RouteTransportType.
            _geometryProperties = new PoiGeometryUpdatePropertiesDto
            {
                PoiId = poi.Id,
                PoiConcurrencyCheck = poi.ConcurrencyCheck,
                GeometryUsing = geometryUsing,
                GeometryRouteTransportType = poi.GeometryRouteTransportType.GetValueOrDefault(),
                GeometryDuration = poi.GeometryRouteToPrevPoi_Duration,
                GeometryStart = poi.GeometryStart,
            };

            // Kept in a field that the date-time input edits. Update later overwrites the DTO's
            // GeometryStart from it.
            geometryStart = poi.GeometryStart;

            // The stored length is divided by 1000 for editing; for example, 12345 becomes 12.345.
            // Using decimal keeps that fraction exact.
            length = poi.GeometryRouteToPrevPoi_Length is null ? null : ((decimal)poi.GeometryRouteToPrevPoi_Length) / 1000;

            // The duration is set after ShowAsync, when the InputDuration reference is expected to
            // exist. It is skipped if the capture has not happened yet.
            await modal.ShowAsync();
            if (inputDuration is not null)
            {
                inputDuration.ValueInSeconds = poi.GeometryRouteToPrevPoi_Duration;
            }
        }

        async Task HideModal()
        {
            await modal.HideAsync();
        }

        async Task Cancel()
        {
            // Starts the hide without awaiting it. The edited fields are discarded when the next
            // ShowModal rebuilds them from the Poi.
            HideModal();
        }

        async Task Update()
        {
            // Replaces the duration that ShowModal copied from the Poi with the current value of
            // the InputDuration control.
            _geometryProperties.GeometryDuration = inputDuration.ValueInSeconds;

            if (length.HasValue)
            {
                // Multiplies back by 1000 and truncates toward zero. For example, 12.3456 gives
                // 12345.6 and then 12345, while the 12.345 that ShowModal displayed comes back as
                // exactly 12345.
                _geometryProperties.GeometryLength = (int)(length.Value * 1000);
            }
            else
            {
                _geometryProperties.GeometryLength = null;
            }
            _geometryProperties.GeometryStart = geometryStart;

            await HideModal();

            // The parent's handler runs only after the hide and a further 300 ms.
            await Task.Delay(300);
            await UpdateGeometryProperties.InvokeAsync(_geometryProperties);
        }

        Modal modal = default!;
        /// <summary>
        /// Created by each ShowModal call. The selects edit it directly, and Update fills in the
        /// remaining fields.
        /// </summary>
        PoiGeometryUpdatePropertiesDto _geometryProperties = default!;

        private void OnRouteTransportTypeChange(enmPoiRouteTransportType selectedValue)
        {
            _geometryProperties.GeometryRouteTransportType = selectedValue;
        }

        /// <summary>
        /// Captured while the body renders. ShowModal checks it for null before use.
        /// </summary>
        InputDuration inputDuration = default!;

        /// <summary>
        /// The length as edited, equal to the stored value divided by 1000. Null means no length.
        /// </summary>
        private decimal? length;
        /// <summary>
        /// The start time as edited. It is null when the input is empty or its text cannot be
        /// parsed.
        /// </summary>
        private DateTimeOffset? geometryStart;

        /// <summary>
        /// Set by ShowModal. It decides whether the usage select and routing warning are rendered.
        /// </summary>
        private Poi? _poi = null;

        /// <summary>
        /// Produces the text a datetime-local input expects: local date, the letter T, then hours
        /// and minutes, with no seconds or offset. Null gives an empty string, which leaves the
        /// input blank. Invariant culture keeps the digits and separators the same whatever the
        /// user's culture.
        /// </summary>
        private string FormatForInput(DateTimeOffset? dto)
        {
            if (!dto.HasValue) return string.Empty;
            // Shown in this process's local time zone, which is also the zone
            // OnDateTimeLocalChanged uses when parsing back. A value the user does not touch is
            // never reparsed, because only onchange replaces geometryStart.
            var local = dto.Value.ToLocalTime();
            return local.ToString("yyyy-MM-dd'T'HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Turns the input text back into geometryStart. Both an empty value and text that
        /// DateTime.TryParse rejects clear it to null.
        /// </summary>
        private void OnDateTimeLocalChanged(ChangeEventArgs e)
        {
            var value = Convert.ToString(e.Value);
            if (string.IsNullOrWhiteSpace(value))
            {
                geometryStart = null;
                return;
            }

            // parse as local DateTime then convert to DateTimeOffset using local offset
            if (DateTime.TryParse(value, out var dt))
            {
                // The parsed DateTime carries no zone, so the local offset is looked up for that
                // wall-clock time. That offset follows whatever daylight-saving rule applies on
                // that date.
                var offset = TimeZoneInfo.Local.GetUtcOffset(dt);
                geometryStart = new DateTimeOffset(dt, offset);
            }
            else
            {
                geometryStart = null;
            }
        }
    }
}
