/*
 * A modal dialog for choosing the coordinates of a POI, built in code from a BlazorBootstrap Modal
 * that holds an address autocomplete box and a map in POI-selection mode. A caller passes a
 * PoiUpdate to ShowModal, which copies its position and title into local fields, opens the modal
 * and positions the inner map. The autocomplete and map-click handlers then overwrite those fields
 * and mark the position as set. Update writes the chosen position back into the same PoiUpdate
 * object and raises UpdateGPS, while Cancel raises CancelGPS. While the modal is visible, the
 * handler on CurrentTripService.OnBeforeExit returns false and shows a warning.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Pages.Base;


namespace TalriNo.SharedUI.Components
{

    public class EditGPS : JSComponentBase
    {
        /// <summary>
        /// Map of the surrounding page. ShowModal reads its current view only for a new POI at 0,0.
        /// </summary>
        [CascadingParameter] MapComponent? mapComponent { get; set; }
        [Inject] private INotificationService NotificationService { get; set; } = default!;


        /// <summary>
        /// Working copy of the position and title. It reaches the caller's PoiUpdate only in
        /// Update.
        /// </summary>
        private double _lat { get; set; }
        private double _lng { get; set; }
        private string _title { get; set; } = "";

        /// <summary>
        /// Gate for Update. It stays false for a new POI until the user picks a point through
        /// autocomplete, a map click or ParseString.
        /// </summary>
        private bool _isPositionSet { get; set; } = false;

        /// <summary>
        /// Read by BeforeExitHandler. HideModal and OnHidden both clear it, so closing the modal in
        /// any way the Modal reports ends the exit veto.
        /// </summary>
        private bool _isModalVisible { get; set; }

        /// <summary>
        /// The caller's own object. Update mutates it in place and passes the same instance to
        /// UpdateGPS.
        /// </summary>
        private TalriNo.Shared.DTOs.PoiUpdate _Poi = default!;

        [Parameter]
        public EventCallback<TalriNo.Shared.DTOs.PoiUpdate> UpdateGPS { get; set; }

        [Parameter]
        public EventCallback CancelGPS { get; set; } = default!;



        private string parseString = "";
        string WindowTitle = "";

        /// <summary>
        /// The reference captures fill modal and modalMapComponent, so ShowModal works only after
        /// this component has rendered once.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Modal>(0);
            builder.AddComponentParameter(1, "Title", WindowTitle);
            builder.AddComponentParameter(2, "OnHidden", EventCallback.Factory.Create(this, OnHidden));
            builder.AddComponentParameter(3, "Fullscreen", ModalFullscreen.SmallDown);
            builder.AddAttribute(4, "BodyTemplate", (RenderFragment)(body =>
            {
                body.OpenElement(5, "div");
                body.AddAttribute(6, "class", "mb-3");
                body.OpenComponent<AutoCompletePoi>(7);
                body.AddComponentParameter(8, "OnChanged", EventCallback.Factory.Create<AutoCompletePoi.AddressData>(this, SuggestPoiOnAutoCompleteChanged));
                body.CloseComponent();
                body.CloseElement();

                body.OpenElement(9, "div");
                body.AddAttribute(10, "style", "height:300px");
                body.OpenComponent<MapComponent>(11);
                body.AddComponentParameter(12, "Mode", MapComponent.MapMode.SelectPoi);
                body.AddComponentParameter(13, "OnSelectPoi", EventCallback.Factory.Create<(double, double)>(this, HandleSelectPoi));
                body.AddComponentReferenceCapture(14, value => modalMapComponent = (MapComponent)value);
                body.CloseComponent();
                body.CloseElement();
            }));
            builder.AddAttribute(15, "FooterTemplate", (RenderFragment)(footer =>
            {
                footer.OpenComponent<Button>(16);
                footer.AddComponentParameter(17, "Color", ButtonColor.Secondary);
                footer.AddComponentParameter(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                footer.AddAttribute(19, "ChildContent", (RenderFragment)(content => content.AddContent(20, Resources.UI._Cancel)));
                footer.CloseComponent();

                footer.OpenComponent<Button>(21);
                footer.AddComponentParameter(22, "Color", ButtonColor.Primary);
                footer.AddComponentParameter(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Update));
                footer.AddAttribute(24, "ChildContent", (RenderFragment)(content => content.AddContent(25, Resources.UI._Submit)));
                footer.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(26, value => modal = (Modal)value);
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Unsubscribed in DisposeAsyncCore, so the service holds no handler for a disposed
            // dialog.
            CurrentTripService.OnBeforeExit += BeforeExitHandler;

        }
        protected override async ValueTask DisposeAsyncCore(bool disposing)
        {
            if (disposing)
            {
                CurrentTripService.OnBeforeExit -= BeforeExitHandler;
            }
            await base.DisposeAsyncCore(disposing);
        }


        private async Task<bool> BeforeExitHandler()
        {
            var allow = true;
            if (_isModalVisible)
            {
                NotificationService.AddNotification(enmNotificationType.Warning,
                    Resources.UI.Trip_ExitHandler_Title,
                    Resources.UI.Trip_ExitHandler_Text);

                allow = false;
            }
            return allow;
        }


        /// <summary>
        /// StateHasChanged runs before ShowAsync so that the Modal receives the new WindowTitle.
        /// _isModalVisible becomes true only after ShowAsync returns.
        /// </summary>
        public async Task ShowModal(TalriNo.Shared.DTOs.PoiUpdate poi)
        {
            _Poi = poi;
            _lat = _Poi.Latitude;
            _lng = _Poi.Longitude;
            _title = _Poi.Title;

            if (_Poi.Id == 0)
            {
                WindowTitle = "Add new POI";
            }
            else
            {
                WindowTitle = (Resources.UI.EditGPS_Title);
            }
            StateHasChanged();

            await modal.ShowAsync();
            this._isModalVisible = true;

            if (poi.Id == 0)
            {
                _isPositionSet = false;
                // A new POI at exactly 0,0 counts as having no position, so the inner map copies
                // the outer map's centre and zoom. Otherwise it centres on the given point at zoom
                // 14 without selecting it. Either way Update still requires a pick.
                // SetPositionAndZoom takes longitude first.
                if (poi.Latitude == 0 && poi.Longitude == 0)
                {
                    var position = await mapComponent.GetMapPositionAsync();
                    double lat = position.lat;
                    double lon = position.lng;
                    double zoom = position.zoom;
                    await modalMapComponent.SetPositionAndZoom(lon, lat, zoom);
                }
                else
                {
                    await modalMapComponent.SetPositionAndZoom(_lng, _lat, 14); //14 is enough to set poi
                }
            }
            else
            {
                // An existing POI gets its marker placed and counts as set, so Submit without
                // changes returns its current coordinates.
                await modalMapComponent.SetSelectedPoi(_lng, _lat);
                _isPositionSet = true;
            }
        }


        /// <summary>
        /// Reads parseString through LocationStringParseManager. Only a successful parse with a
        /// non-null result moves the marker. On a failed parse the state stays as it was.
        /// </summary>
        async Task ParseString()
        {
            TalriNo.Shared.Models.GPS? item = null!;
            string error = "";
            if (Shared.Managers.LocationStringParseManager.ParseString(parseString, ref item!, ref error))
            {
                if (item != null)
                {
                    _lat = item.Latitude;
                    _lng = item.Longitude;
                    _isPositionSet = true;
                    await modalMapComponent.SetSelectedPoi(_lng, _lat);
                }
            }
        }



        Modal modal = default!;
        private MapComponent modalMapComponent = default!;


        private async Task HideModal()
        {
            await modal.HideAsync();
            this._isModalVisible = false;

        }

        private async Task OnHidden()
        {
            this._isModalVisible = false;
        }

        private async Task Cancel()
        {
            await HideModal();
            // zobrazení BlazorBootstrap.Modal trvá 300ms, tak čekám - není to ideální řešení...
            await Task.Delay(300);
            await CancelGPS.InvokeAsync();
        }

        /// <summary>
        /// The autocomplete name fills the title only when the PoiUpdate had none, so an existing
        /// title is kept. Without a position, only an info notification appears and the modal stays
        /// open.
        /// </summary>
        private async Task Update()
        {
            if (_isPositionSet)
            {
                _Poi.Latitude = _lat;
                _Poi.Longitude = _lng;
                if (String.IsNullOrEmpty(_Poi.Title))
                {
                    _Poi.Title = _title;
                }
                await HideModal();
                // zobrazení BlazorBootstrap.Modal trvá 300ms, tak čekám - není to ideální řešení...
                await Task.Delay(300);
                await UpdateGPS.InvokeAsync(_Poi);
            }
            else
            {
                NotificationService.AddNotification(enmNotificationType.Info, 
                                                        Resources.UI.Poi_Create_PositionNotSet_Title,
                                                         Resources.UI.Poi_Create_PositionNotSet_Text);

            }
        }
        /// <summary>
        /// Picking an address sets both the position and the title that Update may use.
        /// </summary>
        private void SuggestPoiOnAutoCompleteChanged(AutoCompletePoi.AddressData location)
        {

            _lat = location.Position.Lat;
            _lng = location.Position.Lon;
            _title = location.Name;
            _isPositionSet = true;

            modalMapComponent.SetSelectedPoi(location.Position.Lon, location.Position.Lat);

        }

        /// <summary>
        /// The tuple from MapComponent comes in longitude, latitude order. A map click leaves
        /// _title unchanged.
        /// </summary>
        private async Task HandleSelectPoi((double lon, double lat) coordinates)
        {
            (var lon, var lat) = coordinates;
            _lat = lat;
            _lng = lon;
            _isPositionSet = true;
        }

    }
}
