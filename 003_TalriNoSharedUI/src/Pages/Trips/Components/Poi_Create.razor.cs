/*
 * Shows a modal dialog for adding a point of interest to a trip and sends the new point to
 * CurrentTripService. ShowModal must run first: it stores the trip, builds the PoiInsert that the
 * form binds to, picks the preselected day and opens the modal before it moves the embedded map.
 * The point's position can come from a GPS argument, an autocomplete pick or a click on the map,
 * and each of these sets _isPositionSet. Create refuses to insert until that flag is set. It then
 * resolves the routing fields and the day, inserts the point, closes the modal and reloads the
 * trip so the new point is selected.
 */
using System.Linq.Expressions;
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using TalriNo.Shared;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Notifications;
using TalriNo.Shared.Managers;

namespace TalriNo.SharedUI.Pages.Trips.Components
{
    /// <summary>
    /// Modal form component built in code. It reads CurrentTripService and NotificationService from
    /// its base class and blocks leaving the page while the dialog is open.
    /// </summary>
    public class Poi_Create : ProtectCloseComponentBase
    {

        [Parameter]
        public EventCallback<Day?> ReturnSelectedDay { get; set; }

        private Trip currentTrip { get; set; } = null!;

        /// <summary>
        /// Insert model that every form input binds to and that Create sends. It is replaced with a
        /// new instance on each ShowModal call, so values from an earlier opening never carry over.
        /// </summary>
        private PoiInsert pi { get; set; } = null!;

        /// <summary>
        /// True once any position source has written Latitude and Longitude into pi. It is cleared
        /// only in ShowModal, after the modal opens.
        /// </summary>
        private bool _isPositionSet { get; set; }
        /// <summary>
        /// Bound to the routing checkbox. Create reads it to decide whether the point is routed or
        /// gets the non-routing values space and not_route.
        /// </summary>
        private bool _isRouteNewlyAddedPois { get; set; }
        /// <summary>
        /// Transport type chosen in the form. Create uses it only when routing is enabled.
        /// </summary>
        private enmPoiRouteTransportType _routingTransportType { get; set; }


        private Day _day = null!;
        private DefaultModal modal = null!;
        private MapComponent modalMapComponent = null!;
        private LoadingBox loadingBox = null!;

        [CascadingParameter]
        private MapComponent mapComponent { get; set; } = null!;

        /// <summary>
        /// Selected day id for the day dropdown. The value -1 stands for the "without day" option
        /// and matches the check in Create. Any other value is a Day.Id taken from
        /// currentTrip.Days.
        /// </summary>
        int? selDayId { get; set; } = null;

        /// <summary>
        /// Builds the modal by hand. Each sequence number is fixed to one call site so Blazor can
        /// diff renders. Calls inside a loop, such as 46 to 50 for days, reuse the same numbers for
        /// every item.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DefaultModal>(0);
            builder.AddComponentParameter(1, "Title", UI.Poi_Create_Title);
            builder.AddComponentParameter(2, "Size", ModalSize.Large);
            // The body is wrapped in a LoadingBox so Create can show a busy state over the whole
            // form while the insert runs.
            builder.AddAttribute(3, "BodyTemplate", (RenderFragment)(body =>
            {
                body.OpenComponent<LoadingBox>(4);
                body.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(6, "div");
                    content.AddAttribute(7, "class", "mb-3");
                    content.OpenComponent<InputText>(8);
                    content.AddComponentParameter(9, "id", "title");
                    content.AddComponentParameter(10, "placeholder", UI.Poi_Create_Name);
                    content.AddComponentParameter(11, "class", "form-control card-title");
                    content.AddComponentParameter(12, "Value", pi.Title);
                    // Each input gets Value, ValueChanged and ValueExpression, which is how the
                    // compiler expands @bind-Value. The callback writes straight into pi so the
                    // model stays current.
                    content.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { pi.Title = value; }));
                    content.AddComponentParameter(14, "ValueExpression", (Expression<Func<string>>)(() => pi.Title));
                    content.CloseComponent();
                    content.CloseElement();
                    content.AddMarkupContent(15, "\r\n            ");

                    content.OpenElement(16, "div");
                    content.AddAttribute(17, "class", "mb-3");
                    content.OpenComponent<InputTextArea>(18);
                    content.AddComponentParameter(19, "id", "description");
                    content.AddComponentParameter(20, "placeholder", UI.Poi_Create_Description);
                    content.AddComponentParameter(21, "class", "form-control");
                    content.AddComponentParameter(22, "Value", pi.Description);
                    content.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { pi.Description = value; }));
                    content.AddComponentParameter(24, "ValueExpression", (Expression<Func<string>>)(() => pi.Description));
                    content.CloseComponent();
                    content.CloseElement();
                    content.AddMarkupContent(25, "\r\n            ");

                    content.OpenElement(26, "div");
                    content.OpenElement(27, "div");
                    content.AddAttribute(28, "class", "row");
                    content.OpenElement(29, "div");
                    content.AddAttribute(30, "class", "col-md-8 mb-3");
                    content.OpenElement(31, "label");
                    content.AddAttribute(32, "for", "selDay");
                    content.AddAttribute(33, "class", "form-label");
                    content.AddContent(34, UI.Poi_Create_Day);
                    content.CloseElement();
                    content.AddMarkupContent(35, "\r\n                        ");
                    content.OpenComponent<InputSelect<int?>>(36);
                    content.AddComponentParameter(37, "id", "selDay");
                    content.AddComponentParameter(38, "class", "form-select");
                    content.AddComponentParameter(39, "Value", selDayId);
                    content.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => { selDayId = value; }));
                    content.AddComponentParameter(41, "ValueExpression", (Expression<Func<int?>>)(() => selDayId));
                    content.AddComponentParameter(42, "ChildContent", (RenderFragment)(options =>
                    {
                        options.OpenElement(43, "option");
                        // Fixed first option. Its value "-1" parses into selDayId as -1, and
                        // Create reads that as "insert without a day".
                        options.AddAttribute(44, "value", "-1");
                        options.AddContent(45, UI.SelectDay_WithoutDay);
                        options.CloseElement();
                        // One option per trip day, with the option value set to Day.Id. A day
                        // therefore maps back by id in Create, not by its position in the list.
                        foreach (var d in currentTrip.Days)
                        {
                            options.OpenElement(46, "option");
                            options.AddAttribute(47, "value", d.Id);
                            options.AddContent(48, d.DayNumberFormated());
                            options.AddContent(49, " - ");
                            options.AddContent(50, d.DateFormated);
                            options.CloseElement();
                        }
                    }));
                    content.CloseComponent();
                    content.CloseElement();
                    content.AddMarkupContent(51, "\r\n                    ");
                    content.OpenElement(52, "div");
                    content.AddAttribute(53, "class", "col-md-4 mb-3");
                    content.OpenElement(54, "label");
                    content.AddAttribute(55, "for", "time");
                    content.AddAttribute(56, "class", "form-label");
                    content.AddContent(57, UI._Time);
                    content.CloseElement();
                    content.AddMarkupContent(58, "\r\n                        ");
                    content.OpenComponent<TimeInput<TimeOnly?>>(59);
                    content.AddComponentParameter(60, "Id", "time");
                    content.AddComponentParameter(61, "Class", "form-control");
                    content.AddComponentParameter(62, "Value", pi.Time);
                    content.AddComponentParameter(63, "ValueChanged", EventCallback.Factory.Create<TimeOnly?>(this, value => { pi.Time = value; }));
                    content.AddComponentParameter(64, "ValueExpression", (Expression<Func<TimeOnly?>>)(() => pi.Time));
                    content.CloseComponent();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.AddMarkupContent(65, "\r\n            \r\n            ");

                    content.OpenElement(66, "div");
                    content.AddAttribute(67, "class", "card mb-3");
                    content.OpenElement(68, "div");
                    content.AddAttribute(69, "class", "card-body");
                    content.OpenElement(70, "div");
                    content.AddAttribute(71, "class", "mb-3");
                    content.OpenElement(72, "div");
                    content.AddAttribute(73, "class", "row");
                    content.OpenElement(74, "div");
                    content.AddAttribute(75, "class", "col");
                    content.OpenComponent<AutoCompletePoi>(76);
                    // An autocomplete pick fills position and title through
                    // SuggestPoiOnAutoCompleteChanged.
                    content.AddComponentParameter(77, "OnChanged", EventCallback.Factory.Create<AutoCompletePoi.AddressData>(this, SuggestPoiOnAutoCompleteChanged));
                    content.CloseComponent();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.AddMarkupContent(78, "\r\n                    ");
                    content.OpenElement(79, "div");
                    content.AddAttribute(80, "class", "mb-1");
                    content.AddAttribute(81, "style", "height: 270px;");
                    content.OpenComponent<MapComponent>(82);
                    content.AddComponentParameter(83, "Mode", MapComponent.MapMode.SelectPoi);
                    // A click on the map in SelectPoi mode reports a (longitude, latitude) tuple
                    // to HandleSelectPoi.
                    content.AddComponentParameter(84, "OnSelectPoi", EventCallback.Factory.Create<(double, double)>(this, HandleSelectPoi));
                    // Captures the map inside the modal. ShowModal and the position handlers move
                    // it through this reference. It is separate from the cascaded mapComponent.
                    content.AddComponentReferenceCapture(85, reference => modalMapComponent = (MapComponent)reference);
                    content.CloseComponent();
                    content.CloseElement();
                    content.AddMarkupContent(86, "\r\n                    ");
                    content.OpenElement(87, "div");
                    content.AddAttribute(88, "class", "text-muted small");
                    content.AddContent(89, UI.Poi_Create_MapInfo);
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.AddMarkupContent(90, "\r\n\r\n            ");

                    content.OpenElement(91, "div");
                    content.OpenElement(92, "div");
                    content.AddAttribute(93, "class", "row align-items-center");
                    content.OpenElement(94, "div");
                    content.AddAttribute(95, "class", "col-md-4 mb-3");
                    content.OpenComponent<InputCheckbox>(96);
                    content.AddComponentParameter(97, "class", "form-check-input");
                    content.AddComponentParameter(98, "id", "routenewlyaddedpois");
                    content.AddComponentParameter(99, "Value", _isRouteNewlyAddedPois);
                    content.AddComponentParameter(100, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { _isRouteNewlyAddedPois = value; }));
                    content.AddComponentParameter(101, "ValueExpression", (Expression<Func<bool>>)(() => _isRouteNewlyAddedPois));
                    content.CloseComponent();
                    content.AddMarkupContent(102, "\r\n                        ");
                    content.AddMarkupContent(103, "<label class=\"form-check-label\" for=\"routenewlyaddedpois\">Do plánování</label>");
                    content.CloseElement();
                    content.AddMarkupContent(104, "\r\n                    ");
                    content.AddMarkupContent(105, "<div class=\"col-md-3 mb-3\"><label for=\"type\">Jak cestujeme</label></div>\r\n                    ");
                    content.OpenElement(106, "div");
                    content.AddAttribute(107, "class", "col-md-5 mb-3");
                    content.OpenComponent<InputSelect<enmPoiRouteTransportType>>(108);
                    content.AddComponentParameter(109, "id", "type");
                    content.AddComponentParameter(110, "class", "form-select");
                    content.AddComponentParameter(111, "Value", _routingTransportType);
                    content.AddComponentParameter(112, "ValueChanged", EventCallback.Factory.Create<enmPoiRouteTransportType>(this, value => { _routingTransportType = value; }));
                    content.AddComponentParameter(113, "ValueExpression", (Expression<Func<enmPoiRouteTransportType>>)(() => _routingTransportType));
                    content.AddComponentParameter(114, "ChildContent", (RenderFragment)(options =>
                    {
                        // Lists every enum member as an option. The enum value is the option
                        // value, and Helper.GetDisplayName gives the visible text.
                        foreach (enmPoiRouteTransportType transportType in Enum.GetValues(typeof(enmPoiRouteTransportType)))
                        {
                            options.OpenElement(115, "option");
                            options.AddAttribute(116, "value", transportType);
                            options.AddContent(117, Helper.GetDisplayName(transportType));
                            options.CloseElement();
                        }
                    }));
                    content.CloseComponent();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }));
                // Stores the LoadingBox reference that Create uses for Start and Stop.
                body.AddComponentReferenceCapture(118, reference => loadingBox = (LoadingBox)reference);
                body.CloseComponent();
            }));
            builder.AddAttribute(119, "FooterTemplate", (RenderFragment)(footer =>
            {
                footer.OpenComponent<Button>(120);
                footer.AddComponentParameter(121, "Color", ButtonColor.Secondary);
                // The Cancel button only hides the modal. Whatever was typed stays in pi until the
                // next ShowModal replaces it.
                footer.AddComponentParameter(122, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                footer.AddAttribute(123, "ChildContent", (RenderFragment)(button => button.AddContent(124, UI._Cancel)));
                footer.CloseComponent();
                footer.AddMarkupContent(125, "\r\n        ");
                footer.OpenComponent<Button>(126);
                footer.AddComponentParameter(127, "Color", ButtonColor.Primary);
                footer.AddComponentParameter(128, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Create));
                footer.AddAttribute(129, "ChildContent", (RenderFragment)(button => button.AddContent(130, UI._Submit)));
                footer.CloseComponent();
            }));
            // Captures the modal so ShowModal, Create, Cancel and BeforeExitHandler can show, hide
            // or query it.
            builder.AddComponentReferenceCapture(131, reference => modal = (DefaultModal)reference);
            builder.CloseComponent();
        }

        /// <summary>
        /// Prepares state and opens the dialog. If setDay is true, the given day is preselected, or
        /// "without day" when day is null. If setDay is false, the day currently selected in the
        /// trip UI is preselected. If gps is given, the point is placed there and counts as
        /// positioned.
        /// </summary>
        public async Task ShowModal(Trip trip, Day? day, bool setDay, GPS? gps = null)
        {
            currentTrip = trip;
            _day = day!;
            // Route fields start from the trip defaults. Create recomputes them from the checkbox
            // and dropdown before inserting, so these values are only the starting state.
            pi = new PoiInsert
            {
                TripId = trip.Id,
                RouteTransportType = trip.DefaultRoutingTransportType,
                RouteType = trip.DefaultRoutingType
            };
            // The checkbox and transport dropdown start from the trip's settings, so the form
            // shows the trip's routing choice.
            _isRouteNewlyAddedPois = trip.RouteNewlyAddedPois;
            _routingTransportType = trip.DefaultRoutingTransportType;
            if(trip.RouteNewlyAddedPois == false)
            {
                pi.RouteTransportType = enmPoiRouteTransportType.space;
                pi.RouteType = enmPoiRouteType.not_route;
            }
            // For example, with setDay true and a day whose Id is 42, selDayId becomes 42. With
            // setDay true and a null day, it becomes -1.
            if (setDay)
            {
                if(day == null)
                {
                    selDayId = -1;
                }
                else
                {
                    selDayId = day.Id;
                }
            }
            else
            {
                // Looks up the day by the UI's selected index, not by id. A null SelectDayIndex
                // falls back to index 0, which is the first day of CurrentTripService.Trip.
                selDayId = CurrentTripService.Trip.Days[CurrentTripService.TripUIParams.SelectDayIndex.GetValueOrDefault()].Id;
            }
            // Coordinates go into pi before the modal opens, so the insert model is complete even
            // though the map is only moved afterwards.
            if(gps != null)
            {
                pi.Latitude = gps.Latitude;
                pi.Longitude = gps.Longitude;
            }
            
            // The map calls below come after ShowAsync because the map component lives inside the
            // modal body. _isPositionSet is reset here, so a point placed during an earlier
            // opening does not count.
            await modal.ShowAsync();
            _isPositionSet = false;
            // Map focus priority: an explicit GPS marker first, then the last point of the given
            // day at zoom 14, then the trip's computed center at zoom 14. The map methods take
            // longitude before latitude.
            if (gps != null)
            {
                _isPositionSet = true;
                await modalMapComponent!.SetSelectedPoi(gps.Longitude, gps.Latitude);
            }
            else if(day != null && day.Pois.Count > 0)
            {
                    await modalMapComponent!.SetPositionAndZoom(day.Pois[day.Pois.Count - 1].Longitude, day.Pois[day.Pois.Count - 1].Latitude, 14);
            }
            else if(trip != null)
            {
                // If GeometryManager finds no center, for example for a trip without any
                // positions, the map is left where it is.
                var center = GeometryManager.CalculateGPSCenter(trip);
                if (center != null)
                {
                    await modalMapComponent!.SetPositionAndZoom(center.Longitude, center.Latitude, 14);
                }
            }
            

        }

        /// <summary>
        /// Validates, builds and inserts the new point. On success it moves the trip view to the
        /// new point. On a null result the modal stays open with the entered data.
        /// </summary>
        public async Task Create()
        {

            // A warning is shown and nothing is sent until a position has come from GPS,
            // autocomplete, the map or parsing.
            if (_isPositionSet == false)
            {
                NotificationService.AddNotification(enmNotificationType.Warning, UI.Poi_Create_PositionNotSet_Title, UI.Poi_Create_PositionNotSet_Text);
                return;
            }            

            loadingBox!.Start();
            // With routing off, the point gets the same non-routing pair that ShowModal uses. With
            // routing on, the chosen transport type and its default route type apply.
            if (_isRouteNewlyAddedPois == false)
            {
                pi.RouteTransportType = enmPoiRouteTransportType.space;
                pi.RouteType = enmPoiRouteType.not_route;
            }
            else
            {
                pi.RouteTransportType = _routingTransportType;
                // When the transport type has no default route type, car_fast is used. This keeps
                // RouteType set whenever routing is on.
                pi.RouteType = Poi.GetDefaultRouteTypeForRouteTransportType(_routingTransportType) ?? enmPoiRouteType.car_fast;
            }
            Day? day = null;
            // -1 means no day: DayId is cleared and a null day is passed to the service. Any other
            // id sets DayId and looks up the matching Day object. That lookup gives null if no day
            // in currentTrip has that id.
            if(selDayId == -1)
            {
                pi.DayId = null;
                day = null;
            }
            else
            {
                pi.DayId = selDayId;
                day = currentTrip!.Days.Where(d => d.Id == selDayId.Value).FirstOrDefault();
            }

            // InsertPoi returns the new point's id, or null when the insert did not succeed. A
            // non-null id is used below to select the point after the reload.
            var result = await CurrentTripService.InsertPoi(pi, day);
            if(result != null)
            {
                var tripUIParam= new TripUIParams();
                // A point with a day opens the Itinerary tab on that day's index, where a null
                // OrderIndex becomes 0. A point without a day opens the PoisWithoutDay tab with no
                // day selected.
                if(day != null)
                {
                    tripUIParam.tripTabIndex = enmTripTabIndex.Itinerary;
                    tripUIParam.SelectDayIndex = day.OrderIndex() ?? 0;
                    tripUIParam.SelectedPoiId = result;
                }
                else
                {
                    tripUIParam.tripTabIndex = enmTripTabIndex.PoisWithoutDay;
                    tripUIParam.SelectDayIndex = null;
                    tripUIParam.SelectedPoiId = result;
                }                                               

                // The modal is hidden first, then after a 300 ms pause the trip is reloaded with
                // the new tab, day and selection.
                await modal!.HideAsync();

                await Task.Delay(300);
                await CurrentTripService.ReloadTrip(tripUIParam);

                

            }
            
            // Stop runs after both the success path and a null result, so the loading overlay is
            // cleared either way.
            loadingBox!.Stop();
        }


        /// <summary>
        /// Only closes the dialog. It saves nothing and does not reset pi.
        /// </summary>
        private async Task Cancel()
        {
            await modal!.HideAsync();
        }


        /// <summary>
        /// Takes coordinates and name from the autocomplete result. The name replaces any title
        /// typed so far. The point is marked as positioned and the map marker moves, again passing
        /// longitude first.
        /// </summary>
        void SuggestPoiOnAutoCompleteChanged(AutoCompletePoi.AddressData location)
        {
            pi!.Latitude = location.Position.Lat;
            pi!.Longitude = location.Position.Lon;
            pi!.Title = location.Name;
            _isPositionSet = true;
            modalMapComponent!.SetSelectedPoi(location.Position.Lon, location.Position.Lat);

        }




        /// <summary>
        /// Text that ParseString reads as a location string.
        /// </summary>
        string parseString = "";
        /// <summary>
        /// Parses parseString with LocationStringParseManager. The position is applied only when
        /// the parse succeeds and yields a GPS value. Otherwise pi, the flag and the map are left
        /// as they were.
        /// </summary>
        async Task ParseString()
        {
            GPS gps = null;
            string errorString = "";
            if (LocationStringParseManager.ParseString(parseString, ref gps, ref errorString))
            {
                if(gps != null)
                {
                    pi.Latitude = gps.Latitude;
                    pi.Longitude = gps.Longitude;
                    _isPositionSet = true;
                    await modalMapComponent!.SetSelectedPoi(gps.Longitude, gps.Latitude);
                }
                
            }

        }

        /// <summary>
        /// Map click handler. It only stores the coordinates and sets the flag, because the map
        /// itself already shows the clicked spot.
        /// </summary>
        private async Task HandleSelectPoi((double Longitude, double Latitude) coordinates)
        {
            // Deconstructs by position. The tuple's order is longitude then latitude, matching the
            // (double, double) the map reports.
            var (longitude, latitude) = coordinates;
            
            pi!.Latitude = latitude;
            pi!.Longitude = longitude;
            _isPositionSet = true;
        }

        /// <summary>
        /// Navigation guard from the base class. It returns false to block leaving while the dialog
        /// is visible and shows the standard exit notification. Otherwise it returns true.
        /// </summary>
        protected override async Task<bool> BeforeExitHandler()
        {
            if (modal.IsModalVisible)
            {
                ShowDefaultExitNotification();
                return false;
            }
            return true;
            
        }

    }

}
