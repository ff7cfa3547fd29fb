/*
 * Client-side gateway that turns trip, day, poi, photo, document, checklist, permission, comment,
 * setting and log operations into calls against the server's /api routes, and turns each reply
 * into shared model objects. Each network call first asks the injected iHttpService for an
 * HttpClient: the authorized one everywhere except the configuration read. For JSON replies it
 * then passes the response to CheckResponse before reading the body. Most bodies are parsed with
 * Newtonsoft.Json, while full trip, checklist, geometry info, user setting and configuration reads
 * use System.Text.Json. After a full trip or checklist is parsed, private relation helpers set
 * parent references on the nested objects, and the insert methods attach caller-supplied parents
 * to the new object. File downloads return the raw stream or bytes and add a code from
 * TextHelper.GetDeterministicHashCode to the query string.
 */
using Newtonsoft.Json;
using System.Net.Http.Json;
using System.Text.Json;
using TalriNo.Shared;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Filters;
using TalriNo.Shared.Models;

namespace TalriNo.SharedUI.Services
{
    /// <summary>
    /// This is the HTTP implementation of iTalriNoService. Each method sends one request, checks it
    /// with httpService.CheckResponse, and deserializes the body. Results that are not lists throw
    /// HttpResponseException when the body parses to null.
    /// </summary>
    public class APITalriNoService : iTalriNoService
    {

        /// <summary>
        /// The injected transport helper. Every request method asks it for a client on each call
        /// instead of keeping a client in a field. It is also used for CheckResponse and for the
        /// base address.
        /// </summary>
        public iHttpService httpService { get; }
        /// <summary>
        /// Stores the iHttpService that supplies clients and response checking; no other setup is
        /// done, so the instance can be used as soon as it is constructed.
        /// </summary>
        public APITalriNoService(iHttpService param)
        {
            httpService = param;
        }

        // Trip
        public async Task<SaveResultWithValidation<Trip>> TripInsertAsync(TripInsert tripInsert)
        {
            // The inner await gets the authorized client and the outer await sends the DTO as a
            // JSON body; nearly every method below follows this same two-step pattern.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/Trip/Insert", tripInsert);
            await httpService.CheckResponse(response);
            // The body is read as text and parsed with Newtonsoft.Json, and a body that parses to
            // null becomes an HttpResponseException. A non-null result whose Object is null is
            // passed back unchanged, because of the check below.
            var savedTrip = JsonConvert.DeserializeObject<SaveResultWithValidation<Trip>>(await response.Content.ReadAsStringAsync())  ?? throw new HttpResponseException("Result is null");
            if (savedTrip.Object != null)
            { 
                // The newly created trip gets empty Days and Pois lists, replacing whatever the
                // response held. Callers can therefore add days and pois to it at once without
                // null checks.
                savedTrip.Object.Days = new OrderingList<Day>();
                savedTrip.Object.Pois = new OrderingList<Poi>();
            }
            return savedTrip;
        }
        public async Task<SaveResultWithValidation<Trip>> TripUpdateAsync(TripUpdate tripUpdate)
        {
            // Updates go out as PUT with the DTO as the JSON body.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/Trip/Update", tripUpdate);
            await httpService.CheckResponse(response);
            // The returned Trip is not run through UpdateRelations, so any nested days, pois or
            // comments in it carry no parent links set by this class.
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Trip>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }
        public async Task<SaveResultWithValidation<Trip>> TripSetMainPhotoAsync(TripSetMainPhotoDto tripSetMainPhotoDto)
        {
            // Sets the trip's main photo through its own PUT route and returns the trip result
            // without relinking its children.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/Trip/SetMainPhoto", tripSetMainPhotoDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Trip>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }
        public async Task<Trip> GetTrip(string guid)
        {
            // The guid is appended to the path as given; for example, guid abc requests
            // /api/Trip/abc.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).GetAsync("/api/Trip/" + guid);
            await httpService.CheckResponse(response);
            // Unlike most methods here, the body is parsed with System.Text.Json through
            // ReadFromJsonAsync, which uses its web defaults such as case-insensitive property
            // names.
            Trip trip = await response.Content.ReadFromJsonAsync<Trip>() ?? throw new HttpResponseException("Result is null");
            // Parent references are set before the trip is returned, so code that walks from a
            // day, poi or comment back to its trip reaches this same instance.
            UpdateRelations(trip);
            return trip;
        }
        /// <summary>
        /// Sets back-references on a parsed trip so that each day, each poi under a day, each poi
        /// listed directly on the trip and each comment points to this one Trip object. Pois under
        /// a day also get that Day. It expects Days, each day's Pois, Pois and Comments to be
        /// non-null collections, because each is enumerated directly.
        /// </summary>
        private void UpdateRelations(Trip trip)
        {
            foreach (var day in trip.Days)
            {
                day.Trip = trip;
                foreach (var poi in day.Pois)
                {
                    poi.Day = day;
                    poi.Trip = trip;
                }
            }
            // Pois held directly by the trip get only their Trip set here; their Day is left as
            // parsed.
            foreach (var poi in trip.Pois)
            {
                poi.Trip = trip;
            }
            foreach(var comment in trip.Comments)
            {
                comment.Trip = trip;
            }
        }

        /// <summary>
        /// Applies the same wiring to a checklist. Each group, and each item in a group, points to
        /// the checklist, and items in a group also point to their group. Items held directly by
        /// the checklist get only CheckList. GetCheckListFromJson calls this overload, while
        /// GetCheckList calls UpdateCheckListRelations, which does the same work.
        /// </summary>
        private void UpdateRelations(CheckList checklist)
        {
            foreach (var group in checklist.CheckListGroups)
            {
                group.CheckList = checklist;
                foreach (var item in group.CheckListItems)
                {
                    item.CheckListGroup = group;
                    item.CheckList = checklist;
                }
            }
            // Items listed directly on the checklist get only their CheckList reference; their
            // group is left as parsed.
            foreach (var item in checklist.CheckListItems)
            {
                item.CheckList = checklist;
            }
        }

        /// <summary>
        /// Fetches the same resource as GetTrip but returns the body text unparsed. The text can be
        /// kept and later turned into a Trip with GetTripFromJson.
        /// </summary>
        public async Task<string> GetTripJson(string guid)
        {
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).GetAsync("/api/Trip/" + guid);
            await httpService.CheckResponse(response);
            return await response.Content.ReadAsStringAsync() ?? throw new HttpResponseException("Result is null");
        }

        /// <summary>
        /// Parses text such as the output of GetTripJson with System.Text.Json, then sets parent
        /// links with UpdateRelations, so the result is wired like one from GetTrip.
        /// </summary>
        public Trip GetTripFromJson(string json)
        {
            // Property names match regardless of case, and a trailing comma before a closing brace
            // or bracket is accepted; for example, {"days":[],} still parses.
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                AllowTrailingCommas = true
            };

            var trip=System.Text.Json.JsonSerializer.Deserialize<Trip>(json, options);
            UpdateRelations(trip);
            return trip;
        }

        /// <summary>
        /// Deletes by id and appends the current thread's culture name as a path segment; for
        /// example, id 5 under culture cs-CZ calls DELETE /api/Trip/5/cs-CZ. The culture is read
        /// before the first await, so it comes from the caller's thread.
        /// </summary>
        public async Task<DeleteResultWithValidation> TripDeleteAsync(int id)
        {
            var culture = Thread.CurrentThread.CurrentCulture.Name;
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).DeleteAsync($"/api/Trip/{id}/{culture}");
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<DeleteResultWithValidation>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<DataViewResult<TripRow>> GetTrips(DataViewRequestFilter<TripFilter> dataViewRequest)
        {
            // Posts the paging and filter request and expects one page of trip rows back.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/Trip/List", dataViewRequest);
            await httpService.CheckResponse(response);
            // Only a success status is parsed; otherwise null is returned. A body that parses to
            // null is also returned as null rather than thrown, so callers of this list method
            // must handle a null page.
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<DataViewResult<TripRow>>(await response.Content.ReadAsStringAsync());
            }
            return null;
        }




        // Day
        public async Task<SaveResultWithValidation<Day>> DayInsertAsync(DayInsert dayInsert, Trip trip)
        {
            // Posts the new day. The trip argument is not sent; it is used only to link the
            // returned day to the caller's in-memory trip.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/Day/Insert", dayInsert);
            await httpService.CheckResponse(response);
            var result = JsonConvert.DeserializeObject<SaveResultWithValidation<Day>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
            if (result.Object != null)
            {
                // The new day points to the caller's Trip instance and gets an empty Pois list. It
                // is not added to trip.Days here, so putting it into the trip's list is left to
                // the caller.
                result.Object.Trip = trip;
                result.Object.Pois = new OrderingList<Poi>();
            }
            return result;
        }

        public async Task<SaveResultWithValidation<Day>> DayUpdateAsync(DayUpdate dayUpdate)
        {
            // As with the other update calls, the returned day is not linked to any trip.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/Day/Update", dayUpdate);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Day>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<SaveResultWithValidation<Day>> DayMoveToPositionAsync(DayMoveToPosition dayMoveToPosition)
        {
            // No in-memory list is reordered here. The result holds only the day as parsed, so the
            // positions of other days already in memory are not changed by this call.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/Day/MoveToPosition", dayMoveToPosition);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Day>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<DeleteResultWithValidation> DayDeleteAsync(int id)
        {
            var culture = Thread.CurrentThread.CurrentCulture.Name;
            // Uses the same culture-suffixed delete route as TripDeleteAsync, under /api/Day.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).DeleteAsync($"/api/Day/{id}/{culture}");
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<DeleteResultWithValidation>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }




        // Poi
        public async Task<SaveResultWithValidation<Poi>> PoiInsertToDayAsync(PoiInsert poiInsert, Trip trip, Day day)
        {
            // Posts to the day-specific insert route. The trip and day arguments are not sent;
            // they only link the returned poi to the caller's objects.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/Poi/InsertToDay", poiInsert);
            await httpService.CheckResponse(response);
            var result = JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
            if (result.Object != null)
            {
                // The poi gets both parent references but is not added to day.Pois or trip.Pois
                // here; updating those lists is up to the caller.
                result.Object.Trip = trip;
                result.Object.Day = day;
            }
            return result;
        }
        public async Task<SaveResultWithValidation<Poi>> PoiInsertToTripAsync(PoiInsert poiInsert, Trip trip)
        {
            // Inserts a poi directly on the trip, outside any day. Only Trip is set on the result,
            // matching how UpdateRelations treats the entries of trip.Pois.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/Poi/InsertToTrip", poiInsert);
            await httpService.CheckResponse(response);
            var result = JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
            if (result.Object != null)
            {
                result.Object.Trip = trip;
            }
            return result;
        }


        public async Task<SaveResultWithValidation<Poi>> PoiUpdateAsync(PoiUpdate poiUpdate)
        {
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/Poi/Update", poiUpdate);
            await httpService.CheckResponse(response);
            // The updated poi comes back without Trip or Day references set by this class.
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<SaveResultWithValidation<Poi>> PoiCopyAsync(PoiCopyDto poiCopyDto)
        {
            // Copy is a POST and returns the new poi without linking it to any trip or day.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/Poi/Copy", poiCopyDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }
        public async Task<SaveResultWithValidation<Poi>> PoiSetRoutingAsync(PoiRouting poiRouting)
        {
            // Routing changes go through PUT and return the poi unlinked, like the other update
            // calls; UpdateRouteOwn below follows the same shape.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/Poi/SetRouting", poiRouting);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }
        public async Task<SaveResultWithValidation<Poi>> PoiUpdateRouteOwnAsync(PoiUpdateRoute poiUpdateRoute)
        {
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/Poi/UpdateRouteOwn", poiUpdateRoute);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<SaveResultWithValidation<Poi>> PoiMoveToPositionInDayAsync(PoiMoveToPositionInDay poiMoveToPosition)
        {
            // Moves a poi within its day. As with DayMoveToPositionAsync, no in-memory list is
            // reordered here.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/Poi/MoveToPositionInDay", poiMoveToPosition);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<SaveResultWithValidation<Poi>> PoiMoveToDayAsync(PoiMoveToDay poiMoveToDay)
        {
            // Moves a poi to another day. The returned poi is not linked, and no day's Pois list
            // is changed here, so the caller's in-memory days stay as they were.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/Poi/MoveToDay", poiMoveToDay);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<DeleteResultWithValidation> PoiDeleteAsync(int id)
        {
            // Uses the same culture-suffixed delete route as TripDeleteAsync, under /api/Poi.
            var culture = Thread.CurrentThread.CurrentCulture.Name;
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).DeleteAsync($"/api/Poi/{id}/{culture}");
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<DeleteResultWithValidation>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<Stream> GetGeometry_Document(int poiId, int tripId)
        {
            // Downloads the geometry file as a stream. The code hashes tripId's digits followed by
            // poiId's digits; for example, tripId 12 and poiId 7 hash the string 127. Only poiId
            // and the code are sent, so tripId reaches the request only through the code.
            var client = await httpService.GetServerAuthorizedHttpClientAsync();
            var code=TextHelper.GetDeterministicHashCode(tripId.ToString()+poiId.ToString());
            // GetStreamAsync throws on an error status instead of going through CheckResponse. The
            // caller owns the returned stream and should dispose it.
            return await client.GetStreamAsync($"/api/Poi/Geometry?poiId={poiId}&code={code}");
        }

        public async Task<Geometry_Document> GetGeometry_DocumentInfo(int poiId)
        {
            var client = await httpService.GetServerAuthorizedHttpClientAsync();
            // Fetches the metadata for the poi's geometry without the code that the file download
            // adds, and parses it with System.Text.Json.
            HttpResponseMessage response = await client.GetAsync($"/api/Poi/GeometryInfo?poiId={poiId}");
            await httpService.CheckResponse(response);
            return await response.Content.ReadFromJsonAsync<Geometry_Document>() ?? throw new HttpResponseException("Result is null");
        }

        public async Task<SaveResultWithValidationEmpty> UpdateGeometryAsync(PoiGeometryUpdateDto poiGeometryUpdateDto)
        {
            // Returns a result with no object payload, so the caller gets only the validation
            // outcome of the geometry update.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/Poi/UpdateGeometry", poiGeometryUpdateDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidationEmpty>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<SaveResultWithValidation<Poi>> UpdateGeometryPropertiesAsync(PoiGeometryUpdatePropertiesDto poiGeometryUpdatePropertiesDto)
        {
            // Unlike UpdateGeometryAsync, this route returns the poi itself, unlinked, inside the
            // validation result.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/Poi/UpdateGeometryProperties", poiGeometryUpdatePropertiesDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<DeleteResultWithValidation> PoiDeleteGeometryAsync(int id)
        {
            // Removes a geometry by id. Unlike the other delete-by-id calls, it adds no culture
            // segment to the path.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).DeleteAsync($"/api/Poi/Geometry/{id}");
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<DeleteResultWithValidation>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }


        // Photo
        public async Task RefreshConnectionBeforeUploadingPhotos()
        {
            // Issues an authorized GET whose body is discarded; whether the call fails rests only
            // on the client call and on CheckResponse.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).GetAsync($"/api/Photo/RefreshConnection");
            await httpService.CheckResponse(response);
        }
        public async Task<PhotoInsertResult> PhotoInsertAsync(PhotoInsert photoInsert)
        {
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/Photo/Insert", photoInsert);
            await httpService.CheckResponse(response);
            // Parses the insert result from the reply; a body that parses to null throws like the
            // other single-result calls.
            return JsonConvert.DeserializeObject<PhotoInsertResult>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<Stream> PhotoAsync(string fileGuid, int tripId, int? maxwidth, int? maxheight)
        {
            // Streams a photo with optional size limits. A null maxwidth or maxheight is
            // interpolated as nothing, so maxwidth 800 with no maxheight gives
            // ...&maxwidth=800&maxheight=. No code is added to this query, and an error status
            // throws from GetStreamAsync.
            return await (await httpService.GetServerAuthorizedHttpClientAsync()).GetStreamAsync($"/api/Photo/Photo?fileGuid={fileGuid}&tripId={tripId}&maxwidth={maxwidth}&maxheight={maxheight}");
        }

        public async Task<PhotoDeleteResult> PhotoDeleteAsync(PhotoDelete photoDelete)
        {
            // Photo deletion posts a DTO body instead of using DELETE with an id in the path, so
            // no culture segment is sent.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/Photo/Delete", photoDelete);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<PhotoDeleteResult>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<SaveResultWithValidation<Trip>> PhotoGalleryUpdateAsync(PhotoGalleryUpdateDto photoGalleryUpdateDto)
        {
            // Updates the gallery and returns the whole trip result. Like TripUpdateAsync, the
            // trip is not run through UpdateRelations.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/Photo/UpdatePhotoGallery", photoGalleryUpdateDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Trip>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        // Document
        public async Task<DocumentInsertResult> DocumentInsertAsync(DocumentInsert documentInsert)
        {
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/Document/Insert", documentInsert);
            await httpService.CheckResponse(response);
            // Parses the insert result from the reply; a body that parses to null throws.
            return JsonConvert.DeserializeObject<DocumentInsertResult>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }
        public async Task<Stream> DocumentAsync(string fileGuid, int tripId)
        {
            // Document downloads hash the trip id's digits followed by the file guid; for example,
            // tripId 4 and fileGuid ab hash 4ab. Unlike the geometry route, tripId is also sent in
            // the query.
            var client = await httpService.GetServerAuthorizedHttpClientAsync();
            var code = TextHelper.GetDeterministicHashCode(tripId.ToString() + fileGuid);
            return await client.GetStreamAsync($"/api/Document/Doc?fileGuid={fileGuid}&tripId={tripId}&code={code}");
        }
        public async Task<byte[]> DocumentByteAsync(string fileGuid, int tripId)
        {
            // Sends the same request as DocumentAsync but buffers the whole body into a byte
            // array, for callers that need the content in memory rather than as a stream.
            var client = await httpService.GetServerAuthorizedHttpClientAsync();
            var code = TextHelper.GetDeterministicHashCode(tripId.ToString() + fileGuid);
            HttpResponseMessage response = await client.GetAsync($"/api/Document/Doc?fileGuid={fileGuid}&tripId={tripId}&code={code}");
            // An error status throws, as GetStreamAsync does in DocumentAsync, so an error payload
            // is never returned as the document.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync();
        }

        public async Task<DocumentDeleteResult> DocumentDeleteAsync(DocumentDelete documentDelete)
        {
            // Posts the delete DTO, as PhotoDeleteAsync does, instead of issuing a DELETE by id.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/Document/Delete", documentDelete);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<DocumentDeleteResult>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<SaveResultWithValidation<Document>> DocumentUpdateAsync(DocumentUpdateDto documentUpdate)
        {
            // The updated document comes back inside a validation result, parsed with
            // Newtonsoft.Json.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/Document/Update", documentUpdate);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Document>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        // UserSetting
        public async Task<UserSetting> UserSettingGetAsync()
        {
            // No id is sent; the request carries only the route and whatever the authorized client
            // adds.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).GetAsync("/api/UserSetting/Get");
            await httpService.CheckResponse(response);
            return await response.Content.ReadFromJsonAsync<UserSetting>() ?? throw new HttpResponseException("Result is null");
        }
        public async Task<SaveResultWithValidation<UserSetting>> UserSettingUpdateAsync(UserSettingUpdateDto userSettingUpdateDto)
        {
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/UserSetting/Update", userSettingUpdateDto);
            await httpService.CheckResponse(response);
            // The body is read into a string before parsing, so the raw text is still available if
            // parsing fails.
            var raw = await response.Content.ReadAsStringAsync();
            // Only JsonReaderException is caught. The HttpResponseException for a null result is
            // thrown inside the try but passes through unchanged.
            try
            {
                return  JsonConvert.DeserializeObject<SaveResultWithValidation<UserSetting>>(raw) ?? throw new HttpResponseException("Result is null");
            }
            catch (JsonReaderException ex)
            {
                // Wraps the parse error in an HttpResponseException whose message names the route
                // and embeds the full raw body, and keeps the original as the inner exception.
                throw new HttpResponseException("Chyba parsování JSON odpovědi z /api/UserSetting/Update. Raw obsah:\n" + raw, ex);
            }
        }


        // CheckList
        public async Task<SaveResultWithValidation<CheckList>> CheckListInsertAsync(CheckListInsertDto checkListInsertDto)
        {
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/CheckList/Insert", checkListInsertDto);
            await httpService.CheckResponse(response);
            // The new checklist is returned as parsed, without the parent wiring that GetCheckList
            // applies.
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckList>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<DataViewResult<CheckListRow>> GetCheckLists(DataViewRequestFilter<CheckListFilter> dataViewRequest)
        {
            // Follows the same paging pattern as GetTrips: a non-success status or a body that
            // parses to null yields null rather than an exception.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/CheckList/List", dataViewRequest);
            await httpService.CheckResponse(response);
            if(response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<DataViewResult<CheckListRow>>(await response.Content.ReadAsStringAsync());
            }
            return null;
        }

        public async Task<CheckList> GetCheckList(int id)
        {
            // Gets a checklist by numeric id, parses it with System.Text.Json, and sets parent
            // links on its groups and items before returning it.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).GetAsync($"/api/CheckList/Get/{id}");
            await httpService.CheckResponse(response);
            CheckList checklist = await response.Content.ReadFromJsonAsync<CheckList>() ?? throw new HttpResponseException("Result is null");
            UpdateCheckListRelations(checklist);
            return checklist;
        }

        public CheckList GetCheckListFromJson(string json)
        {
            // Uses the same lenient options as GetTripFromJson: property names match regardless of
            // case, and trailing commas are accepted.
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                AllowTrailingCommas = true
            };

            var checklist = System.Text.Json.JsonSerializer.Deserialize<CheckList>(json, options);
            // Links groups and items through the CheckList overload of UpdateRelations, which does
            // the same work as UpdateCheckListRelations.
            UpdateRelations(checklist);
            return checklist;
        }

        /// <summary>
        /// Does the same wiring as the CheckList overload of UpdateRelations; GetCheckList is its
        /// caller.
        /// </summary>
        private void UpdateCheckListRelations(CheckList checkList)
        {
            foreach (var group in checkList.CheckListGroups)
            {
                group.CheckList = checkList;
                foreach (var item in group.CheckListItems)
                {
                    item.CheckListGroup = group;
                    item.CheckList = checkList;
                }
            }
            foreach (var item in checkList.CheckListItems)
            {
                item.CheckList = checkList;
            }
        }

        public async Task<SaveResultWithValidation<CheckList>> CheckListUpdateAsync(CheckListUpdateDto checkListUpdateDto)
        {
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/CheckList/Update", checkListUpdateDto);
            await httpService.CheckResponse(response);
            // The updated checklist comes back without relinked groups or items.
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckList>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<SaveResultWithValidation<CheckList>> CheckListMoveToPositionAsync(CheckListMoveToPositionDto checkListMoveToPositionDto)
        {
            // No in-memory list is reordered here; the checklist comes back as parsed.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/CheckList/MoveToPosition", checkListMoveToPositionDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckList>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<DeleteResultWithValidation> CheckListDeleteAsync(int id)
        {
            var culture = Thread.CurrentThread.CurrentCulture.Name;
            // Uses the same culture-suffixed delete route as TripDeleteAsync, under
            // /api/CheckList.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).DeleteAsync($"/api/CheckList/{id}/{culture}");
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<DeleteResultWithValidation>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<SaveResultWithValidation<CheckList>> CheckListCopyAsync(CheckListCopyDto checkListCopyDto)
        {
            // Copy posts the DTO, and the copied checklist comes back without parent links set.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/CheckList/Copy", checkListCopyDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckList>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        // CheckListGroup
        public async Task<SaveResultWithValidation<CheckListGroup>> CheckListGroupInsertAsync(CheckListGroupInsertDto checkListGroupInsertDto)
        {
            // Group calls follow the checklist pattern; the returned groups are not linked to any
            // checklist here.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/CheckListGroup/Insert", checkListGroupInsertDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckListGroup>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<SaveResultWithValidation<CheckListGroup>> CheckListGroupUpdateAsync(CheckListGroupUpdateDto checkListGroupUpdateDto)
        {
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/CheckListGroup/Update", checkListGroupUpdateDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckListGroup>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }
        public async Task<SaveResultWithValidation<CheckListGroup>> CheckListGroupMoveToPositionAsync(CheckListGroupMoveToPositionDto checkListGroupMoveToPositionDto)
        {
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/CheckListGroup/MoveToPosition", checkListGroupMoveToPositionDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckListGroup>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<DeleteResultWithValidation> CheckListGroupDeleteAsync(int id)
        {
            var culture = Thread.CurrentThread.CurrentCulture.Name;
            // Uses the culture-suffixed delete route under /api/CheckListGroup.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).DeleteAsync($"/api/CheckListGroup/{id}/{culture}");
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<DeleteResultWithValidation>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }
        public async Task<SaveResultWithValidation<CheckListGroup>> CheckListGroupCopyAsync(CheckListGroupCopyDto checkListGroupCopyDto)
        {
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/CheckListGroup/Copy", checkListGroupCopyDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckListGroup>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }


        // CheckListItem
        public async Task<SaveResultWithValidation<CheckListItem>> CheckListItemInsertAsync(CheckListItemInsertDto checkListItemInsertDto)
        {
            // Item calls follow the same pattern; returned items are not linked to any group or
            // checklist here.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/CheckListItem/Insert", checkListItemInsertDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckListItem>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }
        public async Task<SaveResultWithValidation<CheckListItem>> CheckListItemUpdateAsync(CheckListItemUpdateDto checkListItemUpdateDto)
        {
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/CheckListItem/Update", checkListItemUpdateDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckListItem>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }
        public async Task<SaveResultWithValidation<CheckListItem>> CheckListItemUpdateCompletedAsync(CheckListItemUpdateCompletedDto checkListItemUpdateCompletedDto)
        {
            // Sends only the completed-state DTO to its own route, separate from the full item
            // update above.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/CheckListItem/UpdateCompleted", checkListItemUpdateCompletedDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckListItem>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }
        public async Task<SaveResultWithValidation<CheckListItem>> CheckListItemMoveToPositionAsync(CheckListItemMoveToPositionDto checkListItemMoveToPositionDto)
        {
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/CheckListItem/MoveToPosition", checkListItemMoveToPositionDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckListItem>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }
        public async Task<DeleteResultWithValidation> CheckListItemDeleteAsync(int id)
        {
            var culture = Thread.CurrentThread.CurrentCulture.Name;
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).DeleteAsync($"/api/CheckListItem/{id}/{culture}");
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<DeleteResultWithValidation>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<SaveResultWithValidation<CheckList>> ImportCheckListItemsAsync(ImportCheckListItemsDto importCheckListItemsDto)
        {
            // Import is routed under /api/CheckList and returns the whole checklist result rather
            // than single items; its groups and items are not relinked here.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/CheckList/ImportCheckListItems", importCheckListItemsDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckList>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<DataViewResult<PermissionToObjectRow>> GetPermissionToObjects(DataViewRequestFilter<PermissionToObjectFilter> dataViewRequest)
        {
            // Follows the same paging pattern as GetTrips: a non-success status or a body that
            // parses to null yields null.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/PermissionToObject/List", dataViewRequest);
            await httpService.CheckResponse(response);
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<DataViewResult<PermissionToObjectRow>>(await response.Content.ReadAsStringAsync());
            }
            return null;
        }
        public async Task<SaveResultWithValidationEmpty> SetRole(PermissionToObjectSetRoleDto permissionToObjectSetRoleDto)
        {
            // Role changes are posted and return only a validation outcome with no object payload.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/PermissionToObject/SetRole", permissionToObjectSetRoleDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidationEmpty>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<PermissionToObjectGetInfoDto> PermissionToObjectGetInfo(PermissionToObjectGetInfoDto permissionToObjectGetInfoDto)
        {
            // Posts a PermissionToObjectGetInfoDto and parses the reply into the same type, so the
            // request and the answer share one shape.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/PermissionToObject/GetInfo", permissionToObjectGetInfoDto);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<PermissionToObjectGetInfoDto>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }


        // Comment
        public async Task<DeleteResultWithValidation> CommentDeleteAsync(int id)
        {
            var culture = Thread.CurrentThread.CurrentCulture.Name;
            // Uses the culture-suffixed delete route under /api/Comment.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).DeleteAsync($"/api/Comment/{id}/{culture}");
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<DeleteResultWithValidation>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<SaveResultWithValidation<Comment>> CommentUpdateAsync(CommentUpdateDto commentUpdate)
        {
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/Comment/Update", commentUpdate);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Comment>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }

        public async Task<SaveResultWithValidation<Comment>> CommentInsertAsync(CommentInsertDto commentInsert)
        {
            // The new comment is not added to any trip's Comments list or linked to a trip here;
            // only UpdateRelations sets Trip, and only on comments of a fetched trip.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/Comment/Insert", commentInsert);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Comment>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }
        public async Task<SaveResultWithValidation<Comment>> CommentMoveToPositionAsync(CommentMoveToPositionDto commentMoveToPosition)
        {
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PutAsJsonAsync("/api/Comment/MoveToPosition", commentMoveToPosition);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Comment>>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }


        public async Task<Stream> TripsExportToFileAsync(List<int>? tripIds = null)
        {
            // Exports trips as a file stream. A null or empty list selects all; otherwise the ids
            // are joined with commas, so [3, 8] gives 3,8. That same string is hashed into the
            // code, so the server receives both the list and a code derived from it.
            var client = await httpService.GetServerAuthorizedHttpClientAsync();
            string stringTripIds;
            if (tripIds == null || tripIds.Count == 0)
            {
                stringTripIds = "all";
            }
            else
            {
                stringTripIds = string.Join(",", tripIds);
            }

            var code = TextHelper.GetDeterministicHashCode(stringTripIds);
            // As with the other stream downloads, an error status throws from GetStreamAsync, and
            // the caller must dispose the returned stream.
            return await client.GetStreamAsync($"/api/Trip/ExportToFile?tripids={stringTripIds}&code={code}");

        }

        public async Task<SaveResultWithValidationEmpty> ActionLogInsertAsync(ActionLogInsertDto actionLogInsert)
        {
            // Posts an action log entry; only the validation outcome comes back.
            HttpResponseMessage response = await (await httpService.GetServerAuthorizedHttpClientAsync()).PostAsJsonAsync("/api/ActionLog/Insert", actionLogInsert);
            await httpService.CheckResponse(response);
            return JsonConvert.DeserializeObject<SaveResultWithValidationEmpty>(await response.Content.ReadAsStringAsync()) ?? throw new HttpResponseException("Result is null");
        }
        public string GetAPIBaseAddress()
        {
            // Delegates to the http service, so the address returned is whatever that service
            // reports.
            return httpService.GetAPIBaseAddress();
        }

        public async Task<TalriNoConfigurationDto> GetConfigurationAsync()
        {
            // Uses the public client instead of the authorized one, so this call does not depend
            // on an authorized client.
            var client = await httpService.GetPublicHttpClientAsync();
            HttpResponseMessage response = await client.GetAsync("/api/configuration");
            await httpService.CheckResponse(response);
            // Parsed with System.Text.Json; a null result throws with a message that names the
            // configuration.
            return await response.Content.ReadFromJsonAsync<TalriNoConfigurationDto>() ?? throw new HttpResponseException("Configuration result is null");
        }
    }
}
