/*
 * Shows a trip's comments in a collapsible section with an "add comment" menu item. The section
 * holds either a drag-sortable list of Comment_Item components or a "no comments" message. A
 * Comment_Create component is rendered in every case, and AddComment opens its modal. The
 * component re-renders whenever CurrentTripService raises TripReloaded, subscribing in
 * OnInitialized and unsubscribing on dispose. Captured item references are kept one per comment
 * id. editCommentId decides which item renders in edit mode on the next render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using System.Threading.Tasks;
using System;
using TalriNo.SharedUI.Services;
using TalriNo.SharedUI.Components.ResponsiveMenu;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Resources;
using System.Linq;
using TalriNo.Shared.Models;
using BlazorBootstrap;
using TalriNo.SharedUI.Pages.Base;
using System.Collections.Generic;
using TalriNo.Shared;

namespace TalriNo.SharedUI.Pages.Trips.Components;

public class Trip_Comments : JSComponentBase
{
    /// <summary>
    /// Assigned through the reference capture on the section.
    /// </summary>
    private CollapsibleSection collapsibleSection = default!;

    /// <summary>
    /// Holds the latest captured Comment_Item instance for each comment id, filled only through the
    /// commentItem setter.
    /// </summary>
    List<Comment_Item> commentItems = [];

    /// <summary>
    /// This property can only be set. Each reference capture in the item template appends to
    /// commentItems in place of an earlier item of the same comment.
    /// </summary>
    private Comment_Item commentItem { set { commentItems.RemoveAll(c => c.Comment.Id == value.Comment.Id); commentItems.Add(value); } }

    /// <summary>
    /// Does a linear search by comment id and throws if no captured item has that id, for example
    /// before the list has rendered.
    /// </summary>
    private Comment_Item GetCommentItemByCommentId(int commentId)
    {
        return commentItems.Where(p => p.Comment.Id == commentId).FirstOrDefault() ?? throw new Exception("CommentItem does not exists.");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The section shows for editors, or when the trip has a comment list, even an empty one.
        // For a non-editor whose trip has null Comments, only Comment_Create is rendered.
        if (CurrentTripService.UserCanEditTrip() || (CurrentTripService.Trip != null && CurrentTripService.Trip.Comments != null))
        {
            builder.OpenComponent<CollapsibleSection>(0);
            builder.AddComponentParameter(1, "Title", UI.CommentsInTrip_Title);
            // The section starts collapsed when there are no comments to show.
            builder.AddComponentParameter(2, "IsCollapsed", !HasAnyComments);
            builder.AddAttribute(3, "ResponsiveMenuContent", (RenderFragment)(menuBuilder =>
            {
                menuBuilder.OpenComponent<ResponsiveMenu>(4);
                menuBuilder.AddComponentParameter(5, "HasEditPermission", CurrentTripService.UserCanEditTrip());
                menuBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<ResponsiveMenuItem>(7);
                    itemBuilder.AddComponentParameter(8, "Icon", "fa-solid fa-comment");
                    itemBuilder.AddComponentParameter(9, "Text", UI.CommentsInTrip_AddComment);
                    // Creating the callback with this as receiver makes this component re-render
                    // after AddComment completes.
                    itemBuilder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create(this, AddComment));
                    itemBuilder.AddComponentParameter(11, "ShowInMainMenu", true);
                    itemBuilder.CloseComponent();
                }));
                menuBuilder.CloseComponent();
            }));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                if (HasAnyComments)
                {
                    contentBuilder.OpenElement(13, "div");
                    contentBuilder.OpenElement(14, "div");
                    contentBuilder.AddAttribute(15, "class", "not-route");

                    contentBuilder.OpenComponent<SortableList<Comment>>(16);
                    // HasAnyComments was true, so Trip and Comments are both non-null here.
                    contentBuilder.AddComponentParameter(17, "Data", CurrentTripService.Trip!.Comments);
                    // Only elements matching .dragdropicon can start a drag.
                    contentBuilder.AddComponentParameter(18, "Handle", ".dragdropicon");
                    contentBuilder.AddComponentParameter(19, "OnUpdate", EventCallback.Factory.Create<SortableListEventArgs>(this, OnCommentSortChange));
                    contentBuilder.AddComponentParameter(20, "Class", "sortlist");
                    contentBuilder.AddComponentParameter(21, "ItemTemplate", (RenderFragment<Comment>)(context => itemBuilder =>
                    {
                        itemBuilder.OpenComponent<Comment_Item>(22);
                        itemBuilder.AddComponentParameter(23, "Comment", context);
                        // Only the comment whose id equals editCommentId gets Edit true. A null
                        // editCommentId matches none.
                        itemBuilder.AddComponentParameter(24, "Edit", context.Id == editCommentId);
                        // Fires on every render of the item. The setter replaces any earlier
                        // instance for the same comment.
                        itemBuilder.AddComponentReferenceCapture(26, value => commentItem = (Comment_Item)value);
                        itemBuilder.CloseComponent();
                    }));
                    contentBuilder.CloseComponent();

                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();
                    // Skips the no-comments message below.
                    return;
                }

                contentBuilder.OpenElement(27, "div");
                contentBuilder.AddAttribute(28, "class", "nocontent-info");
                contentBuilder.AddContent(29, UI.CommentsInTrip_NoComments);
                contentBuilder.CloseElement();
            }));
            builder.AddComponentReferenceCapture(30, value => collapsibleSection = (CollapsibleSection)value);
            builder.CloseComponent();
        }

        // Rendered outside the permission check, so AddComment always has a component to call.
        builder.OpenComponent<Comment_Create>(31);
        builder.AddComponentReferenceCapture(32, value => comment_Create = (Comment_Create)value);
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The service holds this handler until DisposeAsyncCore removes it.
        this.CurrentTripService.TripReloaded += this.OnReloadTrip;
    }

    void OnReloadTrip()
    {
        StateHasChanged();
    }

    protected override async ValueTask DisposeAsyncCore(bool disposing)
    {
        if (disposing)
        {
            // Unsubscribes only on a disposing call, matching the subscription made in
            // OnInitialized.
            this.CurrentTripService.TripReloaded -= this.OnReloadTrip;
        }
        await base.DisposeAsyncCore(disposing);
    }

    private async Task AddComment()
    {
        // Assumes a trip is loaded, then hands it to the modal.
        await comment_Create.ShowModal(CurrentTripService.Trip!);
    }

    Comment_Create comment_Create = default!;

    /// <summary>
    /// Null means no comment is being edited.
    /// </summary>
    int? editCommentId = null;

    /// <summary>
    /// Only stores the id and triggers no render itself. The Edit flags change on the next render.
    /// </summary>
    public async Task SetCommentEdit(int id)
    {
        editCommentId = id;
    }

    private async Task OnCommentSortChange(SortableListEventArgs args)
    {
        Console.WriteLine(args.OldIndex);
        // The old index is read against the list before the move. Dragging the third comment to
        // the top gives Comments[2], then MoveComment(c, 0).
        var c = CurrentTripService.Trip!.Comments[args.OldIndex];
        await CurrentTripService.MoveComment(c, args.NewIndex);
    }

    /// <summary>
    /// Decides the initial collapse state and whether the sortable list or the no-comments message
    /// is rendered.
    /// </summary>
    private bool HasAnyComments
    {
        get
        {
            // No trip, no comment list or an empty one gives false.
            return CurrentTripService.Trip?.Comments?.Any() == true;
        }
    }
}
