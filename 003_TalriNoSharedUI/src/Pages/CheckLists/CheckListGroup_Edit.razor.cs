/*
 * Shows a modal dialog for renaming an existing checklist group. ShowModal builds an update DTO
 * from the given CheckListGroup and opens the modal. The form binds its name field to that DTO,
 * and a valid submit runs UpdateCheckListGroupPrivate, which calls the service inside the loading
 * box and hides the modal only when the service reports success. Cancel hides the modal without
 * calling the service. While the modal is visible, BeforeExitHandler answers false after showing
 * the default exit notification.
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
    public partial class CheckListGroup_Edit : ProtectCloseComponentBase
    {
        [Inject] ICurrentCheckListService CurrentCheckListService { get; set; }

        private DefaultModal modal = default!;
        private LoadingBox loadingBox;
        /// <summary>
        /// Created by ShowModal from the group passed in. The form edits this DTO, and it is the
        /// object UpdateCheckListGroup receives.
        /// </summary>
        private CheckListGroupUpdateDto clgDto;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DefaultModal>(0);
            builder.AddComponentParameter(1, "Title", CheckListGroup_Edit_Title);
            builder.AddComponentParameter(2, "Fullscreen", ModalFullscreen.SmallDown);
            builder.AddAttribute(3, "BodyTemplate", (RenderFragment)(body =>
            {
                body.OpenComponent<LoadingBox>(4);
                body.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<EditForm>(6);
                    content.AddComponentParameter(7, "Model", clgDto);
                    // OnValidSubmit runs only after the DataAnnotationsValidator check on clgDto
                    // passes.
                    content.AddComponentParameter(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, UpdateCheckListGroupPrivate));
                    // The footer's submit button is rendered outside the EditForm, so it names
                    // this id in its HTML form attribute to submit the form.
                    content.AddComponentParameter(9, "id", "editCheckListGroupForm");
                    content.AddAttribute(10, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                    {
                        form.OpenComponent<DataAnnotationsValidator>(11);
                        form.CloseComponent();
                        form.AddMarkupContent(12, "\r\n                ");
                        form.OpenElement(13, "div");
                        form.AddAttribute(14, "class", "mb-3");
                        form.OpenElement(15, "label");
                        form.AddAttribute(16, "for", "name");
                        form.AddAttribute(17, "class", "form-label");
                        form.AddContent(18, CheckListGroup_Edit_Name);
                        form.CloseElement();
                        form.AddMarkupContent(19, "\r\n                    ");
                        form.OpenComponent<InputText>(20);
                        form.AddComponentParameter(21, "id", "name");
                        form.AddComponentParameter(22, "class", "form-control card-title");
                        form.AddComponentParameter(23, "Value", clgDto.Name);
                        form.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => clgDto.Name = value));
                        // ValueExpression identifies clgDto.Name to the EditContext, so validation
                        // messages from DataAnnotationsValidator attach to this input.
                        form.AddComponentParameter(25, "ValueExpression", (Expression<Func<string>>)(() => clgDto.Name));
                        form.CloseComponent();
                        form.CloseElement();
                        form.AddMarkupContent(26, "\r\n                ");
                        form.OpenComponent<ValidationSummary>(27);
                        form.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                body.AddComponentReferenceCapture(28, value => loadingBox = (LoadingBox)value);
                body.CloseComponent();
            }));
            builder.AddAttribute(29, "FooterTemplate", (RenderFragment)(footer =>
            {
                footer.OpenElement(30, "button");
                footer.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                footer.AddAttribute(32, "class", "btn btn-secondary me-2");
                footer.AddContent(33, _Cancel);
                footer.CloseElement();
                footer.AddMarkupContent(34, "\r\n        ");
                footer.OpenElement(35, "button");
                footer.AddAttribute(36, "type", "submit");
                footer.AddAttribute(37, "class", "btn btn-primary");
                footer.AddAttribute(38, "form", "editCheckListGroupForm");
                footer.AddContent(39, _Submit);
                footer.CloseElement();
            }));
            builder.AddComponentReferenceCapture(40, value => modal = (DefaultModal)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Needs a prior render, because modal is set by the reference capture at the end of
        /// BuildRenderTree. The DTO is replaced before ShowAsync, so the form binds to the new DTO
        /// when it opens.
        /// </summary>
        public async Task ShowModal(CheckListGroup checkListGroup)
        {
            clgDto = new CheckListGroupUpdateDto(checkListGroup);
            await modal.ShowAsync();
        }

        private async Task UpdateCheckListGroupPrivate()
        {
            loadingBox.Start();
            // When the service returns false, the modal stays open with the entered name still in
            // clgDto, so it can be corrected and submitted again.
            bool success = await CurrentCheckListService.UpdateCheckListGroup(clgDto);
            loadingBox.Stop();

            if (success)
            {
                await modal.HideAsync();
            }
        }

        /// <summary>
        /// Hides the modal without saving. clgDto is not cleared here, but the next ShowModal
        /// replaces it.
        /// </summary>
        private async Task Cancel()
        {
            await modal.HideAsync();
        }

        /// <summary>
        /// Uses the same rule as AddCheckListGroup: returns false with the default exit
        /// notification while modal.IsModalVisible, otherwise true.
        /// </summary>
        protected override async Task<bool> BeforeExitHandler()
        {
            if (modal.IsModalVisible)
            {
                ShowDefaultExitNotification();
                return false;
            }
            return true;
        }
    }
}
