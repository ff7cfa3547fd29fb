/*
 * Renders one trip comment as a card inside a LoadingBox: its title, a ResponsiveMenu with edit
 * and delete entries, and its description through PlainText. Next to the card it places a
 * ConfirmDialog and a Comment_Edit component and keeps references to both. The menu handlers use
 * those references for the same Comment: editing hands the comment to Comment_Edit.ShowModal, and
 * deleting asks for confirmation and then calls CurrentTripService.DeleteComment. The references
 * are filled in only when the render tree is applied, so the handlers depend on the component
 * having rendered once.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Xml.Serialization;
using TalriNo.Shared;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Components.ResponsiveMenu;
using TalriNo.SharedUI.Resources;
using static System.Net.Mime.MediaTypeNames;

namespace TalriNo.SharedUI.Pages.Trips.Components
{
    public class Comment_Item : TalriNo.SharedUI.Pages.Base.JSComponentBaseWithService
    {
        /// <summary>
        /// Comment must be set before the first render, because BuildRenderTree reads its Id,
        /// Title, BlazorKey and Description directly.
        /// </summary>
        [Parameter] public Comment? Comment { get; set; }
        [Parameter] public bool Edit { get; set; } = false;
        LoadingBox loadingBox { get; set; }
        BlazorBootstrap.ConfirmDialog confirmDialog;
        Comment_Edit editComment;


        [Inject] TalriNo.SharedUI.Services.iClientService ClientService { get; set; }

        /// <summary>
        /// Sequence numbers are fixed per source position, as Blazor's diff requires. The
        /// conditional drag handle keeps its own number 13, so the elements after it still match
        /// between renders whether or not it is emitted.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LoadingBox>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(2, "div");
                content.AddAttribute(3, "class", "row ");
                // The element id is built from the comment's Id, so Id 42 gives "comment-42",
                // which gives each comment its own anchor in the page.
                content.AddAttribute(4, "id", "comment-" + Comment.Id.ToString());
                content.OpenElement(5, "div");
                content.AddAttribute(6, "class", "col");
                content.OpenElement(7, "div");
                content.AddAttribute(8, "class", "card mb-1 ");
                content.OpenElement(9, "div");
                content.AddAttribute(10, "class", "card-body py-1 px-2");
                content.OpenElement(11, "div");
                content.AddAttribute(12, "class", "row align-items-center mx-0");
                // The grip icon is added only for users who may edit the trip. It carries no event
                // handler of its own here.
                if (CurrentTripService.UserCanEditTrip())
                {
                    content.AddMarkupContent(13, "<div class=\"col-auto ps-0 pe-2\"><i class=\"fa-solid fa-grip-vertical dragdropicon text-secondary opacity-75\" style=\"cursor: pointer;\"></i></div>");
                }
                content.OpenElement(14, "div");
                content.AddAttribute(15, "class", "col");
                content.OpenElement(16, "div");
                content.AddAttribute(17, "class", "row");
                content.OpenElement(18, "div");
                content.AddAttribute(19, "class", "col d-flex justify-content-between align-items-center py-0 pe-3 ps-0 ");
                content.OpenElement(20, "h5");
                content.AddAttribute(21, "class", "mb-0");
                content.AddContent(22, Comment.Title);
                content.CloseElement();
                content.AddMarkupContent(23, "\r\n                                    ");
                content.OpenComponent<ResponsiveMenu>(24);
                // Both menu items below are always added. Whether they are offered is left to
                // ResponsiveMenu through this permission flag.
                content.AddComponentParameter(25, "HasEditPermission", CurrentTripService.UserCanEditTrip());
                content.AddAttribute(26, "ChildContent", (RenderFragment)(menu =>
                {
                    menu.OpenComponent<ResponsiveMenuItem>(27);
                    menu.AddComponentParameter(28, "Icon", "fa-solid fa-edit");
                    menu.AddComponentParameter(29, "Text", UI.Trip_CommentItem_Edit);
                    // Creating the callback with this as receiver makes Blazor re-render this
                    // component after EditComment finishes.
                    menu.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create(this, EditComment));
                    menu.AddComponentParameter(31, "ShowInMainMenu", true);
                    menu.AddComponentParameter(32, "HideTextInMainMenu", true);
                    menu.CloseComponent();
                    menu.AddMarkupContent(33, "\r\n\r\n\r\n\r\n                                        \r\n                                        ");
                    menu.OpenComponent<ResponsiveMenuItem>(34);
                    menu.AddComponentParameter(35, "Icon", "fa-solid fa-trash");
                    menu.AddComponentParameter(36, "Text", UI.Trip_CommentItem_Delete);
                    menu.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create(this, DeleteComment));
                    menu.CloseComponent();
                }));
                // Keying the menu with the comment's BlazorKey lets the diff keep the menu
                // instance tied to this comment instead of reusing it by position.
                content.SetKey(Comment.BlazorKey);
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(38, "\r\n\r\n\r\n                            ");
                content.OpenElement(39, "div");
                content.AddAttribute(40, "class", "row  pb-2");
                content.OpenElement(41, "div");
                content.AddAttribute(42, "class", "col ps-0");
                content.OpenElement(43, "p");
                content.AddAttribute(44, "class", "card-text");
                content.OpenComponent<PlainText>(45);
                content.AddComponentParameter(46, "text", Comment.Description);
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
            }));
            // The capture runs when the tree is applied, so loadingBox stays null until the first
            // render has completed.
            builder.AddComponentReferenceCapture(47, value => loadingBox = (LoadingBox)value);
            builder.CloseComponent();
            builder.AddMarkupContent(48, "\r\n\r\n\r\n");
            builder.OpenComponent<BlazorBootstrap.ConfirmDialog>(49);
            builder.AddComponentReferenceCapture(50, value => confirmDialog = (BlazorBootstrap.ConfirmDialog)value);
            builder.CloseComponent();
            builder.AddMarkupContent(51, "\r\n");
            // Comment_Edit is rendered without parameters; the comment to edit is handed over at
            // call time through ShowModal.
            builder.OpenComponent<Comment_Edit>(52);
            builder.AddComponentReferenceCapture(55, value => editComment = (Comment_Edit)value);
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }



        protected override async ValueTask DisposeAsyncCore(bool disposing)
        {
            await base.DisposeAsyncCore(disposing);
        }


        /// <summary>
        /// Shows the confirm dialog with Delete and Cancel buttons and formats the comment's title
        /// into the message. DeleteComment on the trip service runs only when ShowAsync returns
        /// true, so choosing Cancel leaves the comment untouched.
        /// </summary>
        async Task DeleteComment()
        {
            var options = new BlazorBootstrap.ConfirmDialogOptions { YesButtonText = UI._Delete, NoButtonText = UI._Cancel, IsVerticallyCentered = true };
            var confirmation = await confirmDialog.ShowAsync(
                title: UI.Trip_Poiitem_ConfirmDelete_Title, message1: string.Format(UI.Trip_Poiitem_ConfirmDelete_Message, Comment.Title), 
                    confirmDialogOptions: options);

            if (confirmation)
            {
                await CurrentTripService.DeleteComment(Comment);
            }
        }

        /// <summary>
        /// Opens the edit dialog for this item's Comment. The captured editComment reference must
        /// already exist, which holds once the component has rendered.
        /// </summary>
        async Task EditComment()
        {
            await editComment.ShowModal(Comment);
        }

    }
}
