// Part of TalriNoApi, the stand-in for the unreachable TalriNo API server (see Program.cs).
using System.Security.Claims;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;

namespace TalriNoApi.Endpoints;

/// <summary>/api/Comment: append, update, move to an index, delete.</summary>
public static class CommentEndpoints
{
    public static void MapCommentEndpoints(this WebApplication app)
    {
        var comments = app.MapGroup("/api/Comment").RequireAuthorization();

        comments.MapPost("/Insert", (CommentInsertDto dto, ClaimsPrincipal caller, Store store) =>
        {
            Api.Validate(dto);
            lock (store.Sync)
            {
                var trip = store.EditableTrip(dto.TripId, caller.UserId());
                var comment = store.New(new Comment
                {
                    TripId = trip.Id,
                    Trip = trip,
                    Title = dto.Title,
                    Description = dto.Description,
                    IsPublic = dto.IsPublic,
                });
                Store.Move(trip.Comments, comment, trip.Comments.Count);
                return Api.Saved(comment);
            }
        });

        comments.MapPut("/Update", (CommentUpdateDto dto, ClaimsPrincipal caller, Store store) =>
        {
            Api.Validate(dto);
            lock (store.Sync)
            {
                var comment = store.Comment(dto.Id) ?? throw new Failure("The comment does not exist (any more).");
                store.EditableTrip(comment.TripId, caller.UserId());
                Store.CheckConcurrency(comment, dto.ConcurrencyCheck);
                comment.Title = dto.Title;
                comment.Description = dto.Description;
                comment.IsPublic = dto.IsPublic;
                Store.Touch(comment);
                return Api.Saved(comment);
            }
        });

        comments.MapPut("/MoveToPosition", (CommentMoveToPositionDto dto, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var comment = store.Comment(dto.Id) ?? throw new Failure("The comment does not exist (any more).");
                var trip = store.EditableTrip(comment.TripId, caller.UserId());
                Store.CheckConcurrency(comment, dto.ConcurrencyCheck);
                Store.Move(trip.Comments, comment, dto.Order);
                Store.Touch(comment);
                return Api.Saved(comment);
            }
        });

        comments.MapDelete("/{id:int}/{culture?}", (int id, ClaimsPrincipal caller, Store store) =>
        {
            lock (store.Sync)
            {
                var comment = store.Comment(id) ?? throw new Failure("The comment does not exist (any more).");
                var trip = store.EditableTrip(comment.TripId, caller.UserId());
                trip.Comments.Remove(comment);
                return Api.Deleted();
            }
        });
    }
}
