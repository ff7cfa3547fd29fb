// Part of TalriNoApi, the stand-in for the unreachable TalriNo API server (see Program.cs).
using System.Security.Claims;
using TalriNo.Shared;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;

namespace TalriNoApi.Endpoints;

/// <summary>
/// /api/Document: a trip's documents (base64 in JSON on insert, bytes kept in memory): insert,
/// download, update, delete. Those who may not edit the trip see and download only the public
/// ones; documents added by others than the owner are public, as the client's edit form keeps them.
/// </summary>
public static class DocumentEndpoints
{
    public static void MapDocumentEndpoints(this WebApplication app)
    {
        var documents = app.MapGroup("/api/Document");

        documents.MapPost("/Insert", (DocumentInsert dto, ClaimsPrincipal caller, Store store) =>
        {
            Api.Validate(dto);
            if (dto.Data == null || dto.Data.Length == 0) throw new Failure("The file is empty.");
            lock (store.Sync)
            {
                var trip = store.EditableTrip(dto.TripId, caller.UserId());
                if (trip.DocumentBinder == null)
                {
                    trip.DocumentBinder = store.New(new DocumentBinder { Documents = new OrderingList<Document>() });
                    trip.DocumentBinderId = trip.DocumentBinder.Id;
                }
                var document = store.New(new Document
                {
                    DocumentBinderId = trip.DocumentBinder.Id,
                    DocumentBinder = trip.DocumentBinder,
                    Name = dto.FileName,
                    FileName = dto.FileName,
                    MimeType = string.IsNullOrEmpty(dto.ContentType) ? "application/octet-stream" : dto.ContentType,
                    IsPublic = store.RoleOf(trip, caller.UserId()) != enmPermissionRole.prOwner,
                });
                document.RelativeFileName = trip.Guid + "/" + document.FileGuid;
                store.Files[document.FileGuid] = dto.Data;
                Store.Move(trip.DocumentBinder.Documents, document, dto.Order);
                return Api.Reply(new DocumentInsertResult { document = document, validationResults = [] });
            }
        }).RequireAuthorization();

        // code = hash of the trip id and file guid, as the client builds it.
        documents.MapGet("/Doc", (string? fileGuid, int tripId, string? code, ClaimsPrincipal caller, Store store) =>
        {
            if (code != (tripId.ToString() + fileGuid).GetDeterministicHashCode()) return Results.NotFound();
            lock (store.Sync)
            {
                var trip = store.Trip(tripId);
                var document = trip == null ? null : Store.Document(trip, d => d.FileGuid == fileGuid);
                if (document == null || !store.Files.TryGetValue(document.FileGuid, out var data)
                    || (!document.IsPublic && !Store.CanEdit(store.RoleOf(trip!, caller.UserId()))))
                    return Results.NotFound();
                return Results.File(data, document.MimeType, document.FileName);
            }
        });

        documents.MapPost("/Delete", (DocumentDelete dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var trip = store.EditableTrip(dto.TripId, caller.UserId());
                var document = Store.Document(trip, d => d.FileGuid == dto.FileGuid) ?? throw new Failure("The document does not exist (any more).");
                trip.DocumentBinder!.Documents.Remove(document);
                store.Files.Remove(document.FileGuid);
                return Api.Reply(new DocumentDeleteResult { IsDeleted = true, validationResults = [] });
            }
        }).RequireAuthorization();

        documents.MapPut("/Update", (DocumentUpdateDto dto, ClaimsPrincipal caller, Store store) =>
        {
            Api.Validate(dto);
            lock (store.Sync)
            {
                var trip = store.EditableTrip(dto.TripId, caller.UserId());
                var document = Store.Document(trip, d => d.Id == dto.Id) ?? throw new Failure("The document does not exist (any more).");
                Store.CheckConcurrency(document, dto.ConcurrencyCheck);
                document.Name = dto.Name;
                document.IsPublic = dto.IsPublic;
                Store.Touch(document);
                return Api.Saved(document);
            }
        }).RequireAuthorization();
    }
}
