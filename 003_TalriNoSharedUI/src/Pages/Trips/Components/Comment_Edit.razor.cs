/*
 * Shows a modal dialog for editing an existing comment and saves the change through
 * CurrentTripService. ShowModal builds a CommentUpdateDto from the given comment and opens the
 * modal. The render tree binds the title, the description and, for a trip owner, the public flag
 * to that DTO. Submitting the form runs Update, which closes the modal only when the service
 * reports success. BeforeExitHandler answers false while the modal is open.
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

namespace TalriNo.SharedUI.Pages.Trips.Components;

public class Comment_Edit : ProtectCloseComponentBase
{
    private Comment Comment { get; set; }
    /// <summary>
    /// The form's model, rebuilt from the comment on every ShowModal call; the form edits this DTO,
    /// not the Comment object.
    /// </summary>
    private CommentUpdateDto cu { get; set; }
    /// <summary>
    /// Assigned by the reference capture at the end of BuildRenderTree, so it can be used only
    /// after the first render.
    /// </summary>
    private DefaultModal modal;
    private LoadingBox loadingBox;

    #region layout

    /// <summary>
    /// Uses the same layout as the create dialog, with two differences: there is no Size parameter,
    /// so the modal keeps DefaultModal's own size, and the form id is editCommentForm. Each
    /// sequence number must stay constant for its call site so the diff can match frames between
    /// renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DefaultModal>(0);
        builder.AddComponentParameter(1, "Title", UI.EditComment_Title);
        builder.AddComponentParameter(2, "BodyTemplate", (RenderFragment)(body =>
        {
            body.OpenComponent<LoadingBox>(3);
            body.AddComponentParameter(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<EditForm>(5);
                content.AddComponentParameter(6, "Model", cu);
                // Update runs only after the DataAnnotationsValidator passes; failures are listed
                // in the ValidationSummary at the end of the form.
                content.AddComponentParameter(7, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Update));
                content.AddComponentParameter(8, "id", "editCommentForm");
                content.AddComponentParameter(9, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(10);
                    form.CloseComponent();
                    form.AddMarkupContent(11, "\r\n\r\n                ");

                    form.OpenElement(12, "div");
                    form.AddAttribute(13, "class", "mb-3");
                    form.OpenComponent<InputText>(14);
                    form.AddComponentParameter(15, "id", "title");
                    form.AddComponentParameter(16, "placeholder", UI.Comment_Create_TitleProp);
                    form.AddComponentParameter(17, "class", "form-control card-title");
                    form.AddComponentParameter(18, "Value", cu.Title);
                    // Each edit is written straight into cu. ValueExpression names the bound
                    // property so validation messages are tied to this field.
                    form.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<string>(this, value => cu.Title = value));
                    form.AddComponentParameter(20, "ValueExpression", (Expression<Func<string>>)(() => cu.Title));
                    form.CloseComponent();
                    form.CloseElement();
                    form.AddMarkupContent(21, "\r\n                ");

                    form.OpenElement(22, "div");
                    form.AddAttribute(23, "class", "mb-3");
                    form.OpenComponent<InputTextArea>(24);
                    form.AddComponentParameter(25, "id", "description");
                    form.AddComponentParameter(26, "placeholder", UI.Comment_Create_Description);
                    form.AddComponentParameter(27, "class", "form-control");
                    form.AddComponentParameter(28, "rows", "5");
                    form.AddComponentParameter(29, "Value", cu.Description);
                    form.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => cu.Description = value));
                    form.AddComponentParameter(31, "ValueExpression", (Expression<Func<string>>)(() => cu.Description));
                    form.CloseComponent();
                    form.CloseElement();

                    // Only a trip owner sees the public checkbox. Update sets IsPublic to true for
                    // anyone else, so an edit by a non-owner always leaves the comment public.
                    if (CurrentTripService.UserOwnTrip())
                    {
                        form.OpenElement(32, "div");
                        form.AddAttribute(33, "class", "form-check mb-3");
                        form.OpenComponent<InputCheckbox>(34);
                        form.AddComponentParameter(35, "class", "form-check-input");
                        form.AddComponentParameter(36, "id", "isPublic");
                        form.AddComponentParameter(37, "placeholder", "Is public");
                        form.AddComponentParameter(38, "Value", cu.IsPublic);
                        form.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => cu.IsPublic = value));
                        form.AddComponentParameter(40, "ValueExpression", (Expression<Func<bool>>)(() => cu.IsPublic));
                        form.CloseComponent();
                        form.AddMarkupContent(41, "\r\n                        ");
                        form.OpenElement(42, "label");
                        form.AddAttribute(43, "class", "form-check-label");
                        form.AddAttribute(44, "for", "isPublic");
                        form.AddContent(45, UI.DocumentEdit_IsPublic);
                        form.CloseElement();
                        form.CloseElement();
                    }

                    form.OpenComponent<ValidationSummary>(46);
                    form.CloseComponent();
                }));
                content.CloseComponent();
            }));
            // Captures the LoadingBox so Update can start and stop it.
            body.AddComponentReferenceCapture(47, value => loadingBox = (LoadingBox)value);
            body.CloseComponent();
        }));
        builder.AddComponentParameter(48, "FooterTemplate", (RenderFragment)(footer =>
        {
            footer.OpenElement(49, "button");
            footer.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            footer.AddAttribute(51, "class", "btn btn-secondary me-2");
            footer.AddContent(52, UI._Cancel);
            footer.CloseElement();
            footer.AddMarkupContent(53, "\r\n        ");
            footer.OpenElement(54, "button");
            footer.AddAttribute(55, "type", "submit");
            footer.AddAttribute(56, "class", "btn btn-primary");
            // The form attribute lets this button, placed in the footer outside the form, submit
            // editCommentForm and trigger its validation.
            footer.AddAttribute(57, "form", "editCommentForm");
            footer.AddContent(58, UI._Submit);
            footer.CloseElement();
        }));
        builder.AddComponentReferenceCapture(59, value => modal = (DefaultModal)value);
        builder.CloseComponent();
    }
    #endregion

    #region public methods

    /// <summary>
    /// Stores the comment and builds the update DTO from it before showing the modal, because the
    /// form fields read cu.
    /// </summary>
    public async Task ShowModal(Comment comment)
    {
        Comment = comment;
        cu = new CommentUpdateDto(comment);
        await modal.ShowAsync();
    }
    #endregion

    #region methods

    /// <summary>
    /// Closes without saving; cu is rebuilt from the comment on the next ShowModal.
    /// </summary>
    private async Task Cancel()
    {
        await modal.HideAsync();
    }

    private async Task Update()
    {
        // The loading box covers the form while the update call runs.
        loadingBox.Start();
        // Matches the render rule: a non-owner cannot see the checkbox, so the comment is kept
        // public.
        if (CurrentTripService.UserOwnTrip() == false)
        {
            cu.IsPublic = true;
        }

        var success = await CurrentTripService.UpdateComment(cu);
        // Stopped before the result is checked, so the loading state ends on both success and
        // failure.
        loadingBox.Stop();
        // Only a true result closes the modal; on false it stays open with the edits still in cu.
        // Unlike the create dialog, no trip reload follows.
        if (success == true)
        {
            await modal.HideAsync();
        }
    }

    /// <summary>
    /// While the modal is visible, this shows the default exit notice and answers false; otherwise
    /// it answers true.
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
