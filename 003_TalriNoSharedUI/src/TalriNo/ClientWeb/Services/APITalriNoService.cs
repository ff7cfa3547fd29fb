/*
 * Forwards the trip-planning operations of iTalriNoService to the server's REST API: trips, days,
 * points of interest and their geometry, photos, documents, user settings, and check lists with
 * their groups and items. Most methods follow one path: get an authorized HttpClient from the
 * injected iHttpService, send the request, let CheckResponse vet the reply, then deserialize the
 * body, usually with Newtonsoft.Json, throwing HttpResponseException when that yields null. The
 * class keeps no state besides the iHttpService reference, so it imposes no call order. GetTrip,
 * GetTripFromJson and GetCheckList rebuild parent links through two private walkers, and some
 * insert methods attach parents that the caller passes in.
 */
using BlazorBootstrap;

using Microsoft.Extensions.Configuration;

using Newtonsoft.Json;

using TalriNo.Shared;
using TalriNo.Shared.Models;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.Filters;


using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using TalriNo.Shared.Services;
using System.Dynamic;
using TalriNo.Shared.Geometry;

using TalriNo.SharedUI.Authentication;
using System.Net.Http.Json;
using TalriNo.SharedUI.Services;

namespace TalriNo.ClientWeb.Services
{
    /// <summary>
    /// Client-side implementation of iTalriNoService. Every call asks the HTTP service for a fresh
    /// authorized client and sends JSON to a relative "/api/..." route. Objects read from responses
    /// come back without parent references, so the methods that build object graphs set those links
    /// by hand.
    /// </summary>
    public class APITalriNoService : iTalriNoService
    {
        #region Initialization

        /// <summary>
        /// Set once in the constructor and used by every request method, both to get a client and
        /// to check responses. Because each call asks it for a new authorized client, no client or
        /// token is cached in this class.
        /// </summary>
        private iHttpService httpService;

        /// <summary>
        /// Only httpService is kept. The authentication service argument is accepted but not
        /// stored, so nothing here depends on its state.
        /// </summary>
        public APITalriNoService(iHttpService httpService, IAuthenticationService authenticationService)
        {
            this.httpService = httpService;
        }


        #endregion

        #region trip     GenerateServicesFromDatabaseForService



        #region TripInsert
        /// <summary>
        /// Posts the insert DTO and returns the server's save result. When the save produced an
        /// object, the new trip is given fresh child lists before it is returned.
        /// </summary>
        public async Task<SaveResultWithValidation<Trip>> TripInsertAsync(TripInsert tripInsert)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PostAsJsonAsync<TripInsert>("/api/Trip/Insert", tripInsert);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            // This deserialize-or-throw line recurs throughout the class. A JSON body of "null"
            // makes DeserializeObject return null, which becomes an HttpResponseException instead
            // of a null result reaching the caller.
            var result = JsonConvert.DeserializeObject<SaveResultWithValidation<Trip>>(content) ?? throw new HttpResponseException("Result is null");
            if (result.Object != null) 
            { 
                // A newly inserted trip has no days or points yet. Replacing both collections with
                // empty OrderingLists means callers can add children straight away, and the lists
                // no longer depend on whatever the response body held for them.
                result.Object.Days = new OrderingList<Day>();
                result.Object.Pois = new OrderingList<Poi>();
            }
            return result;
        }
        #endregion

        #region TripUpdate
        /// <summary>
        /// Sends the update with PUT and returns the result exactly as deserialized. Unlike the
        /// insert, it neither resets child lists nor restores parent links, so callers that need
        /// them must set them.
        /// </summary>
        public async Task<SaveResultWithValidation<Trip>> TripUpdateAsync(TripUpdate tripUpdate)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<TripUpdate>("/api/Trip/Update", tripUpdate);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Trip>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion

        #region GetTrip
        /// <summary>
        /// Loads one trip by its guid and returns it as a fully linked graph, so code can navigate
        /// from any day or point back to its trip.
        /// </summary>
        public async Task<Trip> GetTrip(string guid)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.GetAsync($"/api/Trip/{guid}");
            await httpService.CheckResponse(response);
            // ReadFromJsonAsync uses System.Text.Json with web defaults, which match property
            // names case-insensitively. That is why this call needs no explicit options, unlike
            // GetTripFromJson.
            var trip = await response.Content.ReadFromJsonAsync<Trip>() ?? throw new HttpResponseException("Result is null");
            // The JSON carries children but not their back-references. Skipping this step would
            // leave Day.Trip, Poi.Day and Poi.Trip unset on every child in the returned graph.
            this.UpdateRelations(trip);
            return trip;
        }

        /// <summary>
        /// Walks the trip's two child collections and points every child back at its owners. It
        /// requires trip.Days, trip.Pois and each day's Pois to be non-null, because it iterates
        /// them without checks.
        /// </summary>
        private void UpdateRelations(Trip trip)
        {
            foreach (var day in trip.Days)
            {
                day.Trip = trip;
                // A point listed under a day gets both links. For example, a point in the second
                // day of trip T ends with Day set to that day and Trip set to T.
                foreach (var poi in day.Pois)
                {
                    poi.Day = day;
                    poi.Trip = trip;
                }
            }
            // Points held directly by the trip only get their Trip link. Their Day property is not
            // touched by this loop.
            foreach (var poi in trip.Pois)
            {
                poi.Trip = trip;
            }
        }
        #endregion

        #region GetTripJson
        /// <summary>
        /// Hits the same route as GetTrip but returns the raw JSON text unchanged, without
        /// deserializing it or linking parents. Paired with GetTripFromJson, it lets a trip be
        /// stored as text and rebuilt later.
        /// </summary>
        public async Task<string> GetTripJson(string guid)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.GetAsync($"/api/Trip/{guid}");
            await httpService.CheckResponse(response);
            return await response.Content.ReadAsStringAsync() ?? throw new HttpResponseException("Result is null");
        }
        #endregion

        #region GetTripFromJson
        /// <summary>
        /// Turns JSON from GetTripJson, or from any other source with the same shape, back into a
        /// linked Trip without a network call. It runs the same UpdateRelations pass that GetTrip
        /// uses.
        /// </summary>
        public Trip GetTripFromJson(string json)
        {
            // Plain JsonSerializer is case-sensitive by default. Case-insensitive matching lets
            // camelCase keys such as "days" fill the Days property, and trailing commas are
            // tolerated so that slightly loose text still parses.
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                AllowTrailingCommas = true
            };
            var trip = System.Text.Json.JsonSerializer.Deserialize<Trip>(json, options);
            // Deserialize returns null when the text is the JSON literal null. UpdateRelations
            // then receives null, so the input must hold a trip object.
            this.UpdateRelations(trip);
            return trip;
        }
        #endregion

        #region TripDeleteAsync
        /// <summary>
        /// Deletes a trip by numeric id with HTTP DELETE and returns the server's delete result.
        /// The other delete methods for days, points, check lists, groups and items follow the same
        /// pattern.
        /// </summary>
        public async Task<DeleteResultWithValidation> TripDeleteAsync(int id)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            // The name of the calling thread's culture becomes the last path segment. For example,
            // id 7 under culture "de-DE" gives "/api/Trip/7/de-DE", so the server receives the
            // caller's culture with each delete.
            string currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            var response = await httpClient.DeleteAsync($"/api/Trip/{id}/{currentCulture}");
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<DeleteResultWithValidation>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion

        #region GetTrips
        /// <summary>
        /// Posts the paging and filter request and returns one page of trip rows. The result
        /// declared on the next line is not used; the method returns either the deserialized body
        /// or null.
        /// </summary>
        public async Task<DataViewResult<TripRow>> GetTrips(DataViewRequestFilter<TripFilter> dataViewRequest)
        {
            DataViewResult<TripRow> result = new();
            var url = $"/api/Trip/List";
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            // The filter is sent as a POST body rather than as query parameters. This keeps any
            // nested TripFilter fields intact through ordinary JSON serialization.
            var response = await httpClient.PostAsJsonAsync<DataViewRequestFilter<TripFilter>>(url, dataViewRequest);
            await httpService.CheckResponse(response);
            if (response.IsSuccessStatusCode)
            {
                return  JsonConvert.DeserializeObject<DataViewResult<TripRow>>(await response.Content.ReadAsStringAsync());
            }
            return null;
        }
        #endregion

        #endregion

        #region day    GenerateServicesFromDatabaseForService

        #region DayInsertAsync
        /// <summary>
        /// Inserts a day and attaches it to the trip the caller passes in. The method does not add
        /// the new day to trip.Days; the caller must add it if the local graph should include it.
        /// </summary>
        public async Task<SaveResultWithValidation<Day>> DayInsertAsync(DayInsert dayInsert, Trip trip)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PostAsJsonAsync<DayInsert>("/api/Day/Insert", dayInsert);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<SaveResultWithValidation<Day>>(content) ?? throw new HttpResponseException("Result is null");
            if (result.Object != null) 
            { 
                // Sets the back-reference and gives the day an empty Pois list, mirroring what
                // UpdateRelations would have set had the day been loaded with its trip.
                result.Object.Trip= trip;
                result.Object.Pois = new OrderingList<Poi>();
            }
            return result;
        }
        #endregion

        #region DayUpdateAsync
        /// <summary>
        /// PUTs the changed day fields and returns the result without parent links, so the returned
        /// Day has no Trip set by this method.
        /// </summary>
        public async Task<SaveResultWithValidation<Day>> DayUpdateAsync(DayUpdate dayUpdate)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<DayUpdate>("/api/Day/Update", dayUpdate);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Day>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region DayMoveToPosition
        /// <summary>
        /// Asks the server to change the day's position in its trip. Only the server's result comes
        /// back; the local OrderingList is not reordered here.
        /// </summary>
        public async Task<SaveResultWithValidation<Day>> DayMoveToPositionAsync(DayMoveToPosition dayMoveToPosition)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<DayMoveToPosition>("/api/Day/MoveToPosition", dayMoveToPosition);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Day>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region DayDeleteAsync
        /// <summary>
        /// Deletes a day by id. The culture name of the current thread is appended to the route in
        /// the same way as in TripDeleteAsync.
        /// </summary>
        public async Task<DeleteResultWithValidation> DayDeleteAsync(int id)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            string currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            var response = await httpClient.DeleteAsync($"/api/Day/{id}/{currentCulture}");
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<DeleteResultWithValidation>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #endregion

        #region poi   GenerateServicesFromDatabaseForService

        #region PoiInsertAsync
        /// <summary>
        /// Inserts a point into a specific day through the InsertToDay route. On success the
        /// returned point is linked to both parents the caller supplies, but it is not added to
        /// day.Pois or trip.Pois.
        /// </summary>
        public async Task<SaveResultWithValidation<Poi>> PoiInsertToDayAsync(PoiInsert poiInsert, Trip trip, Day day)
        {

            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PostAsJsonAsync<PoiInsert>("/api/Poi/InsertToDay", poiInsert);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(content) ?? throw new HttpResponseException("Result is null");
            if (result.Object != null) 
            { 
                // Both links are needed because UpdateRelations gives points that live under a day
                // a Trip and a Day, and this keeps a new point consistent with loaded ones.
                result.Object.Trip= trip;
                result.Object.Day= day;
            }
            return result;
        }
        /// <summary>
        /// Inserts a point that belongs to the trip itself rather than to a day, through a separate
        /// route.
        /// </summary>
        public async Task<SaveResultWithValidation<Poi>> PoiInsertToTripAsync(PoiInsert poiInsert, Trip trip)
        {

            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PostAsJsonAsync<PoiInsert>("/api/Poi/InsertToTrip", poiInsert);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(content) ?? throw new HttpResponseException("Result is null");
            if (result.Object != null)
            {
                // Only Trip is set, which matches how UpdateRelations treats the trip-level Pois
                // list; Day stays as deserialized.
                result.Object.Trip = trip;
            }
            return result;
        }
        #endregion
        #region PoiUpdateAsync
        /// <summary>
        /// Updates a point's fields and returns the server's validation result without parent
        /// links.
        /// </summary>
        public async Task<SaveResultWithValidation<Poi>> PoiUpdateAsync(PoiUpdate poiUpdate)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<PoiUpdate>("/api/Poi/Update", poiUpdate);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region PoiCopyAsync
        /// <summary>
        /// Posts a copy request and returns the point the server created. The caller has to place
        /// it in the local graph and set its parents.
        /// </summary>
        public async Task<SaveResultWithValidation<Poi>> PoiCopyAsync(PoiCopyDto poiCopyDto)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PostAsJsonAsync<PoiCopyDto>("/api/Poi/Copy", poiCopyDto);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region PoiSetRoutingAsync
        /// <summary>
        /// Sends the point's routing setting with PUT. Like the other point mutations, the returned
        /// Poi is not linked to a trip or day.
        /// </summary>
        public async Task<SaveResultWithValidation<Poi>> PoiSetRoutingAsync(PoiRouting poiRouting)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<PoiRouting>("/api/Poi/SetRouting", poiRouting);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region PoiUpdateRouteOwnAsync
        /// <summary>
        /// PUTs the PoiUpdateRoute payload to UpdateRouteOwn and returns the updated point as the
        /// server reports it.
        /// </summary>
        public async Task<SaveResultWithValidation<Poi>> PoiUpdateRouteOwnAsync(PoiUpdateRoute poiUpdateRoute)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<PoiUpdateRoute>("/api/Poi/UpdateRouteOwn", poiUpdateRoute);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(content) ?? throw new HttpResponseException("Result is null");
        }

        #endregion
        #region PoiMoveToPositionInDayAsync
        /// <summary>
        /// Changes the point's order within its current day on the server; no local list is
        /// reordered here.
        /// </summary>
        public async Task<SaveResultWithValidation<Poi>> PoiMoveToPositionInDayAsync(PoiMoveToPositionInDay poiMoveToPosition)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<PoiMoveToPositionInDay>("/api/Poi/MoveToPositionInDay", poiMoveToPosition);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region PoiMoveToDayAsync
        /// <summary>
        /// Moves a point to another day on the server. The returned point's Day link is not updated
        /// here, so callers that hold the graph must relink it.
        /// </summary>
        public async Task<SaveResultWithValidation<Poi>> PoiMoveToDayAsync(PoiMoveToDay poiMoveToDay)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<PoiMoveToDay>("/api/Poi/MoveToDay", poiMoveToDay);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Poi>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion

        #region PoiDeleteAsync
        /// <summary>
        /// Deletes a point by id, appending the current culture name the same way as the other
        /// culture-carrying deletes.
        /// </summary>
        public async Task<DeleteResultWithValidation> PoiDeleteAsync(int id)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            string currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            var response = await httpClient.DeleteAsync($"/api/Poi/{id}/{currentCulture}");
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<DeleteResultWithValidation>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion

        #region Geometry
       
        #region GetGeometry_Document
        /// <summary>
        /// Downloads a point's geometry file as a stream. The caller owns the returned stream and
        /// should dispose it.
        /// </summary>
        public async Task<Stream> GetGeometry_Document(int poiId, int tripId)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            // The code is a deterministic hash of the trip id text followed by the point id text.
            // For example, tripId 12 and poiId 5 hash the string "125". Only poiId and this code
            // go into the query.
            var code = TextHelper.GetDeterministicHashCode(tripId.ToString() + poiId.ToString());
            // GetStreamAsync throws HttpRequestException on a non-success status, so failures here
            // bypass CheckResponse and surface as that exception.
            return await httpClient.GetStreamAsync($"/api/Poi/Geometry?poiId={poiId}&code={code}");
        }
        #endregion
        #region GetGeometry_DocumentInfo
        /// <summary>
        /// Reads the metadata of a point's geometry document rather than its content; the body is
        /// parsed with System.Text.Json.
        /// </summary>
        public async Task<Geometry_Document> GetGeometry_DocumentInfo(int poiId)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.GetAsync($"/api/Poi/GeometryInfo?poiId={poiId}");
            await httpService.CheckResponse(response);
            return await response.Content.ReadFromJsonAsync<Geometry_Document>() ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region UpdateGeometryAsync
        /// <summary>
        /// Sends new geometry for a point and returns a result that carries no saved object.
        /// </summary>
        public async Task<SaveResultWithValidationEmpty> UpdateGeometryAsync(PoiGeometryUpdateDto poiGeometryUpdateDto)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<PoiGeometryUpdateDto>($"/api/Poi/UpdateGeometry", poiGeometryUpdateDto);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidationEmpty>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region PoiDeleteGeometryAsync
        /// <summary>
        /// Removes a point's geometry by id. Unlike the entity deletes, no culture segment is added
        /// to the route.
        /// </summary>
        public async Task<DeleteResultWithValidation> PoiDeleteGeometryAsync(int id)
        {

            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.DeleteAsync($"/api/Poi/Geometry/{id}");
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<DeleteResultWithValidation>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion

        #endregion

        #endregion

        #region photo GenerateServicesFromDatabaseForService

        #region RefreshConnectionBeforeUploadingPhotos
        /// <summary>
        /// Issues a GET and ignores the body. Its only effect on the caller is that CheckResponse
        /// runs, so a failing reply is reported before photo uploads begin.
        /// </summary>
        public async Task RefreshConnectionBeforeUploadingPhotos()
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.GetAsync($"/api/Photo/RefreshConnection");
            await httpService.CheckResponse(response);
        }
        #endregion

        #region PhotoInsertAsync
        /// <summary>
        /// Posts photo insert data and returns the PhotoInsertResult produced by the server.
        /// </summary>
        public async Task<PhotoInsertResult> PhotoInsertAsync(PhotoInsert photoInsert)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PostAsJsonAsync<PhotoInsert>("/api/Photo/Insert", photoInsert);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<PhotoInsertResult>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region PhotoAsync
        /// <summary>
        /// Fetches a photo as a stream, optionally sized by the server. No hash code is added here,
        /// unlike the geometry and document downloads.
        /// </summary>
        public async Task<Stream> PhotoAsync(string fileGuid, int tripId, int? maxwidth, int? maxheight)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();

            // Interpolating a null int? yields nothing, so an unset bound becomes an empty
            // parameter. For example, maxwidth null and maxheight 600 give
            // "maxwidth=&maxheight=600". As with the geometry download, GetStreamAsync throws on
            // failure.
            return await httpClient.GetStreamAsync($"/api/Photo/Photo?fileGuid={fileGuid}&tripId={tripId}&maxwidth={maxwidth}&maxheight={maxheight}");
        }
        #endregion  

        #region PhotoDeleteAsync
        /// <summary>
        /// Photo deletion is a POST with a body, not a DELETE by id, so the PhotoDelete DTO can
        /// carry more than one key.
        /// </summary>
        public async Task<PhotoDeleteResult> PhotoDeleteAsync(PhotoDelete photoDelete)
        {

            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PostAsJsonAsync<PhotoDelete>("/api/Photo/Delete", photoDelete);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<PhotoDeleteResult>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region PhotoGalleryUpdateAsync
        /// <summary>
        /// Updates the photo gallery but returns a save result typed on Trip. Child lists and
        /// parent links are left as deserialized.
        /// </summary>
        public async Task<SaveResultWithValidation<Trip>> PhotoGalleryUpdateAsync(PhotoGalleryUpdateDto photoGalleryUpdateDto)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<PhotoGalleryUpdateDto>("/api/Photo/UpdatePhotoGallery", photoGalleryUpdateDto);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Trip>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion

        #endregion

        #region document GenerateServicesFromDatabaseForService

        #region DocumentInsertAsync
        /// <summary>
        /// Posts document insert data and returns the server's DocumentInsertResult.
        /// </summary>
        public async Task<DocumentInsertResult> DocumentInsertAsync(DocumentInsert documentInsert)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PostAsJsonAsync<DocumentInsert>("/api/Document/Insert", documentInsert);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<DocumentInsertResult>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region DocumentAsync
        /// <summary>
        /// Streams a document. The caller owns the stream, and failures throw from GetStreamAsync
        /// rather than from CheckResponse.
        /// </summary>
        public async Task<Stream> DocumentAsync(string fileGuid, int tripId)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            // The hash input is the trip id text followed by fileGuid. For example, tripId 3 and
            // guid "abc" hash "3abc". DocumentByteAsync builds the same code, so both methods
            // request the same URL.
            var code = TextHelper.GetDeterministicHashCode(tripId.ToString() + fileGuid);
            return await httpClient.GetStreamAsync($"/api/Document/Doc?fileGuid={fileGuid}&tripId={tripId}&code={code}");
        }
        #endregion
        #region DocumentByteAsync
        /// <summary>
        /// Same request as DocumentAsync, but it reads the whole body into memory as a byte array,
        /// which suits callers that need all the bytes at once.
        /// </summary>
        public async Task<byte[]> DocumentByteAsync(string fileGuid, int tripId)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var code = TextHelper.GetDeterministicHashCode(tripId.ToString() + fileGuid);
            var response = await httpClient.GetAsync($"/api/Document/Doc?fileGuid={fileGuid}&tripId={tripId}&code={code}");
            // This method uses EnsureSuccessStatusCode instead of CheckResponse, so a failing
            // status raises HttpRequestException before any bytes are read.
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsByteArrayAsync();
        }
        #endregion
        #region DocumentDeleteAsync
        /// <summary>
        /// Deletes a document through a POST body carrying the DocumentDelete DTO, following the
        /// same pattern as PhotoDeleteAsync.
        /// </summary>
        public async Task<DocumentDeleteResult> DocumentDeleteAsync(DocumentDelete documentDelete)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PostAsJsonAsync<DocumentDelete>("/api/Document/Delete", documentDelete);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<DocumentDeleteResult>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region DocumentUpdateAsync
        /// <summary>
        /// PUTs document changes and returns the saved Document inside the validation result.
        /// </summary>
        public async Task<SaveResultWithValidation<Document>> DocumentUpdateAsync(DocumentUpdateDto documentUpdate)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<DocumentUpdateDto>("/api/Document/Update", documentUpdate);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<Document>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #endregion


        #region userSetting GenerateServicesFromDatabaseForService

        #region UserSettingGetAsync
        /// <summary>
        /// Reads the current user's settings. No id is sent, so which user applies is decided by
        /// the authorized client's credentials.
        /// </summary>
        public async Task<UserSetting> UserSettingGetAsync()
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.GetAsync("/api/UserSetting/Get");
            await httpService.CheckResponse(response);
            return await response.Content.ReadFromJsonAsync<UserSetting>() ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region UserSettingUpdateAsync
        /// <summary>
        /// Saves settings from the DTO and returns the stored UserSetting with its validation
        /// result.
        /// </summary>
        public async Task<SaveResultWithValidation<UserSetting>> UserSettingUpdateAsync(UserSettingUpdateDto userSettingUpdateDto)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<UserSettingUpdateDto>("/api/UserSetting/Update", userSettingUpdateDto);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<UserSetting>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion

        #endregion

        #region checkList GenerateServicesFromDatabaseForService

        #region CheckListInsertAsync
        /// <summary>
        /// Creates a check list and returns it as deserialized. Group and item back-references are
        /// not filled here.
        /// </summary>
        public async Task<SaveResultWithValidation<CheckList>> CheckListInsertAsync(CheckListInsertDto checkListInsertDto)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PostAsJsonAsync<CheckListInsertDto>("/api/CheckList/Insert", checkListInsertDto);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckList>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region GetCheckLists
        /// <summary>
        /// Returns one filtered page of check-list rows, posting the request body as GetTrips does
        /// for trips.
        /// </summary>
        public async Task<DataViewResult<CheckListRow>> GetCheckLists(DataViewRequestFilter<CheckListFilter> dataViewRequest)
        {
            DataViewResult<CheckListRow> result = new();
            var url = $"/api/CheckList/List";
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PostAsJsonAsync<DataViewRequestFilter<CheckListFilter>>(url, dataViewRequest);
            await httpService.CheckResponse(response);
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<DataViewResult<CheckListRow>>(await response.Content.ReadAsStringAsync());
            }
            return null;
        }
        #endregion
        #region GetCheckList
        /// <summary>
        /// Loads a full check list by id and links its groups and items back to their owners before
        /// returning it.
        /// </summary>
        public async Task<CheckList> GetCheckList(int id)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.GetAsync($"/api/CheckList/Get/{id}");
            await httpService.CheckResponse(response);
            var checkList = await response.Content.ReadFromJsonAsync<CheckList>() ?? throw new HttpResponseException("Result is null");
            this.UpdateCheckListRelations(checkList);
            return checkList;
        }
        /// <summary>
        /// Mirrors UpdateRelations for check lists: items inside a group get both CheckListGroup
        /// and CheckList, while items held directly by the list get only CheckList. All child
        /// collections must be non-null.
        /// </summary>
        private void UpdateCheckListRelations(CheckList checkList)
        {
            foreach (var checkListGroup in checkList.CheckListGroups)
            {
                checkListGroup.CheckList= checkList;
                foreach (var checkListItem in checkListGroup.CheckListItems)
                {
                    checkListItem.CheckListGroup = checkListGroup;
                    checkListItem.CheckList = checkList;
                }
            }
            // Top-level items are linked only to the list. Their CheckListGroup link is left as
            // deserialized.
            foreach (var checkListItem in checkList.CheckListItems)
            {
                checkListItem.CheckList = checkList;
            }
        }
        #endregion
        #region CheckListUpdateAsync
        /// <summary>
        /// Updates a check list and returns the server result without rebuilding group or item
        /// links.
        /// </summary>
        public async Task<SaveResultWithValidation<CheckList>> CheckListUpdateAsync(CheckListUpdateDto checkListUpdateDto)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<CheckListUpdateDto>("/api/CheckList/Update", checkListUpdateDto);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckList>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region CheckListMoveToPositionAsync
        /// <summary>
        /// Asks the server to move the check list to a new position; the returned list is not
        /// relinked.
        /// </summary>
        public async Task<SaveResultWithValidation<CheckList>> CheckListMoveToPositionAsync(CheckListMoveToPositionDto checkListMoveToPositionDto)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<CheckListMoveToPositionDto>("/api/CheckList/MoveToPosition", checkListMoveToPositionDto);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckList>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region CheckListDeleteAsync
        /// <summary>
        /// Deletes a check list by id, with the current culture name as the final path segment.
        /// </summary>
        public async Task<DeleteResultWithValidation> CheckListDeleteAsync(int id)
        {

            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            string currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            var response = await httpClient.DeleteAsync($"/api/CheckList/{id}/{currentCulture}");
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<DeleteResultWithValidation>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion

        #endregion

        #region checkListGroup GenerateServicesFromDatabaseForService

        #region CheckListGroupInsertAsync
        /// <summary>
        /// Inserts a group; the returned group has no CheckList link set by this method.
        /// </summary>
        public async Task<SaveResultWithValidation<CheckListGroup>> CheckListGroupInsertAsync(CheckListGroupInsertDto checkListGroupInsertDto)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PostAsJsonAsync<CheckListGroupInsertDto>("/api/CheckListGroup/Insert", checkListGroupInsertDto);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckListGroup>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region CheckListGroupUpdateAsync
        /// <summary>
        /// PUTs group changes and returns the group exactly as the server reports it.
        /// </summary>
        public async Task<SaveResultWithValidation<CheckListGroup>> CheckListGroupUpdateAsync(CheckListGroupUpdateDto checkListGroupUpdateDto)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<CheckListGroupUpdateDto>("/api/CheckListGroup/Update", checkListGroupUpdateDto);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckListGroup>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion       
        #region CheckListGroupMoveToPositionAsync
        /// <summary>
        /// Changes a group's position on the server; any local ordering must be updated by the
        /// caller.
        /// </summary>
        public async Task<SaveResultWithValidation<CheckListGroup>> CheckListGroupMoveToPositionAsync(CheckListGroupMoveToPositionDto checkListGroupMoveToPositionDto)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<CheckListGroupMoveToPositionDto>("/api/CheckListGroup/MoveToPosition", checkListGroupMoveToPositionDto);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckListGroup>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region CheckListGroupDeleteAsync
        /// <summary>
        /// Deletes a group by id, appending the thread's culture name as the other deletes do.
        /// </summary>
        public async Task<DeleteResultWithValidation> CheckListGroupDeleteAsync(int id)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            string currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            var response = await httpClient.DeleteAsync($"/api/CheckListGroup/{id}/{currentCulture}");
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<DeleteResultWithValidation>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion

        #endregion
        #region checkListItem GenerateServicesFromDatabaseForService

        #region CheckListItemInsertAsync
        /// <summary>
        /// Inserts an item and returns it without setting its group or list links.
        /// </summary>
        public async Task<SaveResultWithValidation<CheckListItem>> CheckListItemInsertAsync(CheckListItemInsertDto checkListItemInsertDto)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PostAsJsonAsync<CheckListItemInsertDto>("/api/CheckListItem/Insert", checkListItemInsertDto);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckListItem>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region CheckListItemUpdateAsync
        /// <summary>
        /// Updates an item's general fields, sent separately from the completion flag handled
        /// below.
        /// </summary>
        public async Task<SaveResultWithValidation<CheckListItem>> CheckListItemUpdateAsync(CheckListItemUpdateDto checkListItemUpdateDto)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<CheckListItemUpdateDto>("/api/CheckListItem/Update", checkListItemUpdateDto);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckListItem>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region CheckListItemUpdateCompletedAsync
        /// <summary>
        /// A separate route for the completed state lets a single item be marked as done without
        /// sending its other fields.
        /// </summary>
        public async Task<SaveResultWithValidation<CheckListItem>> CheckListItemUpdateCompletedAsync(CheckListItemUpdateCompletedDto checkListItemUpdateCompletedDto)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<CheckListItemUpdateCompletedDto>("/api/CheckListItem/UpdateCompleted", checkListItemUpdateCompletedDto);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckListItem>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region CheckListItemMoveToPosition
        /// <summary>
        /// Moves an item to a new position on the server and returns the item's result.
        /// </summary>
        public async Task<SaveResultWithValidation<CheckListItem>> CheckListItemMoveToPositionAsync(CheckListItemMoveToPositionDto checkListItemMoveToPositionDto)
        {
            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            var response = await httpClient.PutAsJsonAsync<CheckListItemMoveToPositionDto>("/api/CheckListItem/MoveToPosition", checkListItemMoveToPositionDto);
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<SaveResultWithValidation<CheckListItem>>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion
        #region CheckListItemDeleteAsync
        /// <summary>
        /// Deletes an item by id, passing the current culture name in the route.
        /// </summary>
        public async Task<DeleteResultWithValidation> CheckListItemDeleteAsync(int id)
        {

            var httpClient = await httpService.GetServerAuthorizedHttpClientAsync();
            string currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            var response = await httpClient.DeleteAsync($"/api/CheckListItem/{id}/{currentCulture}");
            await httpService.CheckResponse(response);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<DeleteResultWithValidation>(content) ?? throw new HttpResponseException("Result is null");
        }
        #endregion

        #endregion

        #region Other
        /// <summary>
        /// Returns whatever base address the HTTP service reports; the relative routes in this
        /// class depend on it.
        /// </summary>
        public string GetAPIBaseAddress()
        {
            return this.httpService.GetAPIBaseAddress();
        }
        #endregion


    }
}
