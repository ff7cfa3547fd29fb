/*
 * Shows a modal dialog with a one-field form for naming a new checklist group, and sends that name
 * to the current-checklist service. A caller opens it with ShowModal, which creates a new insert
 * DTO and shows the modal. The form binds to that DTO, and a valid submit runs
 * InsertCheckListGroupPrivate, which wraps the service call in the loading box and then hides the
 * modal. The modal and loading-box references are captured during rendering. While the modal is
 * visible, BeforeExitHandler answers false and shows the default exit notification.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using TalriNo.Shared.DTOs;
using static TalriNo.SharedUI.Resources.UI;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Services;
using TalriNo.SharedUI.Components;

namespace TalriNo.SharedUI.Pages.CheckLists
{
    public partial class AddCheckListGroup : ProtectCloseComponentBase
    {
        [Inject] ICurrentCheckListService CurrentCheckListService { get; set; }

        /// <summary>
        /// Set by the reference capture at the end of BuildRenderTree. ShowModal, Cancel and
        /// BeforeExitHandler all dereference it, so they need the component to have rendered once.
        /// </summary>
        private DefaultModal modal = default!;
        private LoadingBox loadingBox;
        /// <summary>
        /// Null until ShowModal creates it, and the form reads clgiDto.Name while rendering, so the
        /// form needs ShowModal to have run first.
        /// </summary>
        private CheckListGroupInsertDto clgiDto;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DefaultModal>(0);
            builder.AddComponentParameter(1, "Title", CheckListGroup_Insert_Title);
            builder.AddComponentParameter(2, "Fullscreen", ModalFullscreen.SmallDown);
            builder.AddAttribute(3, "BodyTemplate", (RenderFragment)(body =>
            {
                body.OpenComponent<LoadingBox>(4);
                body.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<EditForm>(6);
                    content.AddComponentParameter(7, "Model", clgiDto);
                    // OnValidSubmit fires only after DataAnnotationsValidator finds no errors on
                    // the DTO, so input that fails validation never reaches the service.
                    content.AddComponentParameter(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, InsertCheckListGroupPrivate));
                    // This id lets the submit button in FooterTemplate reach the form through the
                    // HTML form attribute, because that button is rendered outside the EditForm.
                    content.AddComponentParameter(9, "id", "addCheckListGroupForm");
                    content.AddAttribute(10, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                    {
                        form.OpenComponent<DataAnnotationsValidator>(11);
                        form.CloseComponent();
                        form.AddMarkupContent(12, "\r\n                                ");
                        form.OpenElement(13, "div");
                        form.AddAttribute(14, "class", "mb-3");
                        form.OpenElement(15, "label");
                        form.AddAttribute(16, "for", "name");
                        form.AddAttribute(17, "class", "form-label");
                        form.AddContent(18, CheckListGroup_Edit_Name);
                        form.CloseElement();
                        form.AddMarkupContent(19, "\r\n                                    ");
                        form.OpenComponent<InputText>(20);
                        form.AddComponentParameter(21, "id", "name");
                        form.AddComponentParameter(22, "class", "form-control card-title");
                        form.AddComponentParameter(23, "Value", clgiDto.Name);
                        form.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => clgiDto.Name = value));
                        // Value, ValueChanged and ValueExpression together keep clgiDto.Name in
                        // sync with the text box. ValueExpression also tells the EditContext which
                        // field this is, so validation messages for Name attach to this input.
                        form.AddComponentParameter(25, "ValueExpression", (Expression<Func<string>>)(() => clgiDto.Name));
                        form.CloseComponent();
                        form.CloseElement();
                        form.AddMarkupContent(26, "\r\n                        ");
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
                // The footer lies outside the form element, so form="addCheckListGroupForm" is
                // what makes this button submit the form and trigger OnValidSubmit.
                footer.AddAttribute(38, "form", "addCheckListGroupForm");
                footer.AddContent(39, _Submit);
                footer.CloseElement();
            }));
            builder.AddComponentReferenceCapture(40, value => modal = (DefaultModal)value);
            builder.CloseComponent();
        }

        public async Task ShowModal()
        {
            // A fresh DTO on each opening means text typed into an earlier, cancelled dialog does
            // not reappear.
            clgiDto = new CheckListGroupInsertDto();
            await modal.ShowAsync();
        }

        private async Task InsertCheckListGroupPrivate()
        {
            // AddCheckListGroup returns no result to check, so the modal closes whenever the call
            // completes.
            loadingBox.Start();
            await CurrentCheckListService.AddCheckListGroup(clgiDto);
            loadingBox.Stop();
            await modal.HideAsync();
        }

        private async Task Cancel()
        {
            await modal.HideAsync();
        }
        /// <summary>
        /// Returns false while the modal is visible, after showing the default exit notification,
        /// and true once it is hidden.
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
