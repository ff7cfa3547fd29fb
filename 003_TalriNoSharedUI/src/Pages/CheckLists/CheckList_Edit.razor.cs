/*
 * Builds, in code instead of markup, a modal form for the open checklist and saves it through the
 * checklist service. ShowModal makes a new CheckListUpdateDto from
 * CurrentCheckListService.CheckList and shows the modal, and the inputs then write straight into
 * that DTO. The footer's submit button posts the form by its id, EditForm checks the DTO, and
 * UpdateCheckListPrivate sends it. The loading box runs during the save, and the modal hides only
 * when the save succeeds. The modal and loading-box references are captured while rendering, and
 * the base class hooks up BeforeExitHandler, which blocks leaving while the modal is visible.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using static TalriNo.SharedUI.Resources.UI;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Services;
using TalriNo.SharedUI.Components;

namespace TalriNo.SharedUI.Pages.CheckLists
{
    /// <summary>
    /// Modal form that edits the open checklist (CheckList_Detail's menu): name, description, the
    /// quantity and weight columns and, as AddCheckList allows it, the visibility. Leaving the page
    /// is refused while the modal is open.
    /// </summary>
    public partial class CheckList_Edit : ProtectCloseComponentBase
    {
        /// <summary>
        /// Supplies both the checklist the DTO starts from and the update call; its CheckList is
        /// read again on each render for the role check.
        /// </summary>
        [Inject] ICurrentCheckListService CurrentCheckListService { get; set; }

        /// <summary>
        /// Set by the reference capture at sequence 52 once the component has rendered; ShowModal,
        /// Cancel and BeforeExitHandler all go through it.
        /// </summary>
        private DefaultModal modal = default!;

        /// <summary>
        /// Set by the reference capture at sequence 41 when the body renders.
        /// </summary>
        private LoadingBox loadingBox;

        /// <summary>
        /// Null until ShowModal runs and replaced on every opening; the form model, the input
        /// bindings and the update call all share this one instance.
        /// </summary>
        private CheckListUpdateDto clDto;

        /// <summary>
        /// Sequence numbers are fixed literals so the renderer can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DefaultModal>(0);
            builder.AddComponentParameter(1, "Title", Resources.UI.CheckList_Edit);
            builder.AddComponentParameter(2, "Fullscreen", ModalFullscreen.SmallDown);
            builder.AddAttribute(3, "BodyTemplate", (RenderFragment)(body =>
            {
                body.OpenComponent<LoadingBox>(4);
                body.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<EditForm>(6);
                    // When ShowModal puts in a new DTO, EditForm sees a different Model and builds
                    // a new EditContext, so validation messages from an earlier opening are
                    // dropped.
                    content.AddComponentParameter(7, "Model", clDto);
                    // Runs only after DataAnnotationsValidator passes, so invalid input never
                    // reaches UpdateCheckListPrivate.
                    content.AddComponentParameter(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, UpdateCheckListPrivate));
                    // EditForm passes this unmatched parameter on as an attribute of the form
                    // element, which lets the footer button find it.
                    content.AddComponentParameter(9, "id", "editCheckListForm");
                    // The EditContext argument goes unused because every field binds to clDto
                    // directly.
                    content.AddAttribute(10, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                    {
                        form.OpenComponent<DataAnnotationsValidator>(11);
                        form.CloseComponent();

                        form.OpenElement(12, "div");
                        form.AddAttribute(13, "class", "mb-3");
                        form.OpenElement(14, "label");
                        form.AddAttribute(15, "for", "name");
                        form.AddAttribute(16, "class", "form-label");
                        form.AddContent(17, Checklist_Edit_NameLabel);
                        form.CloseElement();
                        form.OpenComponent<InputText>(18);
                        form.AddComponentParameter(19, "id", "name");
                        form.AddComponentParameter(20, "class", "form-control card-title");
                        // Value, ValueChanged and ValueExpression together do what @bind-Value
                        // does in markup; ValueExpression names the field that validation messages
                        // attach to.
                        form.AddComponentParameter(21, "Value", clDto.Name);
                        form.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => clDto.Name = value));
                        form.AddComponentParameter(23, "ValueExpression", (Expression<Func<string>>)(() => clDto.Name));
                        form.CloseComponent();
                        form.CloseElement();

                        form.OpenElement(24, "div");
                        form.AddAttribute(25, "class", "mb-3");
                        form.OpenElement(26, "label");
                        form.AddAttribute(27, "for", "description");
                        form.AddAttribute(28, "class", "form-label");
                        form.AddContent(29, Checklist_Edit_DescriptionLabel);
                        form.CloseElement();
                        form.OpenComponent<InputTextArea>(30);
                        form.AddComponentParameter(31, "id", "description");
                        form.AddComponentParameter(32, "class", "form-control");
                        form.AddComponentParameter(33, "rows", "5");
                        // Like the name box, this shows the DTO's current value and writes each
                        // change back into the same DTO through ValueChanged.
                        form.AddComponentParameter(34, "Value", clDto.Description);
                        form.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => clDto.Description = value));
                        form.AddComponentParameter(36, "ValueExpression", (Expression<Func<string>>)(() => clDto.Description));
                        form.CloseComponent();
                        form.CloseElement();

                        // The numbers 37 and 38 are region numbers in this builder, so both calls
                        // can reuse the numbers 0 to 11 inside without clashing.
                        BuildCheckbox(form, 37, "UseQuantity", Checklist_Edit_UseQuantityLabel, clDto.UseQuantity, value => clDto.UseQuantity = value, () => clDto.UseQuantity);
                        BuildCheckbox(form, 38, "UseWeight", Checklist_Edit_UseWeightLabel, clDto.UseWeight, value => clDto.UseWeight = value, () => clDto.UseWeight);
                        // As in AddCheckList, only a template's owner and the trip's prOwner
                        // choose the visibility; for the others the list keeps the one it has.
                        if (CurrentCheckListService.CheckList.Role == enmPermissionRole.prOwner)
                        {
                            // Sequence 39 is fixed even when the branch is skipped, so the
                            // renderer can add or drop just this region if the role changes.
                            BuildCheckbox(form, 39, "IsPublic", Checklist_Edit_IsPublic, clDto.IsPublic, value => clDto.IsPublic = value, () => clDto.IsPublic);
                        }

                        // Lists the messages DataAnnotationsValidator has put on the EditContext.
                        form.OpenComponent<ValidationSummary>(40);
                        form.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                body.AddComponentReferenceCapture(41, value => loadingBox = (LoadingBox)value);
                body.CloseComponent();
            }));
            builder.AddAttribute(42, "FooterTemplate", (RenderFragment)(footer =>
            {
                footer.OpenElement(43, "button");
                // Closes the dialog without sending anything.
                footer.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                footer.AddAttribute(45, "class", "btn btn-secondary me-2");
                footer.AddContent(46, _Cancel);
                footer.CloseElement();
                footer.OpenElement(47, "button");
                footer.AddAttribute(48, "type", "submit");
                footer.AddAttribute(49, "class", "btn btn-primary");
                // The submit button sits in the footer, outside the form, and reaches it by this id.
                footer.AddAttribute(50, "form", "editCheckListForm");
                footer.AddContent(51, _Submit);
                footer.CloseElement();
            }));
            builder.AddComponentReferenceCapture(52, value => modal = (DefaultModal)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// A checkbox with its label, in a region of its own so its numbers restart at 0.
        /// </summary>
        private void BuildCheckbox(RenderTreeBuilder form, int sequence, string id, string label, bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression)
        {
            // The region takes the caller's sequence number, and the numbers inside it are counted
            // on their own.
            form.OpenRegion(sequence);
            form.OpenElement(0, "div");
            form.AddAttribute(1, "class", "form-check mb-3");
            form.OpenComponent<InputCheckbox>(2);
            form.AddComponentParameter(3, "id", id);
            form.AddComponentParameter(4, "class", "form-check-input");
            form.AddComponentParameter(5, "Value", value);
            // Creating the callback with this component as its receiver makes it render again
            // after each toggle.
            form.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
            form.AddComponentParameter(7, "ValueExpression", valueExpression);
            form.CloseComponent();
            form.OpenElement(8, "label");
            form.AddAttribute(9, "for", id);
            form.AddAttribute(10, "class", "form-check-label");
            form.AddContent(11, label);
            form.CloseElement();
            form.CloseElement();
            form.CloseRegion();
        }

        /// <summary>
        /// Each opening starts from the checklist as loaded, so edits abandoned earlier are dropped.
        /// </summary>
        public async Task ShowModal()
        {
            // The form fields read clDto, so it must be replaced before the modal shows.
            clDto = new CheckListUpdateDto(CurrentCheckListService.CheckList);
            await modal.ShowAsync();
        }

        /// <summary>
        /// The dialog closes only when the update succeeds; the service shows the errors and
        /// reloads the checklist.
        /// </summary>
        private async Task UpdateCheckListPrivate()
        {
            // The box covers only the service call; once it stops, the outcome decides whether the
            // dialog closes.
            loadingBox.Start();
            bool success = await CurrentCheckListService.UpdateCheckList(clDto);
            loadingBox.Stop();
            // On failure the modal stays open with the user's edits still in clDto, so they can
            // correct them and submit again.
            if (success)
            {
                await modal.HideAsync();
            }
        }

        private async Task Cancel()
        {
            await modal.HideAsync();
        }

        /// <summary>
        /// While the dialog is visible, leaving is refused and the standard exit notice is shown.
        /// </summary>
        protected override async Task<bool> BeforeExitHandler()
        {
            // Once the modal is hidden, leaving is allowed, just as in the base handler.
            if (modal.IsModalVisible)
            {
                ShowDefaultExitNotification();
                return false;
            }
            return true;
        }
    }
}
