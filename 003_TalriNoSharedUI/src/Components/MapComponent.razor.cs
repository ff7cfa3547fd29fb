/*
 * Hosts a map drawn by a browser script and relays trip data, zooms and highlights between the
 * trip service and that script. Event handlers are subscribed to the trip and client services in
 * OnInitialized and removed in DisposeAsyncCore, which also disposes the script's map if one was
 * built. OnAfterRenderAsync builds the map once a render shows its container. It first obtains an
 * API key, then passes the layers, translations, option flags, mode and last used layer index. The
 * DotNetObjectReference passed to the script lets it call back into the JSInvokable methods for
 * clicks, context-menu actions, marker drags and layer changes. mapWasInitialized and mapPending
 * tie the map's lifetime to the maps-on setting, and every script call is addressed by Id, the
 * value rendered as the container's element id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Net.NetworkInformation;
using System.Security.Claims;
using TalriNo.Shared;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Pages.Trips.Components;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Components;
public partial class MapComponent : JSComponentBase
{
    /// <summary>
    /// Read only when the map is built, as an argument to the script's initialize call, so a later
    /// change does not reach a map that already exists.
    /// </summary>
    [Parameter]
    public bool SourceSwitchControlEnabled { get; set; } = true;

    [Parameter]
    public bool FullpageControlEnabled { get; set; } = true;

    /// <summary>
    /// Sent to the script as an int (ShowTrip 0, SelectPoi 1). It also gates callbacks: in
    /// SelectPoi a click places the marker and reports coordinates, while adding a stop from the
    /// map is refused.
    /// </summary>
    [Parameter]
    public MapMode Mode { get; set; } = MapMode.ShowTrip;

    /// <summary>
    /// Receives (longitude, latitude) in that order, from map clicks in SelectPoi mode and from
    /// every marker drag.
    /// </summary>
    [Parameter]
    public EventCallback<(double, double)> OnSelectPoi { get; set; }

    [Inject]
    protected iClientService ClientService { get; set; }

    [Inject]
    protected IClientConfigurationService ConfigurationService { get; set; }

    #region mapy.cz layers

    /// <summary>
    /// Rebuilt by InitializeLayers each time the map is built and serialized to the script with
    /// initialize; each Index equals the entry's list position.
    /// </summary>
    private List<MapLayer> layers;
    /// <summary>
    /// Keys are the names the script looks up; values are the localized UI strings.
    /// </summary>
    private Dictionary<string, string> translations;
    /// <summary>
    /// Set by the component reference capture in BuildRenderTree, so it is available only after the
    /// first render.
    /// </summary>
    private OpenPoiOnWeb openPoiOnWeb { get; set; }
    /// <summary>
    /// Created once and handed to the script so it can call the JSInvokable methods; it is disposed
    /// in DisposeAsyncCore.
    /// </summary>
    private DotNetObjectReference<MapComponent> objRef;

    /// <summary>
    /// Layers 1 and 2 put the API key into the tile URL. Doubled braces in the interpolated strings
    /// yield literal {z}, {x} and {y} placeholders. Layers 0 and 3 set their own Atribution, while
    /// 1 and 2 keep MapLayer's default, and none changes IsMapyCz from true.
    /// </summary>
    private void InitializeLayers(string apiKey)
    {
        layers =
        [
            new() { Index = 0, Title = UI.Map_Layer_Basic, TileURL = "https://tile.openstreetmap.org/{z}/{x}/{y}.png", Atribution = "&copy; OpenStreetMap" },
            new() { Index = 1, Title = UI.Map_Layer_Outdoor, TileURL = $"https://api.mapy.cz/v1/maptiles/outdoor/256@2x/{{z}}/{{x}}/{{y}}?apikey={apiKey}" },
            new() { Index = 2, Title = UI.Map_Layer_Winter, TileURL = $"https://api.mapy.cz/v1/maptiles/winter/256/{{z}}/{{x}}/{{y}}?apikey={apiKey}" },
            new() { Index = 3, Title = UI.Map_Layer_Aerial, TileURL = $"https://mt1.google.com/vt/lyrs=s&x={{x}}&y={{y}}&z={{z}}", Atribution = "© Google Maps" },
        ];
       
    }
    #endregion


    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Every handler added here is removed in DisposeAsyncCore; the two lists must stay paired,
        // or the services keep calling a disposed component.
        CurrentTripService.MapUpdate += MapUpdate;
        CurrentTripService.MapZoom += MapZoom;
        CurrentTripService.OnMapHighlight += OnMapHighlight;
        ClientService.UseMapsChanged += UseMapsChanged;

        translations = new Dictionary<string, string> {
            { "contextmenu_addpoi", UI.Map_CentextMenu_AddPoi},
            { "contextmenu_share", UI.Map_ContextMenu_Share },
            { "contextmenu_close", UI.Map_ContextMenu_Close },
            { "layers_routes", UI.Map_Layers_Routes },
            { "layers_gpx", UI.Map_Layers_GPX }
        };

        // ??= keeps an existing reference instead of creating a second one if initialization runs
        // again.
        objRef ??= DotNetObjectReference.Create(this);
    }

    /// <summary>
    /// Dispatches on the highlight type; any HighlightType other than Marker or Geometry is
    /// ignored.
    /// </summary>
    public async void OnMapHighlight(int poiId, HighlightType highlightType, bool highlight)
    {
        if (highlightType == HighlightType.Marker)
        {
            HighlightMarker(poiId, highlight);
        }
        if (highlightType == HighlightType.Geometry)
        {
            HighlightGeometry(poiId, highlight);
        }
    }

    /// <summary>
    /// Maps turned off (offline control): the script's map goes with its tiles and none is shown.
    /// Turned on again: the next render builds the map anew.
    /// </summary>
    private async void UseMapsChanged()
    {
        // Dispose runs only when a built map exists. Re-arming mapPending means the render that
        // shows the container again, once maps are back on, rebuilds the map.
        if (!ClientService.UseMaps && mapWasInitialized)
        {
            mapWasInitialized = false;
            mapPending = true;
            await JSRuntime.InvokeVoidAsync("window.sharedui.mapcomponent.dispose", Id);
        }
        // InvokeAsync puts the re-render on the renderer's context, because the event may be
        // raised elsewhere. BuildRenderTree then adds or drops the container div according to
        // UseMaps.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Each trip update from the service sends the whole trip to the script again.
    /// </summary>
    private async void MapUpdate(Trip trip)
    {
        await UpdateTrip(trip);
    }

    /// <summary>
    /// Object must match the Type, a Day for Day and a Poi for Poi, or the cast throws. A Day zoom
    /// with no Object zooms to the stops without a day, and a Poi zoom with no Object does nothing.
    /// </summary>
    private async void MapZoom(ZoomParam zoomParam)
    {

        if (zoomParam.Type == ZoomType.Trip)
        {
            await ZoomToTrip(zoomParam.Trip);
        }

        if (zoomParam.Type == ZoomType.Day)
        {
            if (zoomParam.Object != null)
            {
                await ZoomToDay(zoomParam.Trip, (Day)zoomParam.Object);
            }
            else
            {
                await ZoomToPoisWithoutDay(zoomParam.Trip);
            }
        }

        if (zoomParam.Type == ZoomType.Poi)
        {
            if (zoomParam.Object != null)
            {
                await ZoomToPoi((Poi)zoomParam.Object);
            }
        }
    }

    protected override async ValueTask DisposeAsyncCore(bool disposing)
    {
        if (disposing)
        {
            // Handlers are removed before the script map is disposed, so no service event reaches
            // the component while it tears down.
            CurrentTripService.MapUpdate -= MapUpdate;
            CurrentTripService.MapZoom -= MapZoom;
            CurrentTripService.OnMapHighlight -= OnMapHighlight;
            ClientService.UseMapsChanged -= UseMapsChanged;

            try
            {
                // The dispose call is skipped if initialize never completed, such as with no API
                // key, maps off, or a failed call.
                if (mapWasInitialized)
                {
                    await JSRuntime.InvokeVoidAsync("window.sharedui.mapcomponent.dispose", Id);
                }
            }
            catch (JSDisconnectedException exception)
            {
                _ = exception.Message;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The reference is released whether or not the dispose call succeeded.
                objRef?.Dispose();
            }
        }
        await base.DisposeAsyncCore(disposing);
    }

    /// <summary>
    /// Set only after the script's initialize returns, and cleared when maps are turned off; it
    /// decides whether a script-side dispose is needed.
    /// </summary>
    private bool mapWasInitialized = false;
    /// <summary>
    /// The map is built at the first render that shows it: the first, or the first after maps are
    /// turned on again.
    /// </summary>
    private bool mapPending = true;
    /// <summary>
    /// Runs after every render, but only builds the map when one is pending and maps are on;
    /// without UseMaps there is no element with Id for the script to use.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs on every render, but the value is only used for the map's initialization. A
        // missing setting falls back to layer 0.
        int? lml = await UserSettingService.GetLastMapLayer() ?? 0;

        if (mapPending && ClientService.UseMaps)
        {
            // Cleared before any await, so renders that happen while the key loads or initialize
            // runs do not start a second build.
            mapPending = false;
            if (objRef == null) return;

            // Load API key from configuration service
            string apiKey = ConfigurationService.MapyCzApiKey;
            // Configuration is loaded only if it hasn't been already; the key is then checked
            // again, and without one no map is built.
            if (string.IsNullOrEmpty(apiKey))
            {
                // Wait for configuration to be loaded
                if (!ConfigurationService.IsLoaded)
                {
                    await ConfigurationService.LoadConfigurationAsync();
                    apiKey = ConfigurationService.MapyCzApiKey;
                }
                
                if (string.IsNullOrEmpty(apiKey))
                {
                    Console.WriteLine("MapyCz:ApiKey is not available from configuration service");
                    return;
                }
            }

            if (objRef == null) return;

            // The layers need the key, so they are built only after it is known.
            InitializeLayers(apiKey);
            try
            {
                // The arguments are positional and must stay in the order the script's initialize
                // expects; lml is the stored layer index, 0 if none was saved.
                await JSRuntime.InvokeVoidAsync("window.sharedui.mapcomponent.initialize", objRef, Id, apiKey,
                    translations, SourceSwitchControlEnabled, FullpageControlEnabled, layers, lml, (int)Mode);
                mapWasInitialized = true;
                // A map shown again after maps were off gets the open trip back.
                if (!firstRender && CurrentTripService.Trip != null)
                {
                    await UpdateTrip(CurrentTripService.Trip);
                    await ZoomToTrip(CurrentTripService.Trip);
                }
            }
            catch (JSDisconnectedException)
            {
                // do nothing
            }
            catch (ObjectDisposedException)
            {
                // do nothing
            }
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Called by the script when the user switches layers; the stored index comes back as lml at
    /// the next build.
    /// </summary>
    [JSInvokable]
    public async Task SetLastMapLayer(int index)
    {
        await UserSettingService.SetLastMapLayer(index);
    }

    public async Task UpdateTrip(Trip currentTrip)
    {
        // This projects the trip into the shape the script expects. A stop with no day gets DayId
        // -1. Only route stops (ptRoute) carry `GpxGeometry`. An empty route string becomes null.
        var pois = currentTrip.Pois.Select(poi => new POI
        {
            Id = poi.Id,
            Lat = poi.Latitude,
            Lon = poi.Longitude,
            GpxGeometry = poi.PoiType == enmPoiType.ptRoute ? poi.Geometry : null,
            Geometry = string.IsNullOrEmpty(poi.RouteToPrevPoi_Geometry) ? null : poi.RouteToPrevPoi_Geometry,
            DayId = poi.DayId ?? -1,
            Title = poi.Title,
            RemovePoiFromTripOverview = poi.RemovePoiFromTripOverview
        }).ToList();

        // The whole stop list is sent on each update, together with whether the current user can
        // edit the trip, evaluated at the time of the call.
        await JSRuntime.InvokeVoidAsync("window.sharedui.mapcomponent.UpdateTrip", pois, objRef, Id, CurrentTripService.UserCanEditTrip());
    }

    /// <summary>
    /// Only the map's Id is sent, so the script zooms to the trip it last received through
    /// UpdateTrip.
    /// </summary>
    public async Task ZoomToTrip(Trip currentTrip)
    {
        await JSRuntime.InvokeVoidAsync("window.sharedui.mapcomponent.ZoomToTrip", Id);
    }

    /// <summary>
    /// With RouteToPreviousDay, the previous day's last routable stop is put first. For example, a
    /// day at order index 2 whose stops are 20 and 21, where Days[1] ends with routable stop 17,
    /// gives [17, 20, 21]. At index 0, or with no routable stop, only the day's own stops are sent.
    /// </summary>
    public async Task ZoomToDay(Trip currentTrip, Day day)
    {
        var pois = new List<int>();

        if (day.RouteToPreviousDay)
        {
            Poi lastPoi = null;
            if (day?.OrderIndex() > 0)
            {
                lastPoi = currentTrip.GetLastRoutablePoiFromDay(day.Trip.Days[day.OrderIndex().Value - 1]);
            }
            if (lastPoi != null)
            {
                pois.Add(lastPoi.Id);
            }
        }

        foreach (var item in day.Pois)
        {
            pois.Add(item.Id);
        }

        // The day's Id goes to the script along with the stop ids.
        await JSRuntime.InvokeVoidAsync("window.sharedui.mapcomponent.ZoomToPois", pois, Id, day.Id);
    }

    public async Task ZoomToPoi(Poi poi)
    {
        var pois = new List<int> { poi.Id };
        // Zooms to a single stop, passing -2 where ZoomToDay passes a day id.
        await JSRuntime.InvokeVoidAsync("window.sharedui.mapcomponent.ZoomToPois", pois, Id, -2);
    }

    public async Task HideFullPage()
    {
        await JSRuntime.InvokeVoidAsync("window.sharedui.mapcomponent.hideFullpage", Id);
    }

    public async Task ZoomToPoisWithoutDay(Trip currentTrip)
    {
        var pois = new List<int>();

        foreach (Poi poi in currentTrip.PoisWithoutDay)
        {
            pois.Add(poi.Id);
        }

        // Passes -1, the same DayId that UpdateTrip gives stops with no day.
        await JSRuntime.InvokeVoidAsync("window.sharedui.mapcomponent.ZoomToPois", pois, Id, -1);
    }

    public async Task SetSelectedPoi(double lng, double lat)
    {
        // Places or moves the single selection marker; the script takes longitude before latitude.
        await JSRuntime.InvokeVoidAsync("window.sharedui.mapcomponent.addOrUpdateMarker", Id, lng, lat, objRef);
        // marker will not be added - only zoom
        var pois = new List<int> { -1 };
        await JSRuntime.InvokeVoidAsync("window.sharedui.mapcomponent.ZoomToPois", pois, Id, -2);
    }

    private async Task HighlightMarker(int poiId, bool highlight)
    {
        await JSRuntime.InvokeVoidAsync("window.sharedui.mapcomponent.HighlightMarker", poiId, highlight, Id);
    }

    private async Task HighlightGeometry(int poiId, bool highlight)
    {
        await JSRuntime.InvokeVoidAsync("window.sharedui.mapcomponent.HighlightGeometry", poiId, highlight, Id);
    }

    #region JSInvokable Methods

    /// <summary>
    /// In SelectPoi mode a click moves the marker and then notifies the parent, if it bound
    /// OnSelectPoi. In ShowTrip mode the click is only logged.
    /// </summary>
    [JSInvokable]
    public async Task OnMapClick(double lng, double lat)
    {
        if (Mode == MapMode.SelectPoi)
        {
            Console.WriteLine($"Clicked at longitude: {lng}, latitude: {lat} in SelectPoi mode");
            await JSRuntime.InvokeVoidAsync("window.sharedui.mapcomponent.addOrUpdateMarker", Id, lng, lat, objRef);
            if (OnSelectPoi.HasDelegate)
            {
                await OnSelectPoi.InvokeAsync((lng, lat));
            }
        }
        else
        {
            Console.WriteLine($"Clicked at longitude: {lng}, latitude: {lat}");
        }
    }

    [JSInvokable]
    public async Task OnAddPOI(double lng, double lat)
    {
        // Only add POI when NOT in SelectPoi mode
        if (Mode != MapMode.SelectPoi)
        {
            // GPS receives latitude first, the reverse of the callback's (lng, lat) order.
            CurrentTripService.AddPoiFromMap(new GPS(lat, lng));
        }
    }

    [JSInvokable]
    public async Task OnShareToOtherApps(double lng, double lat)
    {
        // Create a simple POI to share
        var poi = new Poi()
        {
            Latitude = lat,
            Longitude = lng,
            Title = UI.Map_SharedAnonymousLocation_Title
        };

        // Native map apps are preferred. Otherwise the captured dialog shows the location, which
        // needs the first render to have set openPoiOnWeb.
        if (ClientService.IsOtherMapAppsAvailable())
        {
            ClientService.OpenOtherMapApps(poi.Latitude, poi.Longitude, poi.Title);
        }
        else
        {
            // open modal dialog to show the coordinates
            await openPoiOnWeb.ShowModal(poi);
        }
    }

    /// <summary>
    /// Returns a plain bool so the script gets the answer synchronously when it builds its context
    /// menu.
    /// </summary>
    [JSInvokable]
    public bool IsAddPOIFromMapAvailable()
    {
        // Disable Add POI option when in SelectPoi mode
        if (Mode == MapMode.SelectPoi)
        {
            return false;
        }

        return CurrentTripService.IsAddPOIFromMapAvailable();
    }

    [JSInvokable]
    public async Task OnMarkerDragEnd(double lng, double lat)
    {
        Console.WriteLine($"Marker dragged to longitude: {lng}, latitude: {lat}");
        
        // Unlike OnMapClick, this notifies the parent in any Mode.
        if (OnSelectPoi.HasDelegate)
        {
            await OnSelectPoi.InvokeAsync((lng, lat));
        }
    }

    [JSInvokable]
    public async Task OnMarkerClick(int poiId)
    {
        Console.WriteLine($"Clicked marker with POI ID: {poiId}");

        // The highlight goes through the trip service, and the full-page map view is then closed.
        CurrentTripService.HighlightPoi(poiId, HighlightType.Marker);
        await HideFullPage();
    }

    [JSInvokable]
    public async Task OnGeometryClick(int poiId)
    {
        Console.WriteLine($"Clicked geometry with POI ID: {poiId}");

        CurrentTripService.HighlightPoi(poiId, HighlightType.Geometry);
        await HideFullPage();
    }

    public async Task SetPositionAndZoom(double lng, double lat, double zoom)
    {
        await JSRuntime.InvokeVoidAsync("window.sharedui.mapcomponent.setPositionAndZoom", Id, lng, lat, zoom);
    }

    public async Task<(double lng, double lat, double zoom)> GetMapPositionAsync()
    {
        // The script returns an object with lat, lng and zoom keys; a missing key throws
        // KeyNotFoundException.
        var result = await JSRuntime.InvokeAsync<Dictionary<string, double>>(
            "window.sharedui.mapcomponent.getMapPosition", Id);

        double lat = result["lat"];
        double lng = result["lng"];
        double zoom = result["zoom"];

        // The result is reordered to (lng, lat, zoom), matching the order SetPositionAndZoom
        // takes.
        return (lng, lat, zoom);
    }

    #endregion

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so the diff can match elements across renders.
        // With maps off there is no map container, so nothing loads a map or its tiles.
        if (ClientService.UseMaps)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", Id);
            builder.AddAttribute(2, "style", "background: #e9e9e9; height: 100%; ");
            builder.AddElementReferenceCapture(3, element => Element = element);
            builder.CloseElement();
        }
        builder.AddMarkupContent(4, "\r\n");
        // The dialog is rendered whether maps are on or off, so its reference capture survives
        // switching maps off and on.
        builder.OpenComponent<OpenPoiOnWeb>(5);
        builder.AddComponentReferenceCapture(6, component => openPoiOnWeb = (OpenPoiOnWeb)component);
        builder.CloseComponent();
    }

    /// <summary>
    /// Serialized to the script in initialize, so the property names form the shape the script
    /// reads. The Atribution default is the HTML credit shown by the layers that don't set their
    /// own.
    /// </summary>
    public class MapLayer
    {
        public int Index { get; set; }
        public string Title { get; set; }
        public string TileURL { get; set; }
        public string Atribution { get; set; } = "<a href=\"http://mapy.cz/\" target=\"_blank\"><img width=\"70px\" src=\"https://api.mapy.cz/img/api/logo.svg\"></a><a href=\"https://api.mapy.cz/copyright\" target=\"_blank\"><small>&copy; Seznam.cz a.s. a další</small></a>";
        public bool IsMapyCz { get; set; } = true;
    }

    /// <summary>
    /// The stop shape sent by UpdateTrip, and its property names are what the script reads.
    /// </summary>
    public class POI
    {
        public int Id { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public string? GpxGeometry { get; set; }
        /// <summary>
        /// `Geometry` is the route to the previous stop. `GpxGeometry` is a route stop's own
        /// shape.
        /// </summary>
        public string? Geometry { get; set; }
        /// <summary>
        /// -1 when the stop belongs to no day.
        /// </summary>
        public int DayId { get; set; }
        public string Title { get; set; }
        public bool RemovePoiFromTripOverview { get; set; }
    }

    /// <summary>
    /// Sent to the script as its int value, so reordering the members changes what the script
    /// receives.
    /// </summary>
    public enum MapMode
    {
        ShowTrip,
        SelectPoi
    }
}
