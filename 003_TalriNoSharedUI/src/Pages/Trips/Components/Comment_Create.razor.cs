/*
 * Shows a modal dialog for writing a new comment on a trip and sends it through
 * CurrentTripService. ShowModal builds a fresh CommentInsertDto for the given trip and opens the
 * modal. The render tree binds the title, the description and, for a user who owns the trip, the
 * public flag to that DTO. The footer's submit button triggers the form's valid submit, which runs
 * Create to insert the comment and, when that works, close the modal and reload the trip.
 * BeforeExitHandler answers false while the modal is open.
 */
using System.Linq.Expressions;
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Trips.Components;

public class Comment_Create : ProtectCloseComponentBase
{
    /// <summary>
    /// Set by ShowModal to the trip passed in; the insert itself uses only the trip's Id, which is
    /// copied into ci.
    /// </summary>
    private Trip currentTrip { get; set; }
    /// <summary>
    /// The form's model. Each ShowModal call replaces it with a new DTO that carries the trip Id,
    /// so text typed before a cancel does not reappear on the next opening.
    /// </summary>
    private CommentInsertDto ci { get; set; }
    /// <summary>
    /// Filled by the reference capture at the end of BuildRenderTree, so it is null until the modal
    /// has rendered once; ShowModal, Create and BeforeExitHandler all depend on that first render.
    /// </summary>
    private DefaultModal modal;
    private LoadingBox loadingBox;

    [Parameter]
    public EventCallback<Comment> ReturnSelectedComment { get; set; }

    #region layout

    /// <summary>
    /// Builds by hand the tree that a Razor template would produce: a large DefaultModal whose body
    /// is a LoadingBox around the form and whose footer holds the buttons. Each sequence number is
    /// fixed for its call site so Blazor's diff can match frames between renders; keep them
    /// constant when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DefaultModal>(0);
        builder.AddComponentParameter(1, "Title", UI.Comment_Create_Title);
        builder.AddComponentParameter(2, "Size", ModalSize.Large);
        builder.AddComponentParameter(3, "BodyTemplate", (RenderFragment)(body =>
        {
            body.OpenComponent<LoadingBox>(4);
            body.AddComponentParameter(5, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<EditForm>(6);
                content.AddComponentParameter(7, "Model", ci);
                // Create runs only after the DataAnnotationsValidator below passes; an invalid
                // form shows its messages in the ValidationSummary instead.
                content.AddComponentParameter(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Create));
                // This id lets the footer's submit button, which sits outside the form, submit it
                // through its form attribute.
                content.AddComponentParameter(9, "id", "insertCommentForm");
                content.AddComponentParameter(10, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(11);
                    form.CloseComponent();
                    form.AddMarkupContent(12, "\r\n                ");

                    form.OpenElement(13, "div");
                    form.AddAttribute(14, "class", "mb-3");
                    form.OpenComponent<InputText>(15);
                    form.AddComponentParameter(16, "id", "title");
                    form.AddComponentParameter(17, "placeholder", UI.Comment_Create_TitleProp);
                    form.AddComponentParameter(18, "class", "form-control card-title");
                    form.AddComponentParameter(19, "Value", ci.Title);
                    // ValueChanged writes each edit straight into ci. ValueExpression tells
                    // validation which property the field belongs to, so messages are matched to
                    // it.
                    form.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ci.Title = value));
                    form.AddComponentParameter(21, "ValueExpression", (Expression<Func<string>>)(() => ci.Title));
                    form.CloseComponent();
                    form.CloseElement();
                    form.AddMarkupContent(22, "\r\n                ");

                    form.OpenElement(23, "div");
                    form.AddAttribute(24, "class", "mb-3");
                    form.OpenComponent<InputTextArea>(25);
                    form.AddComponentParameter(26, "id", "description");
                    form.AddComponentParameter(27, "placeholder", UI.Comment_Create_Description);
                    form.AddComponentParameter(28, "class", "form-control");
                    form.AddComponentParameter(29, "rows", "5");
                    form.AddComponentParameter(30, "Value", ci.Description);
                    form.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ci.Description = value));
                    form.AddComponentParameter(32, "ValueExpression", (Expression<Func<string>>)(() => ci.Description));
                    form.CloseComponent();
                    form.CloseElement();

                    // The public checkbox is rendered only for the trip's owner; for anyone else
                    // Create forces IsPublic to true.
                    if (CurrentTripService.UserOwnTrip())
                    {
                        form.OpenElement(33, "div");
                        form.AddAttribute(34, "class", "form-check mb-3");
                        form.OpenComponent<InputCheckbox>(35);
                        form.AddComponentParameter(36, "class", "form-check-input");
                        form.AddComponentParameter(37, "id", "isPublic");
                        form.AddComponentParameter(38, "placeholder", "Is public");
                        form.AddComponentParameter(39, "Value", ci.IsPublic);
                        form.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ci.IsPublic = value));
                        form.AddComponentParameter(41, "ValueExpression", (Expression<Func<bool>>)(() => ci.IsPublic));
                        form.CloseComponent();
                        form.AddMarkupContent(42, "\r\n                        ");
                        form.OpenElement(43, "label");
                        form.AddAttribute(44, "class", "form-check-label");
                        form.AddAttribute(45, "for", "isPublic");
                        form.AddContent(46, UI.DocumentEdit_IsPublic);
                        form.CloseElement();
                        form.CloseElement();
                    }

                    form.OpenComponent<ValidationSummary>(47);
                    form.CloseComponent();
                }));
                content.CloseComponent();
            }));
            // Captures the LoadingBox instance so Create can start and stop it.
            body.AddComponentReferenceCapture(48, value => loadingBox = (LoadingBox)value);
            body.CloseComponent();
        }));
        builder.AddComponentParameter(49, "FooterTemplate", (RenderFragment)(footer =>
        {
            footer.OpenElement(50, "button");
            footer.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            footer.AddAttribute(52, "class", "btn btn-secondary me-2");
            footer.AddContent(53, UI._Cancel);
            footer.CloseElement();
            footer.AddMarkupContent(54, "\r\n        ");
            footer.OpenElement(55, "button");
            footer.AddAttribute(56, "type", "submit");
            footer.AddAttribute(57, "class", "btn btn-primary");
            // Ties this footer button to insertCommentForm, so a click submits that form and
            // passes through validation before Create.
            footer.AddAttribute(58, "form", "insertCommentForm");
            footer.AddContent(59, UI._Submit);
            footer.CloseElement();
        }));
        builder.AddComponentReferenceCapture(60, value => modal = (DefaultModal)value);
        builder.CloseComponent();
    }
    #endregion

    #region public methods

    /// <summary>
    /// ShowModal must run before the modal is shown because the form reads ci. For example, a trip
    /// with Id 7 yields a DTO with TripId 7, so the new comment is tied to that trip.
    /// </summary>
    public async Task ShowModal(Trip trip)
    {
        currentTrip = trip;
        ci = new CommentInsertDto
        {
            TripId = trip.Id
        };
        await modal.ShowAsync();
    }

    public async Task Create()
    {
        // Covers the form during the insert; it is stopped at the end whether or not the insert
        // returned a comment.
        loadingBox.Start();

        // Matches the render rule: a non-owner never sees the checkbox, so the comment is made
        // public.
        if (CurrentTripService.UserOwnTrip() == false)
        {
            ci.IsPublic = true;
        }

        var comm = await CurrentTripService.InsertComment(ci);

        // On a null result the modal stays open and ci keeps the typed text.
        if (comm != null)
        {
            TripUIParams param = new()
            {
                tripTabIndex = enmTripTabIndex.Other
            };

            // Hides the modal, waits 300 ms, and only then reloads the trip with the Other tab
            // selected.
            await modal.HideAsync();
            await Task.Delay(300);

            await CurrentTripService.ReloadTrip(param);
        }

        loadingBox.Stop();
    }

    /// <summary>
    /// Closes the dialog without sending anything; ci is kept until the next ShowModal replaces it.
    /// </summary>
    private async Task Cancel()
    {
        await modal.HideAsync();
    }

    /// <summary>
    /// While the modal is visible, this shows the base class's default exit notice and answers
    /// false; once the modal is hidden it answers true.
    /// </summary>
    protected override async Task<bool> BeforeExitHandler()
    {
        if (modal.IsModalVisible == true)
        {
            ShowDefaultExitNotification();
            return false;
        }
        return true;
    }
    #endregion
}
