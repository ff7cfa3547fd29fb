/*
 * Keeps one trip loaded for the UI, along with the user's edit and ownership flags and a
 * TripUIParams that says which tab, day and POI the trip view should show. A trip is loaded online
 * by guid through SetTrip or from JSON through SetOfflineTrip, and UnloadTrip clears it. Most edit
 * methods follow one path: run the DTO's ClientValidate, send the change through iTalriNoService,
 * and on failure post the validation results as an "Errors" notification group. On success most of
 * them build a TripUIParams and call ReloadTrip, which refetches the trip, recomputes the flags
 * and raises TripReloaded. The map and exit events are relays: calling a method here raises the
 * event for its subscribers.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using TalriNo.Shared;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Filters;
using TalriNo.Shared.Models;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Authentication;

namespace TalriNo.SharedUI.Services
{
    public class CurrentTripService : ICurrentTripService
    {
        //main
        private Trip _trip;
        /// <summary>
        /// Set by LoadUserCanEditTrip, which runs after SetTrip, SetOfflineTrip and each
        /// ReloadTrip, and cleared by UnloadTrip; callers read it through UserCanEditTrip().
        /// </summary>
        private bool _userCanEditTrip;
        /// <summary>
        /// Same lifecycle as _userCanEditTrip, set from the trip's role and read through
        /// UserOwnTrip().
        /// </summary>
        private bool _userOwnTrip;
        /// <summary>
        /// Three states: null while no trip is loaded, false after SetTrip, true after
        /// SetOfflineTrip. ReloadTrip and LoadUserCanEditTrip compare it with false explicitly, so
        /// both null and true block a server refresh and editing.
        /// </summary>
        private bool? _loadedOfflineVersion = null;

        //services
        private iTalriNoService TalriNoService { get; set; }
        private INotificationService NotificationService { get; set; }
        private AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        /// <summary>
        /// The three dependencies are stored once here and not reassigned anywhere in the class; no
        /// trip is loaded until SetTrip or SetOfflineTrip runs.
        /// </summary>
        public CurrentTripService(
            iTalriNoService talriNoService,
            INotificationService notificationService,
            AuthenticationStateProvider authenticationStateProvider
        )
        {

            TalriNoService = talriNoService;
            NotificationService = notificationService;
            AuthenticationStateProvider = authenticationStateProvider;
        }

        /// <summary>
        /// Null before the first load and after UnloadTrip or a successful DeleteCurrentTrip. Each
        /// ReloadTrip swaps in a new Trip instance, so Day or Poi objects taken from an earlier
        /// Trip are no longer part of it after a reload.
        /// </summary>
        public Trip Trip { get { return _trip; } }

        //UI Params
        private TripUIParams _tripUIParams = new TripUIParams();
        /// <summary>
        /// Tab, selected day index and selected POI for the trip view. ReloadTrip replaces it when
        /// given a non-null value and keeps it when given null; UnloadTrip resets it to a fresh
        /// instance. The setter lets callers change it without a reload.
        /// </summary>
        public TripUIParams TripUIParams
        {
            get
            {
                return _tripUIParams;
            }
            set
            {
                _tripUIParams = value;
            }
        }

        //Observer
        private event Action TripReloadedReal;
        /// <summary>
        /// Records each handler added to TripReloaded alongside the real event. A handler
        /// subscribed twice is listed twice, and List.Remove drops only its first occurrence, so
        /// each unsubscribe removes one entry.
        /// </summary>
        private List<Action> tripReloadedDelegates = new List<Action>();
        /// <summary>
        /// Custom accessors forward subscriptions to the private TripReloadedReal, which only
        /// ReloadTrip raises. SetTrip and SetOfflineTrip do not raise it, so subscribers hear about
        /// reloads but not about the first load.
        /// </summary>
        public event Action TripReloaded
        {
            add
            {
                TripReloadedReal += value;
                tripReloadedDelegates.Add(value);

            }
            remove
            {
                TripReloadedReal -= value;
                tripReloadedDelegates.Remove(value);
            }
        }

        /// <summary>
        /// Returns the service to its no-trip state, including a fresh TripUIParams. Afterwards
        /// ReloadTrip throws "Trip not set." until SetTrip or SetOfflineTrip runs again. Event
        /// subscribers are left in place.
        /// </summary>
        public void UnloadTrip()
        {
            _trip = null;
            _userCanEditTrip = false;
            _userOwnTrip = false;
            _loadedOfflineVersion = null;
            _tripUIParams = new TripUIParams();
        }

        /// <summary>
        /// Refetches the loaded trip from the server and replaces _trip with the result, then
        /// recomputes the permission flags and raises TripReloaded. A null param keeps the current
        /// TripUIParams, so callers pass null when the view should stay where it is. Handlers run
        /// after the flags are updated, so a handler that reads UserCanEditTrip sees the refreshed
        /// value.
        /// </summary>
        public async Task ReloadTrip(TripUIParams param)
        {
            if (_trip != null)
            {
                if (param != null)
                {
                    _tripUIParams = param;
                }

                // Explicit comparison with false: an offline copy (true) throws here. Edit methods
                // that end in ReloadTrip therefore work only on a trip loaded with SetTrip.
                if (_loadedOfflineVersion==false)
                {
                    // Refetches by Guid, the same key SetTrip uses, not by the numeric Id.
                    _trip = await TalriNoService.GetTrip(_trip.Guid);

                    await LoadUserCanEditTrip();

                    TripReloadedReal?.Invoke();
                }
                else
                {
                    throw new Exception("Offline version is loaded");
                }
            }
            else
            {
                throw new Exception("Trip not set.");
            }
        }
        
        /// <summary>
        /// Downloads the bytes of each document in the trip's DocumentBinder, one request at a time
        /// in binder order, so the result lines up index for index with DocumentBinder.Documents.
        /// With no trip or no binder it returns an empty list rather than null. Each request pairs
        /// the document's FileGuid with the trip's numeric Id.
        /// </summary>
        public async Task<List<byte[]>> DocumentsOfTrip()
        {
            List<byte[]> documents = new List<byte[]>();

            if (_trip != null)
            {
                if (_trip.DocumentBinder != null)
                {
                    foreach (Document document in _trip.DocumentBinder.Documents)
                    {
                        var doc = await TalriNoService.DocumentByteAsync(
                            document.FileGuid,
                            _trip.Id
                        );

                        documents.Add(doc);
                    }
                }
            }

            return documents;
        }

        /// <summary>
        /// Loads the full CheckList objects of the current trip in two steps: a filtered list query
        /// supplies the ids, then each checklist is fetched by id in turn, keeping the query's
        /// order. It returns an empty list when no trip is loaded or when the query returns no
        /// Data.
        /// </summary>
        public async Task<List<CheckList>> CheckListsOfTrip()
        {
            List<CheckList> result = new List<CheckList>();

            if(Trip != null)
            {
                DataViewRequestFilter<CheckListFilter> selection = new DataViewRequestFilter<CheckListFilter>();
                selection.Filter = new CheckListFilter();

                // Users who cannot edit are limited to public checklists; for editors IsPublic is
                // left unset.
                if (!UserCanEditTrip())
                {
                    selection.Filter.IsPublic = true;
                }

                selection.Filter.TripId = Trip.Id;
                // The query asks for page 1 with PageSize 1000, sorted ascending by "order"; no
                // further pages are requested.
                selection.PageIndex = 1;
                selection.PageSize = 1000;

                selection.SortName = "order";
                selection.SortAsc = true;

                var checkListData = await TalriNoService.GetCheckLists(selection);

                if(checkListData.Data != null)
                {
                    foreach(var checkListItem in checkListData.Data)
                    {
                        CheckList checkList = await TalriNoService.GetCheckList(checkListItem.Id);

                        result.Add(checkList);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lets the UI tell an offline copy (true) from an online trip (false) or no trip at all
        /// (null).
        /// </summary>
        public bool? LoadedOfflineVersion
        {
            get
            {
                return _loadedOfflineVersion;
            }
        }

        //Trip editing
        public async Task SetTrip(string guid)
        {
            // The flag is set to false before LoadUserCanEditTrip runs, because that method grants
            // editing only when _loadedOfflineVersion is false. TripUIParams is left as it was and
            // TripReloaded is not raised.
            _trip = await TalriNoService.GetTrip(guid);
            _loadedOfflineVersion = false;

            await LoadUserCanEditTrip();
        }


        public async Task SetOfflineTrip(string tripJson)
        {
            // Parses the trip from JSON with no server request. From here on ReloadTrip throws,
            // and so does every edit that ends in a reload, until SetTrip loads an online trip.
            _trip = TalriNoService.GetTripFromJson(tripJson);
            _loadedOfflineVersion = true;

            await LoadUserCanEditTrip();
        }

        /// <summary>
        /// Deletes the loaded trip on the server. It returns true and unloads the trip only when
        /// IsDeleted is true. A refusal posts the validation results and returns false. An
        /// exception also yields false, and the trip stays loaded. With no trip loaded it returns
        /// false without any request.
        /// </summary>
        public async Task<bool> DeleteCurrentTrip()
        {
            if (_trip != null)
            {
                try
                {
                    DeleteResultWithValidation result =
                        await TalriNoService.TripDeleteAsync(_trip.Id);

                    if (result.IsDeleted == true)
                    {
                        UnloadTrip();

                        return true;
                    }
                    
                    // Validation results are cast to INotification one by one and grouped under
                    // the title "Errors" with the Error type, the same shape most failure paths in
                    // this class use.
                    NotificationGroup notification = new NotificationGroup(
                        "Errors",
                        enmNotificationType.Error,
                        result.validationResults.Cast<INotification>().ToList()
                    );
                    NotificationService.AddNotificationGroup(notification);

                    return false;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Recomputes both permission flags from the trip's Role. Editing requires an online trip
        /// and the prEditor or prOwner role, so an offline copy is never editable. Ownership
        /// depends only on the role, so an offline copy of an owned trip still reports UserOwnTrip
        /// as true.
        /// </summary>
        private async Task LoadUserCanEditTrip()
        {
            _userCanEditTrip = false;

            if (_trip != null)
            {
                if (_loadedOfflineVersion==false)
                {
                    if (_trip.Role == enmPermissionRole.prEditor || _trip.Role == enmPermissionRole.prOwner)
                    {
                        _userCanEditTrip = true;
                    }
                }
            }

            _userOwnTrip = false;

            if (_trip != null)
            {
                if (_trip.Role == enmPermissionRole.prOwner)
                {
                    _userOwnTrip = true;
                }
            }
        }
        /// <summary>
        /// Returns the cached flag without re-reading the role, so a role change on the server
        /// shows up only after the next SetTrip or ReloadTrip.
        /// </summary>
        public bool UserCanEditTrip()
        {
            return _userCanEditTrip;
        }

        public bool UserOwnTrip()
        {
            return _userOwnTrip;
        }

        /// <summary>
        /// Runs client validation first, so an invalid DTO never reaches the server. A non-null
        /// Object in the result counts as success: the trip is reloaded with null params, keeping
        /// the current tab and selection, and true is returned.
        /// </summary>
        public async Task<bool> UpdateTrip(TripUpdate tu)
        {
            var validationWarnings = tu.ClientValidate();
            if (validationWarnings.Count>0)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    validationWarnings.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return false;
            }

            var result =
                await TalriNoService.TripUpdateAsync(tu);

            if (result.Object != null)
            {
                await ReloadTrip(null);

                return true;
            }

            else
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return false;
            }
        }


        // Photo editing
        public async Task RefreshConnectionBeforeUploadingPhotos()
        {
            // Only forwards to the service; this class keeps no state for it.
            await TalriNoService.RefreshConnectionBeforeUploadingPhotos();
        }


        /// <summary>
        /// Inserts a photo. When the server returns it, the trip is reloaded with params that lead
        /// back to where the upload started: with a day index, the Itinerary tab on that day with
        /// the photo's PoiId selected; without one, the Overview tab. Both client validation
        /// failures and server refusals post a notice and fall through to return false.
        /// </summary>
        public async Task<bool> UploadPhoto(PhotoInsert pi, int? selectedDayIndex)
        {
            var validationWarnings = pi.ClientValidate();
            if (validationWarnings.Count>0)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    validationWarnings.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);
            }

            else
            {

                var result =
                    await TalriNoService.PhotoInsertAsync(pi);

                if (result.photo != null)
                {
                    // A fresh TripUIParams is built instead of editing the current one, so values
                    // not set here, such as an earlier SelectedPoiId in the Overview case, are not
                    // carried over.
                    TripUIParams tripUIParams = new TripUIParams();

                    //Back to Day
                    if (selectedDayIndex != null)
                    {
                        tripUIParams.tripTabIndex = enmTripTabIndex.Itinerary;
                        tripUIParams.SelectDayIndex = selectedDayIndex;
                        tripUIParams.SelectedPoiId = pi.PoiId;
                    }
                    else //Back to general
                    {
                        tripUIParams.tripTabIndex = enmTripTabIndex.Overview;
                    }

                    await ReloadTrip(tripUIParams);

                    return true;
                }

                else
                {
                    NotificationGroup notification = new NotificationGroup(
                        "Errors",
                        enmNotificationType.Error,
                        result.validationResults.Cast<INotification>().ToList()
                    );
                    NotificationService.AddNotificationGroup(notification);
                }
            }

            return false;
        }


        /// <summary>
        /// Uses the same return-to-origin selection as UploadPhoto, but skips client validation:
        /// the delete DTO goes straight to the server, and success is judged by IsDeleted.
        /// </summary>
        public async Task<bool> DeletePhoto(PhotoDelete pd, int? selectedDayIndex)
        {
            var result =
                await TalriNoService.PhotoDeleteAsync(pd);

            if (result.IsDeleted == true)
            {
                TripUIParams tripUIParams = new TripUIParams();

                //Back to Day
                if (selectedDayIndex != null)
                {
                    tripUIParams.tripTabIndex = enmTripTabIndex.Itinerary;
                    tripUIParams.SelectDayIndex = selectedDayIndex;
                    tripUIParams.SelectedPoiId = pd.PoiId; 
                }
                else //Back to general
                {
                    tripUIParams.tripTabIndex = enmTripTabIndex.Overview;
                }

                await ReloadTrip(tripUIParams);

                return true;
            }

            else
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);
            }

            return false;
        }


        /// <summary>
        /// Unlike the photo insert and delete, success here means the server returned no validation
        /// results, since the result is not checked for an object. The method returns nothing, so
        /// callers learn of a failure only through the posted notification.
        /// </summary>
        public async Task UpdatePhotoGallery(PhotoGalleryUpdateDto pgu, int? selectedDayIndex)
        {
            var validationWarnings = pgu.ClientValidate();
            if (validationWarnings.Count>0)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    validationWarnings.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);
            }

            else
            {
                var result =
                    await TalriNoService.PhotoGalleryUpdateAsync(pgu);

                // Null and empty both count as success; any entry counts as a refusal and is shown
                // to the user.
                if (result.validationResults==null || result.validationResults.Count==0)
                {
                    TripUIParams tripUIParams = new TripUIParams();

                    //Back to Day
                    if (selectedDayIndex != null)
                    {
                        tripUIParams.tripTabIndex = enmTripTabIndex.Itinerary;
                        tripUIParams.SelectDayIndex = selectedDayIndex;
                        tripUIParams.SelectedPoiId = pgu.PoiId;
                    }
                    else //Back to general
                    {
                        tripUIParams.tripTabIndex = enmTripTabIndex.Overview;
                    }

                    await ReloadTrip(tripUIParams);
                }

                else
                {
                    NotificationGroup notification = new NotificationGroup(
                        "Errors",
                        enmNotificationType.Error,
                        result.validationResults.Cast<INotification>().ToList()
                    );
                    NotificationService.AddNotificationGroup(notification);
                }
            }
        }

        /// <summary>
        /// Sets the trip's main photo by sending the loaded trip's Id and ConcurrencyCheck together
        /// with the photo guid. The ConcurrencyCheck is the value from the last load or reload of
        /// _trip. After success the trip is reloaded onto the Overview tab. With no trip loaded
        /// nothing happens.
        /// </summary>
        public async Task SetMainPhoto(string photoGuid)
        {
            if (_trip != null)
            {
                var tripUpdateDto = new TripSetMainPhotoDto
                {
                    TripId = _trip.Id,
                    ConcurrencyCheck = _trip.ConcurrencyCheck,
                    MainPhotoGuid = photoGuid
                };

                var result = await TalriNoService.TripSetMainPhotoAsync(tripUpdateDto);

                if (result.validationResults == null || result.validationResults.Count == 0)
                {
                    await ReloadTrip(
                        new TripUIParams
                        {
                            tripTabIndex = enmTripTabIndex.Overview
                        }
                    );
                }
                else
                {
                    NotificationGroup notification = new NotificationGroup(
                        "Errors",
                        enmNotificationType.Error,
                        result.validationResults.Cast<INotification>().ToList()
                    );
                    NotificationService.AddNotificationGroup(notification);
                }
            }
        }
        
        /// <summary>
        /// Builds a photo URL on the API base address for the loaded trip. The code parameter is
        /// TextHelper.GetDeterministicHashCode of the trip id text followed by the file guid; for
        /// trip 42 and guid "abc" the hashed string is "42abc". The guid appears twice: as
        /// fileGuid, and in the a parameter with ".jpg" appended. A trip must be loaded, since
        /// _trip.Id is read directly.
        /// </summary>
        public string GetImageUrl(string fileGuid, int? maxwidth, int? maxheight)
        {
            string url =
                TalriNoService.GetAPIBaseAddress() +
                string.Format(
                    "/api/Photo/GetPhoto?fileGuid={0}&tripId={1}&code={2}&a={0}.jpg",
                    fileGuid,
                    _trip.Id,
                    TextHelper.GetDeterministicHashCode(_trip.Id.ToString() + fileGuid)
                );
            
            // Size limits are appended only when given: maxwidth 800 with maxheight null adds just
            // "&maxwidth=800".
            if(maxwidth != null)
            {
                url += "&maxwidth=" + maxwidth;
            }

            if(maxheight != null)
            {
                url += "&maxheight=" + maxheight;
            }

            return url;
        }

        /// <summary>
        /// Builds the same URL as the overload above, but for an explicit trip id, so it also
        /// serves photos of a trip other than the loaded one, or when no trip is loaded.
        /// </summary>
        public string GetImageUrl(string fileGuid, int? maxwidth, int? maxheight, int tripId)
        {
            string url =
                TalriNoService.GetAPIBaseAddress() +
                string.Format(
                    "/api/Photo/GetPhoto?fileGuid={0}&tripId={1}&code={2}&a={0}.jpg",
                    fileGuid,
                    tripId,
                    TextHelper.GetDeterministicHashCode(tripId.ToString() + fileGuid)
                );
            
            if(maxwidth != null)
            {
                url += "&maxwidth=" + maxwidth;
            }

            if(maxheight != null)
            {
                url += "&maxheight=" + maxheight;
            }

            return url;
        }


        // Day editing
        public async Task AddDay()
        {
            // Appends a day: Order equals the current day count, one past the last index. The
            // SelectDayIndex argument is evaluated before ReloadTrip runs, so it is the old count,
            // which is the new day's index. With 3 days, Order is 3 and index 3, the new fourth
            // day, is selected. A result without an Object returns without reloading.
            if (_trip != null)
            {
                var insertDay = new DayInsert
                {
                    TripId = _trip.Id,
                    Order = _trip.Days.Count,
                    RouteToPreviousDay = _trip.DefaultRouteToPreviousDay,
                };

                var result =
                    await TalriNoService.DayInsertAsync(insertDay, _trip);

                if (result.Object != null)
                {
                    await ReloadTrip(
                        new TripUIParams
                        {
                            tripTabIndex = enmTripTabIndex.Itinerary,
                            SelectDayIndex = _trip.Days.Count,
                        }
                    );
                }
            }
        }


        /// <summary>
        /// Inserts a new day at the given day's position, which pushes that day one place right,
        /// and selects the new day. A day at index 2 gives Order 2 and SelectDayIndex 2.
        /// OrderIndex() must have a value, or .Value throws before any request is made.
        /// </summary>
        public async Task AddDayBeforeDay(Day day)
        {
            if (_trip != null)
            {
                var insertDay = new DayInsert
                {
                    TripId = _trip.Id,
                    Order = day.OrderIndex().Value,
                    RouteToPreviousDay = _trip.DefaultRouteToPreviousDay
                };

                var result =
                    await TalriNoService.DayInsertAsync(insertDay, _trip);

                if (result.Object != null)
                {
                    await ReloadTrip(
                        new TripUIParams
                        {
                            tripTabIndex = enmTripTabIndex.Itinerary,
                            SelectDayIndex = day.OrderIndex().Value
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Works like AddDayBeforeDay one position later: a day at index 2 gives Order 3 and
        /// selects index 3, the new day right after it.
        /// </summary>
        public async Task AddDayAfterDay(Day day)
        {
            if (_trip != null)
            {
                var insertDay = new DayInsert
                {
                    TripId = _trip.Id,
                    Order = day.OrderIndex().Value + 1,
                    RouteToPreviousDay = _trip.DefaultRouteToPreviousDay
                };

                var result =
                    await TalriNoService.DayInsertAsync(insertDay, _trip);

                if (result.Object != null)
                {
                    await ReloadTrip(
                        new TripUIParams
                        {
                            tripTabIndex = enmTripTabIndex.Itinerary,
                            SelectDayIndex = day.OrderIndex().Value + 1
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Deletes a day and selects the day before it, clamped at 0: deleting index 3 selects 2,
        /// and deleting index 0 selects 0. A day with no index counts as 0. A refusal posts the
        /// validation results, and an exception posts its message as a single error.
        /// </summary>
        public async Task DeleteDay(Day day)
        {
            if (_trip != null)
            {
                try
                {
                    var result =
                        await TalriNoService.DayDeleteAsync(day.Id);

                    if (result.IsDeleted == true)
                    {
                        await ReloadTrip(
                            new TripUIParams
                            {
                                tripTabIndex = enmTripTabIndex.Itinerary,
                                SelectDayIndex = (day.OrderIndex().GetValueOrDefault() - 1) < 0
                                                    ? 0
                                                    : day.OrderIndex().GetValueOrDefault() - 1
                            }
                        );
                    }
                    else
                    {
                        NotificationGroup notification = new NotificationGroup(
                            "Errors",
                            enmNotificationType.Error,
                            result.validationResults.Cast<INotification>().ToList()
                        );
                        NotificationService.AddNotificationGroup(notification);
                    }
                }
                catch (Exception ex)
                {
                    NotificationService.AddNotification(enmNotificationType.Error, "Errors", ex.Message);
                }
            }
        }

        /// <summary>
        /// Validates and saves a day edit, then reselects the caller-given selectedDayIndex on the
        /// Itinerary tab. It returns true only when the server returns the updated object.
        /// </summary>
        public async Task<bool> UpdateDay(DayUpdate du, int selectedDayIndex)
        {
            var validationWarnings = du.ClientValidate();
            if(validationWarnings.Count>0)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    validationWarnings.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return false;
            }

            var result =
                await TalriNoService.DayUpdateAsync(du);

            if (result.Object != null)
            {
                await ReloadTrip(
                    new TripUIParams
                    {
                        tripTabIndex = enmTripTabIndex.Itinerary,
                        SelectDayIndex = selectedDayIndex
                    }
                );

                return true;
            }
            else
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);
            }

            return false;
        }

        /// <summary>
        /// Moves a day one place left by sending its current index minus one together with the
        /// day's ConcurrencyCheck. The selection follows the day to its new index, clamped at 0, so
        /// a day at index 0 stays selected at 0.
        /// </summary>
        public async Task DayMoveLeft(Day day)
        {
            if (_trip != null)
            {
                try
                {
                    var OldIndex = day.OrderIndex().Value;

                    var DayMoveToPosition = new DayMoveToPosition
                    {
                        ConcurrencyCheck = day.ConcurrencyCheck,
                        Id = day.Id,
                        Order = OldIndex - 1
                    };

                    var result =
                        await TalriNoService.DayMoveToPositionAsync(DayMoveToPosition);

                    if (result.Object != null)
                    {
                        await ReloadTrip(
                            new TripUIParams
                            {
                                tripTabIndex = enmTripTabIndex.Itinerary,
                                SelectDayIndex = OldIndex == 0 ? 0 : OldIndex - 1
                            }
                        );
                    }
                    else
                    {
                        NotificationGroup notification = new NotificationGroup(
                            "Errors",
                            enmNotificationType.Error,
                            result.validationResults.Cast<INotification>().ToList()
                        );
                        NotificationService.AddNotificationGroup(notification);
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Mirror of DayMoveLeft toward the end of the trip. _trip.Days.Count is read before the
        /// reload replaces _trip, so it is the day count from before the move.
        /// </summary>
        public async Task DayMoveRight(Day day)
        {
            if (_trip != null)
            {
                try
                {
                    // The target order is one more than the current order, and the selection
                    // follows the day to its new index. Selection is clamped to the last day, so a
                    // day already last stays selected there.
                    var OldIndex = day.OrderIndex().Value;

                    var DayMoveToPosition = new DayMoveToPosition
                    {
                        ConcurrencyCheck = day.ConcurrencyCheck,
                        Id = day.Id,
                        Order = OldIndex + 1
                    };

                    var result =
                        await TalriNoService.DayMoveToPositionAsync(DayMoveToPosition);

                    if (result.Object != null)
                    {
                        await ReloadTrip(
                            new TripUIParams
                            {
                                tripTabIndex = enmTripTabIndex.Itinerary,
                                SelectDayIndex = OldIndex == _trip.Days.Count - 1 ? OldIndex : OldIndex + 1
                            }
                        );
                    }
                    else
                    {
                        NotificationGroup notification = new NotificationGroup(
                            "Errors",
                            enmNotificationType.Error,
                            result.validationResults.Cast<INotification>().ToList()
                        );
                        NotificationService.AddNotificationGroup(notification);
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }


        //POIs editing
        public async Task<int?> InsertPoi(PoiInsert pi, Day poiDay)
        {
            // Creates the POI inside poiDay, or among the trip's POIs without a day when poiDay is
            // null, and returns the new POI's id, or null after a validation failure or refusal.
            // No reload happens here, so Trip does not yet contain the new POI when this returns.
            var validationWarnings = pi.ClientValidate();
            if(validationWarnings.Count>0)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    validationWarnings.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return null;
            }

            SaveResultWithValidation<Poi> result;

            if (poiDay != null)
            {
                result =
                    await TalriNoService.PoiInsertToDayAsync(pi, _trip, poiDay);
            }
            else
            {
                result =
                    await TalriNoService.PoiInsertToTripAsync(pi, _trip);
            }

            if (result.Object != null)
            {
                return result.Object.Id;
            }
            else
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return null;
            }
        }

        /// <summary>
        /// Copies a POI into trip tripId and optionally into day dayId, with flags for copying the
        /// description and photos. On success the view returns to the source POI's day with the
        /// source POI selected; a source without a day opens the PoisWithoutDay tab and selects the
        /// copy's id instead. The reload is of the loaded trip, even when tripId names another
        /// trip.
        /// </summary>
        public async Task<bool> CopyPoi(Poi poi, int tripId, int? dayId, bool copyDescription, bool copyPhotos)
        {
            var copy = new PoiCopyDto
            {
                PoiId = poi.Id,
                TripId = tripId,
                DayId = dayId,
                CopyDescription = copyDescription,
                CopyPhotos = copyPhotos,
            };

            var validationWarnings = copy.ClientValidate();
            if (validationWarnings.Count>0)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    validationWarnings.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return false;
            }

            var result =
                await TalriNoService.PoiCopyAsync(copy);

            if (result.Object != null)
            {
                var tripUIParams = new TripUIParams();

                //Back to Day
                if (poi.Day!=null)
                {
                    tripUIParams.tripTabIndex = enmTripTabIndex.Itinerary;
                    // GetValueOrDefault turns a missing day index into 0, the first day.
                    tripUIParams.SelectDayIndex = poi.Day.OrderIndex().GetValueOrDefault();
                    tripUIParams.SelectedPoiId = poi.Id;
                }
                else //Back to general
                {
                    tripUIParams.tripTabIndex = enmTripTabIndex.PoisWithoutDay;
                    tripUIParams.SelectedPoiId = result.Object.Id;
                }

                await ReloadTrip(tripUIParams);

                return true;
            }

            else
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);
            }

            return false;
        }

        /// <summary>
        /// An Id of 0 throws before validation or any request is made. On success the trip is
        /// reloaded onto the POI's day, or onto PoisWithoutDay, with the POI selected, and the map
        /// is then zoomed.
        /// </summary>
        public async Task<bool> UpdatePoi(PoiUpdate pu, Day poiDay)
        {
            if (pu.Id == 0)
            {
                throw new Exception("Call other function for Insert.");
            }

            var validationWarnings = pu.ClientValidate();
            if(validationWarnings.Count>0)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    validationWarnings.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return false;
            }

            var result =
                await TalriNoService.PoiUpdateAsync(pu);

            if (result.Object != null)
            {
                var tripUIParams = new TripUIParams();
                
                //Back to Day
                if (poiDay!=null)
                {
                    tripUIParams.tripTabIndex = enmTripTabIndex.Itinerary;
                    // poiDay is already known to be non-null here, so the ?. and ?? 0 only matter
                    // for a day whose OrderIndex() is null, which then falls back to index 0.
                    tripUIParams.SelectDayIndex = poiDay?.OrderIndex() ?? 0;
                    tripUIParams.SelectedPoiId = pu.Id;
                }
                else //Back to general
                {
                    tripUIParams.tripTabIndex = enmTripTabIndex.PoisWithoutDay;
                    tripUIParams.SelectedPoiId = pu.Id;
                }

                await ReloadTrip(tripUIParams);
                
                // Zooms only after the reload, taking the day from the refreshed _trip.Days at
                // poiDay's index, so subscribers receive the new Day object. Without a day the
                // ZoomParam carries no Object, and ZoomMap still fills in the trip.
                if(poiDay!=null)
                {
                    ZoomMap(new ZoomParam { Type = ZoomType.Day, Object = _trip.Days[poiDay.OrderIndex().Value] });
                }
                else
                {
                    ZoomMap(new ZoomParam { Type = ZoomType.Day });
                }

                return true;
            }

            else
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);
            }

            return false;

        }

        /// <summary>
        /// Saves routing settings for a POI. On success it returns to the Itinerary tab with the
        /// POI selected, even for a POI without a day, where a null poiDay falls back to day index
        /// 0.
        /// </summary>
        public async Task SetPoiRouting(PoiRouting pr, Day poiDay)
        {
            var validationWarnings = pr.ClientValidate();
            if(validationWarnings.Count>0)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    validationWarnings.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);
            }

            else
            {
                var result =
                    await TalriNoService.PoiSetRoutingAsync(pr);

                if (result.Object != null)
                {
                    var tripUIParams = new TripUIParams
                    {
                        tripTabIndex = enmTripTabIndex.Itinerary,
                        SelectDayIndex = poiDay?.OrderIndex() ?? 0,
                        SelectedPoiId = pr.Id
                    };

                    await ReloadTrip(tripUIParams);

                    // Zooms to the reloaded day at poiDay's index, or with no day to the trip, as in UpdatePoi.
                    ZoomMap(new ZoomParam { Type = ZoomType.Day, Object = poiDay != null ? _trip.Days[poiDay.OrderIndex().Value] : null });
                }

                else
                {
                    NotificationGroup notification = new NotificationGroup(
                        "Errors",
                        enmNotificationType.Error,
                        result.validationResults.Cast<INotification>().ToList()
                    );
                    NotificationService.AddNotificationGroup(notification);
                }
            }
        }

        /// <summary>
        /// Saves a POI's own route and returns whether the server returned the POI. Unlike the
        /// other POI edits it neither reloads the trip nor zooms the map, so the caller decides
        /// when to refresh.
        /// </summary>
        public async Task<bool> PoiUpdateRouteOwn(PoiUpdateRoute pur, Day poiDay)
        {
            var validationWarnings = pur.ClientValidate();
            if(validationWarnings.Count>0)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    validationWarnings.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);
            }

            else
            {
                var result =
                    await TalriNoService.PoiUpdateRouteOwnAsync(pur);

                if (result.Object != null)
                {
                    return true;
                }

                else
                {
                    NotificationGroup notification = new NotificationGroup(
                        "Errors",
                        enmNotificationType.Error,
                        result.validationResults.Cast<INotification>().ToList()
                    );
                    NotificationService.AddNotificationGroup(notification);
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes a POI and returns the view to its day, or to PoisWithoutDay when it had no day.
        /// No POI is selected afterwards.
        /// </summary>
        public async Task DeletePoi(Poi poi)
        {
            if (_trip != null)
            {
                try
                {
                    // The day index is read from the poi object before the delete request and the
                    // reload.
                    var dayIndex = poi.Day?.OrderIndex() ?? null;

                    var result =
                        await TalriNoService.PoiDeleteAsync(poi.Id);

                    if (result.IsDeleted == true)
                    {
                        var tripUIParams = new TripUIParams();

                        //Day
                        if (dayIndex != null)
                        {
                            tripUIParams.tripTabIndex = enmTripTabIndex.Itinerary;
                            tripUIParams.SelectDayIndex = (int)dayIndex;
                        }
                        else //Back to general
                        {
                            tripUIParams.tripTabIndex = enmTripTabIndex.PoisWithoutDay;
                        }

                        await ReloadTrip(tripUIParams);
                    }
                    else
                    {
                        NotificationGroup notification = new NotificationGroup(
                            "Errors",
                            enmNotificationType.Error,
                            result.validationResults.Cast<INotification>().ToList()
                        );
                        NotificationService.AddNotificationGroup(notification);
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Moves a POI one step: up means index minus one, down means index plus one. A POI with no
        /// index is ignored. Moving index 0 up gives -1, which MovePoiInternalAsync rejects; moving
        /// the last POI down is handled there by appending it.
        /// </summary>
        public async Task MovePoi(Poi poi, bool up)
        {
            if (!poi.OrderIndex().HasValue)
                return;

            var newIndex = up ? poi.OrderIndex().Value - 1 : poi.OrderIndex().Value + 1;

            await MovePoiInternalAsync(poi, newIndex);
        }

        /// <summary>
        /// Moves to an explicit position; the range checks live in MovePoiInternalAsync.
        /// </summary>
        public async Task MovePoi(Poi poi, int newIndex)
        {
            await MovePoiInternalAsync(poi, newIndex);
        }

        /// <summary>
        /// Reorders a POI within its day's list, or within the trip's list of POIs without a day,
        /// first locally and then on the server. It returns early when no trip is loaded, the
        /// target is negative or the index is unchanged. A target past the end is allowed. Example
        /// with 4 POIs, moving index 3 to 4: after RemoveAt the list holds 3 items, 4 is not below
        /// 3, so Add puts the POI last.
        /// </summary>
        private async Task MovePoiInternalAsync(Poi poi, int newIndex)
        {
            if (_trip == null)
                return;

            try
            {
                var oldIndex = poi.OrderIndex().Value;

                if (newIndex < 0 || newIndex == oldIndex)
                    return;

                var poiMove = new PoiMoveToPositionInDay
                {
                    ConcurrencyCheck = poi.ConcurrencyCheck,
                    Id = poi.Id,
                    Order = newIndex
                };

                // Pomocná lokální list provádějící přesun
                if (poi.Day != null)
                {
                    // The local lists are reordered before the request, so the UI shows the new
                    // order at once. If the server refuses, only a notice is posted and no reload
                    // happens, so the local order stays until the next reload.
                    poi.Day.Pois.RemoveAt(oldIndex);
                    if (newIndex < poi.Day.Pois.Count)
                        poi.Day.Pois.Insert(newIndex, poi);
                    else
                        poi.Day.Pois.Add(poi);
                }
                else
                {
                    poi.Trip.PoisWithoutDay.RemoveAt(oldIndex);
                    if (newIndex < poi.Trip.PoisWithoutDay.Count)
                        poi.Trip.PoisWithoutDay.Insert(newIndex, poi);
                    else
                        poi.Trip.PoisWithoutDay.Add(poi);
                }

                // The server receives newIndex as given, even when the local step appended the POI
                // instead of inserting it.
                var result = await TalriNoService.PoiMoveToPositionInDayAsync(poiMove);

                if (result.Object != null)
                {
                    if (poi.Day != null)
                    {
                        // SelectDayIndex reads poi.Day before the reload, so it is the day's index
                        // in the trip the move started from.
                        await ReloadTrip(new TripUIParams
                        {
                            tripTabIndex = enmTripTabIndex.Itinerary,
                            SelectDayIndex = poi.Day.OrderIndex().Value,
                            SelectedPoiId = poi.Id
                        });
                    }
                    else
                    {
                        await ReloadTrip(new TripUIParams
                        {
                            tripTabIndex = enmTripTabIndex.PoisWithoutDay,
                            SelectedPoiId = poi.Id
                        });
                    }
                }

                else
                {
                    NotificationGroup notification = new NotificationGroup(
                        "Errors",
                        enmNotificationType.Error,
                        result.validationResults.Cast<INotification>().ToList()
                    );
                    NotificationService.AddNotificationGroup(notification);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the InvalidOperationException from .Value on a POI with
                // no index, is shown as one error with its message.
                NotificationService.AddNotification(enmNotificationType.Error, "Errors", ex.Message);
            }
        }

        /// <summary>
        /// Moves a POI to another day on the server, then reloads with the caller's selectDayIndex;
        /// a null index opens the PoisWithoutDay tab instead. In both cases the moved POI,
        /// identified by the DTO's Id, is selected.
        /// </summary>
        public async Task MovePoiToDay(PoiMoveToDay poiMoveToDay, int? selectDayIndex)
        {
            var result =
            await TalriNoService.PoiMoveToDayAsync(poiMoveToDay);

            if (result.Object != null)
            {
                var tripUIParams = new TripUIParams();

                if (selectDayIndex!=null)
                {
                    tripUIParams.tripTabIndex = enmTripTabIndex.Itinerary;
                    tripUIParams.SelectDayIndex = (int)selectDayIndex;
                    tripUIParams.SelectedPoiId = poiMoveToDay.Id;
                }
                else 
                {
                    tripUIParams.tripTabIndex = enmTripTabIndex.PoisWithoutDay;
                    tripUIParams.SelectedPoiId = poiMoveToDay.Id;
                }

                await ReloadTrip(tripUIParams);
            }

            else
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);
            }
        }

        /// <summary>
        /// Saves new POI geometry, then reloads and zooms to the POI's day as UpdatePoi does.
        /// Success here means no validation results came back, rather than a returned object.
        /// </summary>
        public async Task<bool> UpdatePoiGeometry(PoiGeometryUpdateDto poiGeometryUpdateDto, Day poiDay)
        {
            var validationWarnings = poiGeometryUpdateDto.ClientValidate();
            if(validationWarnings.Count>0)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    validationWarnings.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return false;
            }

            var result =
                await TalriNoService.UpdateGeometryAsync(poiGeometryUpdateDto);

            if (result.validationResults == null || result.validationResults.Count == 0)
            {
                var tripUIParams = new TripUIParams();

                //Back to Day
                if (poiDay != null)
                {
                    tripUIParams.tripTabIndex = enmTripTabIndex.Itinerary;
                    tripUIParams.SelectDayIndex = poiDay?.OrderIndex() ?? 0;
                    tripUIParams.SelectedPoiId = poiGeometryUpdateDto.PoiId;
                }
                else //Back to general
                {
                    tripUIParams.tripTabIndex = enmTripTabIndex.PoisWithoutDay;
                    tripUIParams.SelectedPoiId = poiGeometryUpdateDto.PoiId;
                }

                await ReloadTrip(tripUIParams);

                if (poiDay != null)
                {
                    ZoomMap(new ZoomParam { Type = ZoomType.Day, Object = _trip.Days[poiDay.OrderIndex().Value] });
                }
                else
                {
                    ZoomMap(new ZoomParam { Type = ZoomType.Day });
                }

                return true;
            }
            else
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);
            }

            return false;
        }

        /// <summary>
        /// Follows the same flow as UpdatePoiGeometry, but saves the geometry's properties through
        /// UpdateGeometryPropertiesAsync.
        /// </summary>
        public async Task<bool> UpdatePoiGeometryProperties(PoiGeometryUpdatePropertiesDto poiGeometryUpdatePropertiesDto, Day poiDay)
        {
            var validationWarnings = poiGeometryUpdatePropertiesDto.ClientValidate();
            if(validationWarnings.Count>0)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    validationWarnings.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return false;
            }

            var result =
                await TalriNoService.UpdateGeometryPropertiesAsync(poiGeometryUpdatePropertiesDto);

            if (result.validationResults == null || result.validationResults.Count == 0)
            {
                var tripUIParams = new TripUIParams();

                //Back to Day
                if(poiDay!=null)
                {
                    tripUIParams.tripTabIndex = enmTripTabIndex.Itinerary;
                    tripUIParams.SelectDayIndex = poiDay?.OrderIndex() ?? 0;
                    tripUIParams.SelectedPoiId = poiGeometryUpdatePropertiesDto.PoiId;
                }
                else //Back to general
                {
                    tripUIParams.tripTabIndex = enmTripTabIndex.PoisWithoutDay;
                    tripUIParams.SelectedPoiId = poiGeometryUpdatePropertiesDto.PoiId;
                }

                await ReloadTrip(tripUIParams);

                if (poiDay != null)
                {
                    ZoomMap(new ZoomParam { Type = ZoomType.Day, Object = _trip.Days[poiDay.OrderIndex().Value] });
                }
                else
                {
                    ZoomMap(new ZoomParam { Type = ZoomType.Day });
                }

                return true;
            }
            else
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);
            }

            return false;
        }

        /// <summary>
        /// Deletes a POI's geometry. Unlike DeletePoi, it reselects poi.Id after the reload, either
        /// on its day or on the PoisWithoutDay tab.
        /// </summary>
        public async Task DeletePoiGeometry(Poi poi)
        {
            if (_trip != null)
            {
                try
                {
                    var dayIndex = poi.Day?.OrderIndex() ?? null;

                    var result =
                        await TalriNoService.PoiDeleteGeometryAsync(poi.Id);

                    if (result.IsDeleted == true)
                    {
                        var tripUIParams = new TripUIParams();

                        //Day
                        if (dayIndex!=null)
                        {
                            tripUIParams.tripTabIndex = enmTripTabIndex.Itinerary;
                            tripUIParams.SelectDayIndex = (int)dayIndex;
                            tripUIParams.SelectedPoiId = poi.Id;
                        }
                        else //Back to general
                        {
                            tripUIParams.tripTabIndex = enmTripTabIndex.PoisWithoutDay;
                            tripUIParams.SelectedPoiId = poi.Id;
                        }

                        await ReloadTrip(tripUIParams);
                    }
                    else
                    {
                        NotificationGroup notification = new NotificationGroup(
                            "Errors",
                            enmNotificationType.Error,
                            result.validationResults.Cast<INotification>().ToList()
                        );
                        NotificationService.AddNotificationGroup(notification);
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }


        //Documents editing
        public async Task<bool> UploadDocument(DocumentInsert di)
        {
            // Uploads a document: client validation first, then the insert. A returned document
            // triggers a reload with null params, so the view stays where it is.
            var validationWarnings = di.ClientValidate();
            if (validationWarnings.Count > 0)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    validationWarnings.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return false;
            }


            var result =
                await TalriNoService.DocumentInsertAsync(di);

            if (result.document != null)
            {
                await ReloadTrip(null);

                return true;
            }

            else
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return false;
            }
        }


        /// <summary>
        /// Deletes a document without client validation and, when IsDeleted is true, reloads
        /// without moving the view.
        /// </summary>
        public async Task DeleteDocument(DocumentDelete dd)
        {
            var result =
                await TalriNoService.DocumentDeleteAsync(dd);

            if (result.IsDeleted == true)
            {
                await ReloadTrip(null);
            }
            else
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);
            }
        }

        /// <summary>
        /// Updates a document's details; an Id of 0 throws, as in UpdatePoi. The trip is not
        /// reloaded on success, so Trip.DocumentBinder keeps the earlier values until the next
        /// reload.
        /// </summary>
        public async Task<bool> UpdateDocument(DocumentUpdateDto du)
        {
            if (du.Id == 0)
            {
                throw new Exception("Call other function for Insert.");
            }


            var validationWarnings = du.ClientValidate();
            if (validationWarnings.Count > 0)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    validationWarnings.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return false;
            }


            var result =
                await TalriNoService.DocumentUpdateAsync(du);

            if (result.Object != null)
            {
                return true;
            }

            else
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return false;
            }
        }


        //Map
        private event Action<ZoomParam> MapZoomReal;
        /// <summary>
        /// As with tripReloadedDelegates, this list records each MapZoom subscription next to the
        /// real event; the lists for the events below follow the same pattern.
        /// </summary>
        private List<Action<ZoomParam>> mapZoomDelegates = new List<Action<ZoomParam>>();
        /// <summary>
        /// Raised by ZoomMap, including the zooms that UpdatePoi, SetPoiRouting and the geometry
        /// updates issue after their reload.
        /// </summary>
        public event Action<ZoomParam> MapZoom
        {
            add
            {
                MapZoomReal += value;
                mapZoomDelegates.Add(value);

            }
            remove
            {
                MapZoomReal -= value;
                mapZoomDelegates.Remove(value);
            }
        }
        /// <summary>
        /// Fills in the loaded trip when the caller left ZoomParam.Trip null, then raises MapZoom.
        /// The ZoomParam passed in is changed in place, so the caller's object also ends up holding
        /// the trip.
        /// </summary>
        public void ZoomMap(ZoomParam zoom)
        {
            if (zoom.Trip == null)
            {
                zoom.Trip = _trip;
            }

            MapZoomReal?.Invoke(zoom);
        }

        private event Action<Trip> MapUpdateReal;
        private List<Action<Trip>> mapUpdateDelegates = new List<Action<Trip>>();
        public event Action<Trip> MapUpdate
        {
            add
            {
                MapUpdateReal += value;
                mapUpdateDelegates.Add(value);

            }
            remove
            {
                MapUpdateReal -= value;
                mapUpdateDelegates.Remove(value);
            }
        }
        /// <summary>
        /// Raises MapUpdate with the current trip, which is null when none is loaded; no reload
        /// happens.
        /// </summary>
        public void UpdateMap()
        {
            MapUpdateReal?.Invoke(_trip);
        }

        private event Action<int, HighlightType, bool> MapHighlightReal;
        private List<Action<int, HighlightType, bool>> mapHighlightDelegates = new List<Action<int, HighlightType, bool>>();
        public event Action<int, HighlightType, bool> OnMapHighlight
        {
            add
            {
                MapHighlightReal += value;
                mapHighlightDelegates.Add(value);
            }
            remove
            {
                MapHighlightReal -= value;
                mapHighlightDelegates.Remove(value);
            }
        }
        /// <summary>
        /// Relays a highlight request for a POI id to OnMapHighlight subscribers; the class keeps
        /// no highlight state of its own.
        /// </summary>
        public void HighlightMap(int poiId, HighlightType highlightType, bool highlight)
        {
            MapHighlightReal?.Invoke(poiId, highlightType, highlight);
        }

        private event Action<int, HighlightType> HighlightPoiReal;
        private List<Action<int, HighlightType>> highlightPoiDelegates = new List<Action<int, HighlightType>>();
        public event Action<int, HighlightType> OnHighLightPoi
        {
            add
            {
                HighlightPoiReal += value;
                highlightPoiDelegates.Add(value);
            }
            remove
            {
                HighlightPoiReal -= value;
                highlightPoiDelegates.Remove(value);
            }
        }
        /// <summary>
        /// Relays a POI highlight to OnHighLightPoi subscribers, like HighlightMap but without the
        /// on/off flag.
        /// </summary>
        public void HighlightPoi(int poiId, HighlightType highlightType)
        {
            HighlightPoiReal?.Invoke(poiId, highlightType);
        }

        /// <summary>
        /// Reports the add-from-map feature as available unconditionally.
        /// </summary>
        public bool IsAddPOIFromMapAvailable()
        {
            return true;
        }

        private event Action<GPS> AddPoiFromMapReal;
        private List<Action<GPS>> addPoiFromMapDelegates = new List<Action<GPS>>();
        public event Action<GPS> OnAddPoiFromMap
        {
            add
            {
                AddPoiFromMapReal += value;
                addPoiFromMapDelegates.Add(value);
            }
            remove
            {
                AddPoiFromMapReal -= value;
                addPoiFromMapDelegates.Remove(value);
            }
        }
        /// <summary>
        /// Forwards map coordinates to OnAddPoiFromMap subscribers; no POI is created here.
        /// </summary>
        public void AddPoiFromMap(GPS gps)
        {
            AddPoiFromMapReal?.Invoke(gps);
        }

        private event Action<int?, GPS> AddNewPoiToDayReal;
        private List<Action<int?, GPS>> addNewPoiToDayDelegates = new List<Action<int?, GPS>>();
        public event Action<int?, GPS> OnAddNewPoiToDay
        {
            add
            {
                AddNewPoiToDayReal += value;
                addNewPoiToDayDelegates.Add(value);
            }
            remove
            {
                AddNewPoiToDayReal -= value;
                addNewPoiToDayDelegates.Remove(value);
            }
        }
        /// <summary>
        /// Forwards the day id, which may be null, and the coordinates to OnAddNewPoiToDay
        /// subscribers.
        /// </summary>
        public void AddNewPoiToDay(int? dayId, GPS gps)
        {
            AddNewPoiToDayReal?.Invoke(dayId, gps);
        }

        //exit
        public event Func<Task<bool>> OnBeforeExit;
        /// <summary>
        /// Asks each OnBeforeExit handler, in subscription order, whether leaving is allowed,
        /// awaiting one handler before calling the next. The first false stops the loop and returns
        /// false, so later handlers are never asked. With no handlers, or when all return true, it
        /// returns true. Example: handlers A returns true, B returns false, C: A and B run, C does
        /// not, and the result is false.
        /// </summary>
        public async Task<bool> EnableExit()
        {
            if (OnBeforeExit == null)
                return true;

            // GetInvocationList is needed because invoking a multicast Func directly would run
            // every handler but return only the last handler's result.
            var handlers = OnBeforeExit.GetInvocationList();
            foreach (Func<Task<bool>> handler in handlers)
            {
                if (!await handler())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the current user's role on the loaded trip: prInvited when join is true, prNone
        /// when it is false. The user id comes from the authentication state. Here any non-null
        /// validationResults, even an empty list, counts as failure; otherwise the trip is reloaded
        /// with the view unchanged.
        /// </summary>
        public async Task JoinToTrip(bool join)
        {
            var user = (await AuthenticationStateProvider.GetAuthenticationStateAsync()).User;

            var ptoDto = new PermissionToObjectSetRoleDto
            {
                ObjectType = enmObjectType.otTrip,
                ObjectId = Trip.Id,
                UserId = user.GetUserId(),
                Role = join ? enmPermissionRole.prInvited : enmPermissionRole.prNone
            };

            var result = await TalriNoService.SetRole(ptoDto);

            if (result.validationResults != null)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);
            }

            else
            {
                //Reload trip
                await ReloadTrip(null);
            }
        }

        /// <summary>
        /// Sets a role from a caller-built DTO, whose object and user fields come from the caller.
        /// It uses the same success test as JoinToTrip, and on success it reloads the loaded trip
        /// without moving the view and returns true.
        /// </summary>
        public async Task<bool> SetRole(PermissionToObjectSetRoleDto ptoDto)
        {
            var user = (await AuthenticationStateProvider.GetAuthenticationStateAsync()).User;

            var result = await TalriNoService.SetRole(ptoDto);

            if (result.validationResults != null)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return false;
            }

            else
            {
                //Reload trip
                await ReloadTrip(null);

                return true;
            }
        }
        
        // Comments editing
        public async Task DeleteComment(Comment comment)
        {
            // Deletes a comment and, when IsDeleted is true, reloads onto the Other tab. With no
            // trip loaded nothing happens.
            if (_trip != null)
            {
                try
                {
                    var result =
                        await TalriNoService.CommentDeleteAsync(comment.Id);

                    if (result.IsDeleted == true)
                    {
                        var tripUIParams = new TripUIParams();

                        //Go back to comments
                        tripUIParams.tripTabIndex = enmTripTabIndex.Other;

                        await ReloadTrip(tripUIParams);
                    }
                    else
                    {
                        NotificationGroup notification = new NotificationGroup(
                            "Errors",
                            enmNotificationType.Error,
                            result.validationResults.Cast<INotification>().ToList()
                        );
                        NotificationService.AddNotificationGroup(notification);
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Validates and saves a comment edit; on success it reloads onto the Other tab and returns
        /// true.
        /// </summary>
        public async Task<bool> UpdateComment(CommentUpdateDto cu)
        {
            var validationWarnings = cu.ClientValidate();
            if(validationWarnings.Count>0)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    validationWarnings.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return false;
            }

            var result =
                await TalriNoService.CommentUpdateAsync(cu);

            if (result.Object != null)
            {
                var tripUIParams = new TripUIParams();

                //Go back to comments
                tripUIParams.tripTabIndex = enmTripTabIndex.Other;

                await ReloadTrip(tripUIParams);

                return true;
            }

            else
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);
            }

            return false;

        }

        /// <summary>
        /// Inserts a comment. It returns the new id after reloading onto the Other tab, or null
        /// after a validation failure or refusal.
        /// </summary>
        public async Task<int?> InsertComment(CommentInsertDto ci)
        {
            var validationWarnings = ci.ClientValidate();
            if (validationWarnings.Count > 0)
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    validationWarnings.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return null;
            }

            var result =
                await TalriNoService.CommentInsertAsync(ci);

            if (result.Object != null)
            {
                var tripUIParams = new TripUIParams();

                //Go back to comments
                tripUIParams.tripTabIndex = enmTripTabIndex.Other;

                await ReloadTrip(tripUIParams);

                return result.Object.Id;
            }
            else
            {
                NotificationGroup notification = new NotificationGroup(
                    "Errors",
                    enmNotificationType.Error,
                    result.validationResults.Cast<INotification>().ToList()
                );
                NotificationService.AddNotificationGroup(notification);

                return null;
            }


        }

        /// <summary>
        /// Reorders a comment in the trip's list, local list first, the same way
        /// MovePoiInternalAsync does. No trip, a negative target or no change returns early, a
        /// target past the end appends after removal, and the server receives newIndex as given.
        /// Example with 3 comments, moving index 0 to 2: RemoveAt leaves 2 items, 2 is not below 2,
        /// so the comment is added last.
        /// </summary>
        public async Task MoveComment(Comment comment, int newIndex)
        {
            if (_trip == null)
                return;

            try
            {
                var oldIndex = comment.OrderIndex().Value;

                if (newIndex < 0 || newIndex == oldIndex)
                    return;

                var commentMove = new CommentMoveToPositionDto
                {
                    ConcurrencyCheck = comment.ConcurrencyCheck,
                    Id = comment.Id,
                    Order = newIndex
                };

                // Pomocná lokální list provádějící přesun
                comment.Trip.Comments.RemoveAt(oldIndex);

                if (newIndex < comment.Trip.Comments.Count)
                    comment.Trip.Comments.Insert(newIndex, comment);
                else
                    comment.Trip.Comments.Add(comment);

                var result = await TalriNoService.CommentMoveToPositionAsync(commentMove);

                if (result.Object != null)
                {
                    await ReloadTrip(new TripUIParams
                    {
                        tripTabIndex = enmTripTabIndex.Other,
                    });
                }

                else
                {
                    NotificationGroup notification = new NotificationGroup(
                        "Errors",
                        enmNotificationType.Error,
                        result.validationResults.Cast<INotification>().ToList()
                    );
                    NotificationService.AddNotificationGroup(notification);
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as .Value on a comment with no OrderIndex, are shown as one
                // error with their message.
                NotificationService.AddNotification(enmNotificationType.Error, "Errors", ex.Message);
            }
        }

    }
}
