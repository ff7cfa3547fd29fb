/*
 * Declares the contract the shared UI uses to read and change trips, days, points of interest,
 * photos, documents, check lists, permissions, comments, action logs and user settings. All
 * members but three return a Task; the three synchronous ones are the two JSON-to-object
 * conversions and the base address getter. Writes return the affected entity inside
 * SaveResultWithValidation<T>, or SaveResultWithValidationEmpty where no entity comes back.
 * Deletes return DeleteResultWithValidation, and validation outcomes are carried in these result
 * objects.
 */
using System.IO;
using TalriNo.Shared;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Filters;
using TalriNo.Shared.Models;

namespace TalriNo.SharedUI.Services
{
    public interface iTalriNoService
    {
        /// <summary>
        /// Paged query whose filter is typed by TripFilter; it returns TripRow rows rather than
        /// full Trip objects.
        /// </summary>
        Task<DataViewResult<TripRow>> GetTrips(DataViewRequestFilter<TripFilter> dataViewRequest);
        /// <summary>
        /// Trips are fetched by a string guid, but TripDeleteAsync takes an int id, so callers need
        /// both identifiers.
        /// </summary>
        Task<Trip> GetTrip(string guid);
        Task<string> GetTripJson(string guid);
        /// <summary>
        /// Synchronous, unlike the fetches, so a caller holding text from GetTripJson can rebuild a
        /// Trip without awaiting.
        /// </summary>
        Trip GetTripFromJson(string json);
        Task<SaveResultWithValidation<Trip>> TripInsertAsync(TripInsert tripInsert);
        Task<SaveResultWithValidation<Trip>> TripUpdateAsync(TripUpdate tripUpdate);
        Task<SaveResultWithValidation<Trip>> TripSetMainPhotoAsync(TripSetMainPhotoDto tripSetMainPhotoDto);
        Task<DeleteResultWithValidation> TripDeleteAsync(int id);

        /// <summary>
        /// Inserting a day takes the parent Trip as well as the DTO; the two POI inserts below take
        /// a Trip and a Day, or only a Trip.
        /// </summary>
        Task<SaveResultWithValidation<Day>> DayInsertAsync(DayInsert dayInsert, Trip trip);
        Task<SaveResultWithValidation<Day>> DayUpdateAsync(DayUpdate dayUpdate);
        /// <summary>
        /// Each move-to-position member, for days, POIs, check lists, groups, items and comments,
        /// takes its own DTO and returns a save result for the moved entity.
        /// </summary>
        Task<SaveResultWithValidation<Day>> DayMoveToPositionAsync(DayMoveToPosition dayMoveToPosition);
        Task<DeleteResultWithValidation> DayDeleteAsync(int id);

        Task<SaveResultWithValidation<Poi>> PoiInsertToDayAsync(PoiInsert poiInsert, Trip trip, Day day);
        Task<SaveResultWithValidation<Poi>> PoiInsertToTripAsync(PoiInsert poiInsert, Trip trip);
        Task<SaveResultWithValidation<Poi>> PoiUpdateAsync(PoiUpdate poiUpdate);
        Task<SaveResultWithValidation<Poi>> PoiCopyAsync(PoiCopyDto poiCopyDto);
        Task<SaveResultWithValidation<Poi>> PoiSetRoutingAsync(PoiRouting poiRouting);
        Task<SaveResultWithValidation<Poi>> PoiUpdateRouteOwnAsync(PoiUpdateRoute poiUpdateRoute);
        Task<SaveResultWithValidation<Poi>> PoiMoveToPositionInDayAsync(PoiMoveToPositionInDay poiMoveToPosition);
        Task<SaveResultWithValidation<Poi>> PoiMoveToDayAsync(PoiMoveToDay poiMoveToDay);
        Task<DeleteResultWithValidation> PoiDeleteAsync(int id);
        /// <summary>
        /// Geometry can be deleted apart from its POI; both deletes take the POI's int id.
        /// </summary>
        Task<DeleteResultWithValidation> PoiDeleteGeometryAsync(int id);
        /// <summary>
        /// Fetching the geometry file needs both POI and trip ids, while GetGeometry_DocumentInfo
        /// below needs only the POI id and returns a Geometry_Document instead of a Stream.
        /// </summary>
        Task<Stream> GetGeometry_Document(int poiId, int tripId);
        Task<Geometry_Document> GetGeometry_DocumentInfo(int poiId);
        /// <summary>
        /// Returns no entity, whereas the properties update on the next line returns the changed
        /// Poi.
        /// </summary>
        Task<SaveResultWithValidationEmpty> UpdateGeometryAsync(PoiGeometryUpdateDto poiGeometryUpdateDto);
        Task<SaveResultWithValidation<Poi>> UpdateGeometryPropertiesAsync(PoiGeometryUpdatePropertiesDto poiGeometryUpdatePropertiesDto);

        /// <summary>
        /// maxwidth and maxheight are both nullable, so either can be left unset.
        /// </summary>
        Task<Stream> PhotoAsync(string fileGuid, int tripId, int? maxwidth, int? maxheight);
        Task RefreshConnectionBeforeUploadingPhotos();
        Task<PhotoInsertResult> PhotoInsertAsync(PhotoInsert photoInsert);
        Task<PhotoDeleteResult> PhotoDeleteAsync(PhotoDelete photoDelete);
        Task<SaveResultWithValidation<Trip>> PhotoGalleryUpdateAsync(PhotoGalleryUpdateDto photoGalleryUpdateDto);

        /// <summary>
        /// The same file is offered as a Stream here and as a byte array on the next line; both are
        /// keyed by file guid plus trip id.
        /// </summary>
        Task<Stream> DocumentAsync(string fileGuid, int tripId);
        Task<byte[]> DocumentByteAsync(string fileGuid, int tripId);
        Task<DocumentInsertResult> DocumentInsertAsync(DocumentInsert documentInsert);
        Task<DocumentDeleteResult> DocumentDeleteAsync(DocumentDelete documentDelete);
        Task<SaveResultWithValidation<Document>> DocumentUpdateAsync(DocumentUpdateDto documentUpdate);

        /// <summary>
        /// Takes no arguments, so no user id is passed in.
        /// </summary>
        Task<UserSetting> UserSettingGetAsync();
        Task<SaveResultWithValidation<UserSetting>> UserSettingUpdateAsync(UserSettingUpdateDto userSettingUpdateDto);

        Task<SaveResultWithValidation<CheckList>> CheckListInsertAsync(CheckListInsertDto checkListInsertDto);
        Task<DataViewResult<CheckListRow>> GetCheckLists(DataViewRequestFilter<CheckListFilter> dataViewRequest);
        Task<CheckList> GetCheckList(int id);
        /// <summary>
        /// Synchronous like GetTripFromJson, though check lists are fetched by int id and have no
        /// JSON-returning fetch here.
        /// </summary>
        CheckList GetCheckListFromJson(string json);
        Task<SaveResultWithValidation<CheckList>> CheckListUpdateAsync(CheckListUpdateDto checkListUpdateDto);
        Task<SaveResultWithValidation<CheckList>> CheckListMoveToPositionAsync(CheckListMoveToPositionDto checkListMoveToPositionDto);
        Task<DeleteResultWithValidation> CheckListDeleteAsync(int id);
        Task<SaveResultWithValidation<CheckList>> CheckListCopyAsync(CheckListCopyDto checkListCopyDto);

        Task<SaveResultWithValidation<CheckListGroup>> CheckListGroupInsertAsync(CheckListGroupInsertDto checkListGroupInsertDto);
        Task<SaveResultWithValidation<CheckListGroup>> CheckListGroupUpdateAsync(CheckListGroupUpdateDto checkListGroupUpdateDto);
        Task<SaveResultWithValidation<CheckListGroup>> CheckListGroupMoveToPositionAsync(CheckListGroupMoveToPositionDto checkListGroupMoveToPositionDto);
        Task<DeleteResultWithValidation> CheckListGroupDeleteAsync(int id);
        Task<SaveResultWithValidation<CheckListGroup>> CheckListGroupCopyAsync(CheckListGroupCopyDto checkListGroupCopyDto);

        Task<SaveResultWithValidation<CheckListItem>> CheckListItemInsertAsync(CheckListItemInsertDto checkListItemInsertDto);
        Task<SaveResultWithValidation<CheckListItem>> CheckListItemUpdateAsync(CheckListItemUpdateDto checkListItemUpdateDto);
        /// <summary>
        /// Completion has its own DTO and call, apart from the general item update above.
        /// </summary>
        Task<SaveResultWithValidation<CheckListItem>> CheckListItemUpdateCompletedAsync(CheckListItemUpdateCompletedDto checkListItemUpdateCompletedDto);
        Task<SaveResultWithValidation<CheckListItem>> CheckListItemMoveToPositionAsync(CheckListItemMoveToPositionDto checkListItemMoveToPositionDto);
        Task<DeleteResultWithValidation> CheckListItemDeleteAsync(int id);
        /// <summary>
        /// Returns the whole CheckList rather than a single item.
        /// </summary>
        Task<SaveResultWithValidation<CheckList>> ImportCheckListItemsAsync(ImportCheckListItemsDto importCheckListItemsDto);

        /// <summary>
        /// Execute DataView for Users of Objects - PermissionToObjectRow
        /// </summary>
        Task<DataViewResult<PermissionToObjectRow>> GetPermissionToObjects(DataViewRequestFilter<PermissionToObjectFilter> dataViewRequest);
        Task<SaveResultWithValidationEmpty> SetRole(PermissionToObjectSetRoleDto permissionToObjectSetRoleDto);

        /// <summary>
        /// Takes and returns the same DTO type.
        /// </summary>
        Task<PermissionToObjectGetInfoDto> PermissionToObjectGetInfo(PermissionToObjectGetInfoDto permissionToObjectGetInfoDto);

        Task<DeleteResultWithValidation> CommentDeleteAsync(int id);
        Task<SaveResultWithValidation<Comment>> CommentUpdateAsync(CommentUpdateDto commentUpdate);
        Task<SaveResultWithValidation<Comment>> CommentInsertAsync(CommentInsertDto commentInsert);
        Task<SaveResultWithValidation<Comment>> CommentMoveToPositionAsync(CommentMoveToPositionDto commentMoveToPosition);

        /// <summary>
        /// tripIds is nullable and defaults to null, so it can be omitted.
        /// </summary>
        Task<Stream> TripsExportToFileAsync(List<int>? tripIds = null);

        Task<SaveResultWithValidationEmpty> ActionLogInsertAsync(ActionLogInsertDto actionLogInsert);

        /// <summary>
        /// Synchronous, unlike GetConfigurationAsync below.
        /// </summary>
        string GetAPIBaseAddress();
        Task<TalriNoConfigurationDto> GetConfigurationAsync();
    }
}
