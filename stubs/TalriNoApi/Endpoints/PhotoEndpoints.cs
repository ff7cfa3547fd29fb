// Part of TalriNoApi, the stand-in for the unreachable TalriNo API server (see Program.cs).
using System.Security.Claims;
using TalriNo.Shared;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;

namespace TalriNoApi.Endpoints;

/// <summary>
/// /api/Photo: upload (the upload zone's multipart form, or base64 in JSON) into the trip's
/// gallery or a poi's, the image itself, delete, and the gallery's order, captions and
/// deletions. The bytes stay in memory; images are served as stored (no scaling).
/// </summary>
public static class PhotoEndpoints
{
    public static void MapPhotoEndpoints(this WebApplication app)
    {
        var photos = app.MapGroup("/api/Photo");

        // Called before the upload zone opens, so that the token handed to it is a fresh one.
        photos.MapGet("/RefreshConnection", () => Results.Ok()).RequireAuthorization();

        // The upload zone's form: file, tripGuid, poiId (0 = the trip's gallery).
        photos.MapPost("/Upload", async (HttpRequest request, ClaimsPrincipal caller, Store store) =>
        {
            if (!request.HasFormContentType) throw new Failure("No file was sent.");
            var form = await request.ReadFormAsync();
            var file = form.Files.GetFile("file") ?? form.Files.FirstOrDefault() ?? throw new Failure("No file was sent.");
            using var bytes = new MemoryStream();
            await file.CopyToAsync(bytes);
            _ = int.TryParse(form["poiId"], out var poiId);
            lock (store.Sync)
            {
                var trip = store.Trip(form["tripGuid"].ToString()) ?? throw new Failure("The trip does not exist (any more).");
                return Inserted(store, caller, trip.Id, poiId, bytes.ToArray(), file.ContentType, int.MaxValue);
            }
        }).RequireAuthorization();

        photos.MapPost("/Insert", (PhotoInsert dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var tripId = dto.PoiId is > 0 ? store.Poi(dto.PoiId.Value)?.TripId ?? 0 : dto.TripId ?? 0;
                return Inserted(store, caller, tripId, dto.PoiId ?? 0, dto.Data, null, dto.Order);
            }
        }).RequireAuthorization();

        // Anonymous (an <img> in the browser): code = hash of the trip id and file guid.
        photos.MapGet("/GetPhoto", (string? fileGuid, int tripId, string? code, Store store) =>
        {
            if (code != (tripId.ToString() + fileGuid).GetDeterministicHashCode()) return Results.NotFound();
            lock (store.Sync) return Image(store, store.Trip(tripId), fileGuid);
        });

        photos.MapGet("/Photo", (string? fileGuid, int tripId, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var trip = store.Trip(tripId);
                if (trip == null || !Store.CanRead(trip, store.RoleOf(trip, caller.UserId()))) return Results.NotFound();
                return Image(store, trip, fileGuid);
            }
        });

        photos.MapPost("/Delete", (PhotoDelete dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var (trip, gallery) = Gallery(store, caller, dto.TripId, dto.PoiId);
                var photo = gallery?.Photos.FirstOrDefault(p => p.FileGuid == dto.FileGuid)
                    ?? throw new Failure("The photo does not exist (any more).");
                Remove(store, trip, gallery, photo);
                return Api.Reply(new PhotoDeleteResult { IsDeleted = true, validationResults = [] });
            }
        }).RequireAuthorization();

        // Items come in the new order (deleted ones last): captions are set, deleted photos
        // removed, the rest re-keyed in that order; photos the list does not name follow them.
        photos.MapPut("/UpdatePhotoGallery", (PhotoGalleryUpdateDto dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var (trip, gallery) = Gallery(store, caller, dto.TripId, dto.PoiId);
                if (gallery != null)
                {
                    store.Sort(trip);
                    var photos = dto.Items.Select(item => (Item: item, Photo: gallery.Photos.FirstOrDefault(p => p.FileGuid == item.FileGuid)
                        ?? throw new Failure("A photo of the gallery does not exist (any more). Reload the page."))).ToList();
                    foreach (var (item, photo) in photos.Where(p => p.Item.ConcurrencyCheck != null))
                        Store.CheckConcurrency(photo, item.ConcurrencyCheck);
                    foreach (var (_, photo) in photos.Where(p => p.Item.IsDeleted))
                        Remove(store, trip, gallery, photo);
                    var kept = photos.Where(p => !p.Item.IsDeleted).ToList();
                    var rest = gallery.Photos.Except(kept.Select(p => p.Photo)).ToList();
                    gallery.Photos.Clear();
                    foreach (var (item, photo) in kept)
                    {
                        if (photo.Description != item.Description) Store.Touch(photo);
                        photo.Description = item.Description;
                        gallery.Photos.Add(photo);
                    }
                    foreach (var photo in rest) gallery.Photos.Add(photo);
                }
                return Api.Saved(TripEndpoints.Graph(store, trip, store.RoleOf(trip, caller.UserId())));
            }
        }).RequireAuthorization();
    }

    /// <summary>A new photo of the trip's gallery, or the poi's, at the index; the gallery is made on the first photo.</summary>
    public static Photo Add(Store store, Trip trip, Poi? poi, byte[] data, string? contentType, int index)
    {
        IObjectWithPhotoGallery owner = poi != null ? poi : (IObjectWithPhotoGallery)trip;
        if (owner.PhotoGallery == null)
        {
            owner.PhotoGallery = store.New(new PhotoGallery { Photos = new OrderingList<Photo>() });
            owner.PhotoGalleryId = owner.PhotoGallery.Id;
        }
        var photo = store.New(new Photo
        {
            PhotoGalleryId = owner.PhotoGallery.Id,
            PhotoGallery = owner.PhotoGallery,
            ContentType = ImageType(data) ?? (string.IsNullOrEmpty(contentType) ? "application/octet-stream" : contentType),
        });
        photo.RelativeFileName = trip.Guid + "/" + photo.FileGuid;
        store.Files[photo.FileGuid] = data;
        Store.Move(owner.PhotoGallery.Photos, photo, index);
        return photo;
    }

    private static IResult Inserted(Store store, ClaimsPrincipal caller, int tripId, int poiId, byte[]? data, string? contentType, int index)
    {
        var trip = store.EditableTrip(tripId, caller.UserId());
        var poi = poiId == 0 ? null : trip.Pois.FirstOrDefault(p => p.Id == poiId) ?? throw new Failure("The place does not exist (any more).");
        if (data == null || data.Length == 0) throw new Failure("The file is empty.");
        var photo = Add(store, trip, poi, data, contentType, index);
        return Api.Reply(new PhotoInsertResult { Id = photo.Id, photo = photo, ConcurrencyCheck = photo.ConcurrencyCheck!, validationResults = [] });
    }

    /// <summary>The editable trip and the gallery of the poi (when given) or of the trip; the gallery may not exist yet.</summary>
    private static (Trip Trip, PhotoGallery? Gallery) Gallery(Store store, ClaimsPrincipal caller, int? tripId, int? poiId)
    {
        if (poiId is > 0)
        {
            var poi = store.Poi(poiId.Value) ?? throw new Failure("The place does not exist (any more).");
            return (store.EditableTrip(poi.TripId, caller.UserId()), poi.PhotoGallery);
        }
        var trip = store.EditableTrip(tripId ?? 0, caller.UserId());
        return (trip, trip.PhotoGallery);
    }

    private static void Remove(Store store, Trip trip, PhotoGallery gallery, Photo photo)
    {
        gallery.Photos.Remove(photo);
        store.Files.Remove(photo.FileGuid);
        if (trip.MainPhotoGuid == photo.FileGuid) trip.MainPhotoGuid = null;
    }

    private static IResult Image(Store store, Trip? trip, string? fileGuid)
    {
        var photo = trip == null ? null : Store.Photos(trip).FirstOrDefault(p => p.FileGuid == fileGuid);
        return photo != null && store.Files.TryGetValue(photo.FileGuid, out var data)
            ? Results.File(data, photo.ContentType)
            : Results.NotFound();
    }

    /// <summary>The image type by the file's first bytes, or null.</summary>
    private static string? ImageType(byte[] data)
    {
        static bool Starts(byte[] data, int at, params byte[] magic) => data.Length >= at + magic.Length && data.AsSpan(at, magic.Length).SequenceEqual(magic);
        if (Starts(data, 0, 0xFF, 0xD8, 0xFF)) return "image/jpeg";
        if (Starts(data, 0, 0x89, (byte)'P', (byte)'N', (byte)'G')) return "image/png";
        if (Starts(data, 0, (byte)'G', (byte)'I', (byte)'F', (byte)'8')) return "image/gif";
        if (Starts(data, 0, (byte)'R', (byte)'I', (byte)'F', (byte)'F') && Starts(data, 8, (byte)'W', (byte)'E', (byte)'B', (byte)'P')) return "image/webp";
        if (Starts(data, 0, (byte)'B', (byte)'M')) return "image/bmp";
        return null;
    }
}
