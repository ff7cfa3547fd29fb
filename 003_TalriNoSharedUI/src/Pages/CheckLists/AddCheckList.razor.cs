/*
 * Shows a modal dialog for creating a checklist and saves it through the TalriNo service. A parent
 * calls ShowModal, which builds a fresh insert DTO from the given trip and opens the modal. The
 * form in BuildRenderTree binds its inputs straight to that DTO. The footer's submit button is
 * tied to the form by its id, so a valid submit runs InsertCheckListPrivate. That method checks
 * the DTO again, inserts it and, on success, closes the dialog and navigates to the new checklist.
 * The modal and loading box are reached through references captured while rendering, so ShowModal
 * needs the component to have rendered first.
 */
using Blazored.LocalStorage;
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TalriNo.Shared;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.CheckLists
{
    /// <summary>
    /// Overrides BeforeExitHandler from ProtectCloseComponentBase to report whether the page may be
    /// left while the dialog is in use.
    /// </summary>
    public class AddCheckList : ProtectCloseComponentBase
    {

        #region services
   

        [Inject]
        NavigationManager NavigationManager { get; set; }

        [Inject]
        iTalriNoService TalriNoService { get; set; }

        #endregion

        #region components

        /// <summary>
        /// Set by the component reference capture at the end of BuildRenderTree and null until that
        /// first render.
        /// </summary>
        private DefaultModal modal { get; set; } = null;

        /// <summary>
        /// Captured inside the modal body, so it stays null until that body has rendered;
        /// InsertCheckListPrivate starts and stops it around the save.
        /// </summary>
        private LoadingBox loadingBox { get; set; } = null;

        #endregion

        #region private properties

        /// <summary>
        /// The DTO the form edits. It is null until ShowModal runs and is replaced with a new
        /// instance on each call, so values typed before a Cancel do not carry over to the next
        /// opening.
        /// </summary>
        private CheckListInsertDto cliDto { get; set; } = null;

        /// <summary>
        /// Trip passed to ShowModal, or null for a template. Its Role decides whether the IsPublic
        /// checkbox is rendered and whether IsPublic is forced to true on save.
        /// </summary>
        private Trip _trip { get; set; } = null;

        #endregion

        #region public methods

        /// <summary>
        /// Resets the form state and opens the dialog. For example, ShowModal(null) yields a
        /// cltTemplate DTO with no TripId, while ShowModal(trip) yields a cltList DTO whose TripId
        /// is trip.Id.
        /// </summary>
        public async Task ShowModal(Trip trip)
        {
            _trip = trip;
            cliDto = new CheckListInsertDto();
            if (trip == null)
            {
                cliDto.CheckListType = enmCheckListType.cltTemplate;
            }
            else
            {
                cliDto.TripId = trip.Id;
                cliDto.CheckListType = enmCheckListType.cltList;
                // Only the prOwner role may choose visibility. Every other trip role gets a
                // public checklist, and the checkbox is not rendered for them.
                if (trip.Role != enmPermissionRole.prOwner)
                {
                    cliDto.IsPublic = true;
                }

            }
            // Runs after the DTO is set up, so the opened form binds to the new instance rather
            // than the previous one.
            await modal.ShowAsync();
        }

        #endregion
        #region private helpers

        /// <summary>
        /// Called by the EditForm's OnValidSubmit, so the data-annotation checks have already
        /// passed when it runs. It then runs ClientValidate and calls CheckListInsertAsync only
        /// when that returns no messages.
        /// </summary>
        private async Task InsertCheckListPrivate()
        {
            // Started here and stopped at the end on every path that returns normally: failed
            // client checks, a refused insert or a successful save.
            loadingBox.Start();
            // Applies the ShowModal rule again just before saving. For trip roles other than
            // prOwner, the saved IsPublic is then always true, whatever the form holds.
            if (_trip != null && _trip.Role != enmPermissionRole.prOwner)
            {
                cliDto.IsPublic = true;
            }

            // An empty list means the DTO passed the client checks. Any messages are shown
            // together as one error notification group, and nothing is sent to the service.
            List<ValidationMessage> results = cliDto.ClientValidate();
            if (results.Count > 0)
            {
                NotificationGroup err_ng = new NotificationGroup("Errors", enmNotificationType.Error, results.Cast<INotification>().ToList());
                NotificationService.AddNotificationGroup(err_ng);
            }
            else
            {
                // A null Object in the result marks a failed insert, and its validationResults
                // then carry the reasons.
                SaveResultWithValidation<CheckList> result = await TalriNoService.CheckListInsertAsync(cliDto);

                if (result.Object != null)
                {
                    // The dialog is hidden first, then the app navigates to the new checklist's
                    // page; for a saved Id of 42 the target is checklists/42.
                    await modal.HideAsync();
                    NavigationManager.NavigateTo($"checklists/{result.Object.Id}");
                }
                else
                {
                    // On failure the dialog stays open with the typed values, so the user can
                    // correct them and submit again.
                    NotificationGroup err_ng = new NotificationGroup("Errors", enmNotificationType.Error, result.validationResults.Cast<INotification>().ToList());
                    NotificationService.AddNotificationGroup(err_ng);
                }
            }

            loadingBox.Stop();
        }

 

        #endregion





      

        #region button handlers


        /// <summary>
        /// Closes the dialog without saving. cliDto keeps its values, but ShowModal replaces it on
        /// the next opening.
        /// </summary>
        private async Task Cancel()
        {
            await modal.HideAsync();
        }

        #endregion

        #region override methods

        /// <summary>
        /// Answers false while the dialog is visible, after showing the default exit notification,
        /// and true otherwise.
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

        #endregion

        #region rendering

        /// <summary>
        /// Builds by hand the tree that Razor markup would generate. Each sequence number is fixed
        /// to its source position, which lets the renderer match elements between renders even when
        /// the IsPublic block is left out.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DefaultModal>(0);
            builder.AddAttribute(1, "Title", UI.Checklist_Insert_Title);
            builder.AddAttribute(2, "Fullscreen", ModalFullscreen.SmallDown);
            // The body holds the form inside a LoadingBox, whose reference is captured at the end
            // of this fragment.
            builder.AddAttribute(3, "BodyTemplate", (RenderFragment)(body =>
            {
                body.OpenComponent<LoadingBox>(4);
                body.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<EditForm>(6);
                    // The form model is cliDto, so ShowModal must have set it before this body
                    // renders.
                    content.AddAttribute(7, "Model", cliDto);
                    content.AddAttribute(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, InsertCheckListPrivate));
                    // Referenced by the footer's submit button.
                    content.AddAttribute(9, "id", "addCheckListForm");
                    content.AddAttribute(10, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                    {
                        // Runs the DTO's data annotation rules, and OnValidSubmit fires only when
                        // they pass.
                        form.OpenComponent<DataAnnotationsValidator>(11);
                        form.CloseComponent();

                        form.OpenElement(13, "div");
                        form.AddAttribute(14, "class", "mb-3");
                        form.OpenElement(15, "label");
                        form.AddAttribute(16, "for", "name");
                        form.AddAttribute(17, "class", "form-label");
                        form.AddContent(18, UI.Checklist_Edit_NameLabel);
                        form.CloseElement();
                        form.OpenComponent<InputText>(20);
                        form.AddAttribute(21, "id", "name");
                        form.AddAttribute(22, "class", "form-control card-title");
                        // Each input gets Value, ValueChanged and ValueExpression. The callback
                        // writes straight into cliDto, and the expression tells the EditContext
                        // which field the input belongs to, so validation messages attach to that
                        // field.
                        form.AddAttribute(23, "Value", cliDto.Name);
                        form.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => cliDto.Name = value));
                        form.AddAttribute(25, "ValueExpression", (Expression<Func<string>>)(() => cliDto.Name));
                        form.CloseComponent();
                        form.CloseElement();

                        form.OpenElement(27, "div");
                        form.AddAttribute(28, "class", "mb-3");
                        form.OpenElement(29, "label");
                        form.AddAttribute(30, "for", "description");
                        form.AddAttribute(31, "class", "form-label");
                        form.AddContent(32, UI.Checklist_Edit_DescriptionLabel);
                        form.CloseElement();
                        form.OpenComponent<InputTextArea>(34);
                        form.AddAttribute(35, "id", "description");
                        form.AddAttribute(36, "class", "form-control");
                        form.AddAttribute(37, "rows", "5");
                        form.AddAttribute(38, "Value", cliDto.Description);
                        form.AddAttribute(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => cliDto.Description = value));
                        form.AddAttribute(40, "ValueExpression", (Expression<Func<string>>)(() => cliDto.Description));
                        form.CloseComponent();
                        form.CloseElement();

                        form.OpenElement(42, "div");
                        form.AddAttribute(43, "class", "form-check mb-3");
                        form.OpenComponent<InputCheckbox>(44);
                        form.AddAttribute(45, "id", "UseQuantity");
                        form.AddAttribute(46, "class", "form-check-input");
                        form.AddAttribute(47, "Value", cliDto.UseQuantity);
                        form.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => cliDto.UseQuantity = value));
                        form.AddAttribute(49, "ValueExpression", (Expression<Func<bool>>)(() => cliDto.UseQuantity));
                        form.CloseComponent();
                        form.OpenElement(51, "label");
                        form.AddAttribute(52, "for", "UseQuantity");
                        form.AddAttribute(53, "class", "form-check-label");
                        form.AddContent(54, UI.Checklist_Edit_UseQuantityLabel);
                        form.CloseElement();
                        form.CloseElement();

                        form.OpenElement(56, "div");
                        form.AddAttribute(57, "class", "form-check mb-3");
                        form.OpenComponent<InputCheckbox>(58);
                        form.AddAttribute(59, "id", "UseWeight");
                        form.AddAttribute(60, "class", "form-check-input");
                        form.AddAttribute(61, "Value", cliDto.UseWeight);
                        form.AddAttribute(62, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => cliDto.UseWeight = value));
                        form.AddAttribute(63, "ValueExpression", (Expression<Func<bool>>)(() => cliDto.UseWeight));
                        form.CloseComponent();
                        form.OpenElement(65, "label");
                        form.AddAttribute(66, "for", "UseWeight");
                        form.AddAttribute(67, "class", "form-check-label");
                        form.AddContent(68, UI.Checklist_Edit_UseWeightLabel);
                        form.CloseElement();
                        form.CloseElement();

                        // Uses the same condition as ShowModal and InsertCheckListPrivate: with no
                        // trip, or for prOwner, the user chooses IsPublic here.
                        if (_trip == null || _trip.Role == enmPermissionRole.prOwner)
                        {
                            form.OpenElement(69, "div");
                            form.AddAttribute(70, "class", "form-check mb-3");
                            form.OpenComponent<InputCheckbox>(71);
                            form.AddAttribute(72, "id", "IsPublic");
                            form.AddAttribute(73, "class", "form-check-input");
                            form.AddAttribute(74, "Value", cliDto.IsPublic);
                            form.AddAttribute(75, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => cliDto.IsPublic = value));
                            form.AddAttribute(76, "ValueExpression", (Expression<Func<bool>>)(() => cliDto.IsPublic));
                            form.CloseComponent();
                            form.OpenElement(78, "label");
                            form.AddAttribute(79, "for", "IsPublic");
                            form.AddAttribute(80, "class", "form-check-label");
                            form.AddContent(81, UI.Checklist_Edit_IsPublic);
                            form.CloseElement();
                            form.CloseElement();
                        }

                        // Lists every validation message of the EditContext below the fields.
                        form.OpenComponent<ValidationSummary>(82);
                        form.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                body.AddComponentReferenceCapture(83, value => loadingBox = (LoadingBox)value);
                body.CloseComponent();
            }));
            // The footer lies outside the EditForm, so the submit button names its form through
            // the form attribute instead of being nested inside it.
            builder.AddAttribute(84, "FooterTemplate", (RenderFragment)(footer =>
            {
                footer.OpenElement(85, "button");
                footer.AddAttribute(86, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                footer.AddAttribute(87, "class", "btn btn-secondary me-2");
                footer.AddContent(88, UI._Cancel);
                footer.CloseElement();
                footer.OpenElement(90, "button");
                footer.AddAttribute(91, "type", "submit");
                footer.AddAttribute(92, "class", "btn btn-primary");
                footer.AddAttribute(93, "form", "addCheckListForm");
                footer.AddContent(94, UI._Submit);
                footer.CloseElement();
            }));
            // Fills the modal field that ShowModal, Cancel and BeforeExitHandler use.
            builder.AddComponentReferenceCapture(95, value => modal = (DefaultModal)value);
            builder.CloseComponent();
        }

        #endregion
    }
}
