using Blazored.LocalStorage;
using Microsoft.JSInterop;
using System.Threading.Tasks;
using System.Net.Http.Json;
using System.Text.Json;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Authentication;
using System.Net.Http.Headers;
using System.ComponentModel.DataAnnotations;

namespace TalriNo.SharedUI.Services
{
    /// <summary>
    /// Tells the highlight calls and their events whether a POI's marker or its drawn geometry is
    /// meant. The declared order fixes the values Marker = 0 and Geometry = 1, so reordering
    /// changes any number stored or passed.
    /// </summary>
    public enum HighlightType
    {
        Marker,
        Geometry
    }
    /// <summary>
    /// Holds one current trip, and most methods act on Trip instead of taking a trip id. Map
    /// coordination goes through method/event pairs (UpdateMap/MapUpdate, ZoomMap/MapZoom,
    /// HighlightMap/OnMapHighlight, HighlightPoi/OnHighLightPoi, AddPoiFromMap/OnAddPoiFromMap,
    /// AddNewPoiToDay/OnAddNewPoiToDay), so components need not reference each other. The
    /// selectedDayIndex arguments are an index in MapAndDay mode and null in MapAndEditPoi mode.
    /// UpdateDay takes a plain int, so it has no MapAndEditPoi form. OnBeforeExit is a
    /// Func&lt;Task&lt;bool&gt;&gt;: invoked directly as a multicast delegate it returns only the
    /// last handler's task, so with several subscribers each handler must be called separately to
    /// collect every answer.
    /// </summary>
    public interface ICurrentTripService
    {
        /// <summary>
        /// Set specific trip by guid and load it from server.
        /// </summary>
        /// <param name="guid">Trip guid</param>
        Task SetTrip(string guid);

        /// <summary>
        /// Set loaded trip also in offline mode.
        /// </summary>
        /// <param name="tripJson">Serialized trip to json.</param>
        /// <returns>none</returns>
        Task SetOfflineTrip(string tripJson);

        /// <summary>
        /// Remove currently loaded trip.
        /// </summary>
        void UnloadTrip();

        /// <summary>
        /// Currently loaded trip.
        /// </summary>
        Trip? Trip { get; }

        /// <summary>
        /// Return true, if user can edit loaded trip, return false, when user is observer, trip not loaded or doesnt has owner.
        /// </summary>
        /// <returns>Return true, if user can edit loaded trip, return false, when user is observer, trip not loaded or doesnt has owner.</returns>
        bool UserCanEditTrip();

        /// <summary>
        /// Return true, if user owns loaded trip.
        /// </summary>
        /// <returns>Return true, if user owns loaded trip.</returns>
        bool UserOwnTrip();

        /// <summary>
        /// Params to load trip.
        /// </summary>
        TripUIParams TripUIParams { get; set; }

        /// <summary>
        /// Reload currently loaded trip on server.
        /// </summary>
        Task ReloadTrip(TripUIParams param);
        /// <summary>
        /// Carries no argument. Handlers read Trip and TripUIParams to get the reloaded state.
        /// </summary>
        event Action? TripReloaded;

        /// <summary>
        /// Return all documents images coresponding to trip.
        /// </summary>
        Task<List<byte[]>> DocumentsOfTrip();

        /// <summary>
        /// Return all assigned checkLists.
        /// </summary>
        Task<List<CheckList>?> CheckListsOfTrip();

        /// <summary>
        /// Return true if trip is loaded in offline mode, false if trip is loaded in online mode and null if tri not loaded.
        /// </summary>
        bool? LoadedOfflineVersion { get; }

        /// <summary>
        /// Upload photo to server.
        /// </summary>
        /// <param name="pi">Insert Photo info.</param>
        /// <param name="selectedDayIndex">
        /// Index of current day. Current index of main photo page when in MapAndDay mode, null when in MapAndEditPoi mode.
        /// </param>
        /// <returns>True if photo is uploaded.</returns>
        Task<bool> UploadPhoto(PhotoInsert pi, int? selectedDayIndex);


        /// <summary>
        /// Delete photo from server.
        /// </summary>
        /// <param name="pd">Photo delete info.</param>
        /// <param name="selectedDayIndex">
        /// Index of current day. Current index of main photo page when in MapAndDay mode, null when in MapAndEditPoi mode.
        /// </param>
        Task<bool> DeletePhoto(PhotoDelete pd, int? selectedDayIndex);

        /// <summary>
        /// Update photo gallery on server.
        /// </summary>
        /// <param name="pgu">PhotoGallery update info.</param>
        /// <param name="selectedDayIndex">
        /// Index of current day. Current index of main photo page when in MapAndDay mode, null when in MapAndEditPoi mode.
        /// </param>
        Task UpdatePhotoGallery(PhotoGalleryUpdateDto pgu, int? selectedDayIndex);

        /// <summary>
        /// Set main photo to selected photo.
        /// </summary>
        /// <param name="photoGuid">Photo guid.</param>
        Task SetMainPhoto(string photoGuid);

        /// <summary>
        /// Update trip on server.
        /// </summary>
        /// <param name="tu">Trip also with IsPublic update info.</param>
        /// <returns>True on success, false otherwize.</returns>
        Task<bool> UpdateTrip(TripUpdate tu);

        /// <summary>
        /// Delete currently loaded trip on server and go to home.
        /// </summary>
        Task<bool> DeleteCurrentTrip();

        /// <summary>
        /// Add new day to server.
        /// </summary>
        Task AddDay();

        /// <summary>
        /// Add new day before the concrete day. 
        /// </summary>
        /// <param name="day">Day, before wich the new day should be inserted.</param>
        Task AddDayBeforeDay(Day day);

        /// <summary>
        /// Add new day after the concrete day. 
        /// </summary>
        /// <param name="day">Day, after wich the new day should be inserted.</param>
        Task AddDayAfterDay(Day day);

        /// <summary>
        /// Delete day from server.
        /// </summary>
        /// <param name="day">Day to delete.</param>
        Task DeleteDay(Day day);

        /// <summary>
        /// Update day on server.
        /// </summary>
        /// <param name="du">Day update info.</param>
        /// <param name="selectedDayIndex">
        /// Index of current day. Current index of main photo page when in MapAndDay mode.
        /// </param>
        /// <returns>True on success, false otherwize.</returns>
        Task<bool> UpdateDay(DayUpdate du, int selectedDayIndex);

        /// <summary>
        /// Change position of day.
        /// </summary>
        /// <param name="day">Day, that we want to move.</param>
        /// <returns>None.</returns>
        Task DayMoveLeft(Day day);

        /// <summary>
        /// Change position of day.
        /// </summary>
        /// <param name="day">Day, that we want to move.</param>
        /// <returns>None.</returns>
        Task DayMoveRight(Day day);

        /// <summary>
        /// Delete point of interest.
        /// </summary>
        /// <param name="poi">Poi to delete.</param>
        Task DeletePoi(Poi poi);

        /// <summary>
        /// Delete points of interest geometry.
        /// </summary>
        /// <param name="poi">Poi that has geometry to delete.</param>
        Task DeletePoiGeometry(Poi poi);

        /// <summary>
        /// Update point of interest.
        /// </summary>
        /// <param name="pu">Poi update info.</param>
        /// <returns>True of success, false otherwize.</returns>
        Task<bool> UpdatePoi(PoiUpdate pu, Day poiDay);

        /// <summary>
        /// Insert point of interest.
        /// </summary>
        /// <param name="pi">Poi info.</param>
        /// <returns>Id of new poi on succes, otherwize null.</returns>
        Task<int?> InsertPoi(PoiInsert pi, Day poiDay);

        /// <summary>
        /// Copy poi with existing description.
        /// </summary>
        /// <param name="poi">Poi to copy.</param>
        /// <param name="tripId">New tripId.</param>
        /// <param name="dayId">Day Id to copy poi to.</param>
        /// <param name="copyDescription">True if descripiton should be copied.</param>
        /// <param name="copyPhotos">True if photos should be copied.</param>
        /// <returns>True if copy is success, false otherwize.</returns>
        Task<bool> CopyPoi(Poi poi, int tripId, int? dayId, bool copyDescription, bool copyPhotos);

        /// <summary>
        /// Set routing for poi with one waypoint.
        /// </summary>
        /// <param name="pr">RouteData update info.</param>
        Task SetPoiRouting(PoiRouting pr, Day poiDay);

        /// <summary>
        /// Update routedata and route previous poi.
        /// </summary>
        /// <param name="pur">Poi update routedata info.</param>
        /// <returns>True on success, false otherwize.</returns>
        Task<bool> PoiUpdateRouteOwn(PoiUpdateRoute pur, Day poiDay);

        /// <summary>
        /// Change position of poi.
        /// </summary>
        /// <param name="poi">Poi, that we want to move.</param>
        /// <param name="up">True if we want to move up, false if down.</param>
        /// <returns>None.</returns>
        Task MovePoi(Poi poi, bool up);

        /// <summary>
        /// Change position of poi.
        /// </summary>
        /// <param name="poi">Poi, that we want to move.</param>
        /// <param name="newIndex">New index of poi.</param>
        /// <returns>None.</returns>
        Task MovePoi(Poi poi, int newIndex);

        /// <summary>
        /// Move POI to another day.
        /// </summary>
        /// <param name="poiMoveToDay">Move info.</param>
        /// <param name="selectDayIndex">
        /// Index of current day. Current index of main photo page when in MapAndDay mode, null when in MapAndEditPoi mode.
        /// </param>
        Task MovePoiToDay(PoiMoveToDay poiMoveToDay, int? selectDayIndex);

        /// <summary>
        /// Like UpdatePoi, both geometry updates take the Day holding the POI next to the DTO. True
        /// means success, as with the other Update methods.
        /// </summary>
        Task<bool> UpdatePoiGeometry(PoiGeometryUpdateDto poiGeometryUpdateDto, Day poiDay);

        Task<bool> UpdatePoiGeometryProperties(PoiGeometryUpdatePropertiesDto poiGeometryUpdatePropertiesDto, Day poiDay);

        Task RefreshConnectionBeforeUploadingPhotos();

        /// <summary>
        /// Upload document to server.
        /// </summary>
        /// <param name="di">Insert Document info.</param>   
        /// <returns>True if document is uploaded.</returns>
        Task<bool> UploadDocument(DocumentInsert di);


        /// <summary>
        /// Delete document from server.
        /// </summary>
        /// <param name="dd">Document delete info.</param>
        Task DeleteDocument(DocumentDelete dd);

        /// <summary>
        /// Update document on server.
        /// </summary>
        /// <param name="du">Document update info.</param>
        Task<bool> UpdateDocument(DocumentUpdateDto du);

        /// <summary>
        /// Update trip on map.
        /// </summary>
        event Action<Trip> MapUpdate;
        /// <summary>
        /// Pairs with MapUpdate, the only event here declared without '?'. Its handlers receive a
        /// Trip argument.
        /// </summary>
        void UpdateMap();

        /// <summary>
        /// Invoked, when map should zoom to coordinate or section.
        /// </summary>
        event Action<ZoomParam>? MapZoom;
        /// <summary>
        /// Pairs with MapZoom. Per the event's doc, ZoomParam describes either a coordinate or a
        /// section.
        /// </summary>
        void ZoomMap(ZoomParam zoom);

        /// <summary>
        /// Invoked, when map should highlight POI or geometry.
        /// </summary>
        void HighlightMap(int poiId, HighlightType highlightType, bool highlight);

        /// <summary>
        /// Invoked, when map should highlight POI or geometry.
        /// </summary>
        event Action<int, HighlightType, bool>? OnMapHighlight;

        /// <summary>
        /// Return image src string.
        /// </summary>
        /// <param name="fileGuid">Guid of image.</param>
        /// <param name="maxwidth">If null, OriginalMaxWidth is used.</param>
        /// <param name="maxheight">If null, OriginalMaxHeight is used.</param>
        /// <returns>Image src string.</returns>
        string GetImageUrl(string fileGuid, int? maxwidth, int? maxheight);

        /// <summary>
        /// Return image src string.
        /// </summary>
        /// <param name="fileGuid">Guid of image.</param>
        /// <param name="maxwidth">If null, OriginalMaxWidth is used.</param>
        /// <param name="maxheight">If null, OriginalMaxHeight is used.</param>
        /// <param name="tripId">Id of asociated trip.</param>
        /// <returns>Image src string.</returns>
        string GetImageUrl(string fileGuid, int? maxwidth, int? maxheight, int tripId);

        /// <summary>
        /// Highlight single POI.
        /// </summary>
        /// <param name="poiId">Poi to highlight.</param>
        void HighlightPoi(int poiId, HighlightType highlightType);

        /// <summary>
        /// Invoked, when POI should be highlighted.
        /// </summary>
        event Action<int, HighlightType>? OnHighLightPoi;

        /// <summary>
        /// Return true if adding new POI from map is available.
        /// </summary>
        /// <returns>True if adding new POI from map is available.</returns>
        bool IsAddPOIFromMapAvailable();

        /// <summary>
        /// Add new POI.
        /// </summary>
        /// <param name="gps">GPS Position of POI.</param>
        void AddPoiFromMap(GPS gps);

        /// <summary>
        /// Invoked, when new POI from map should be added.
        /// </summary>
        event Action<GPS>? OnAddPoiFromMap;

        /// <summary>
        /// Invoked, when new POI should be added. Current index of main photo page when in MapAndDay mode, null when in MapAndEditPoi mode.
        /// </summary>
        event Action<int?, GPS>? OnAddNewPoiToDay;

        /// <summary>
        /// Add new POI to day on given index.
        /// </summary>
        /// <param name="dayId">Day id of new POI.</param>
        /// <param name="gps">GPS Position of POI.</param>
        void AddNewPoiToDay(int? dayId, GPS gps);

        /// <summary>
        /// Invoked before exiting trip.
        /// </summary>
        event Func<Task<bool>>? OnBeforeExit;

        /// <summary>
        /// Return true if user can exit without blocking update:
        ///  describtion/new day/new poi editor opened.
        /// </summary>
        Task<bool> EnableExit();

        Task JoinToTrip(bool join);

        /// <summary>
        /// Set role for user.
        /// </summary>
        /// <param name="ptoDto">Set role info.</param>
        /// <returns>True on success, false otherwize.</returns>
        Task<bool> SetRole(PermissionToObjectSetRoleDto ptoDto);

        /// <summary>
        /// Delete comment from server.
        /// </summary>
        /// <param name="comment">to delete.</param>
        Task DeleteComment(Comment comment);

        /// <summary>
        /// Update comment on server.
        /// </summary>
        /// <param name="cu">Comment update info.</param>
        Task<bool> UpdateComment(CommentUpdateDto cu);

        /// <summary>
        /// Insert comment to server.
        /// </summary>
        /// <param name="ci">Info for new comment.</param>
        /// <returns>Id for new comment on succes, othervize null.</returns>
        Task<int?> InsertComment(CommentInsertDto ci);

        /// <summary>
        /// Change position of comment.
        /// </summary>
        /// <param name="comment">Comment, that we want to move.</param>
        /// <param name="newIndex">New position.</param>
        /// <returns>None.</returns>
        Task MoveComment(Comment comment, int newIndex);
    }
}
