/*
 * Shows a modal dialog with a form for editing a point of interest's title, time, description and
 * a flag for removing it from the trip overview, then saves the edits through the current trip
 * service. ShowModal must run first: it stores the Poi, builds a PoiUpdate from it and opens the
 * modal. The form fields bind to that PoiUpdate rather than to the Poi itself. A valid submit
 * calls Update, which sends the PoiUpdate with the Poi's day and closes the modal only when the
 * save reports success. While the modal is open, the exit handler blocks leaving the page.
 */
using System.Linq.Expressions;
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using UI = TalriNo.SharedUI.Resources.UI;

namespace TalriNo.SharedUI.Pages.Trips.Components;

public class Poi_Edit : ProtectCloseComponentBase
{
    #region Fields

    /// <summary>
    /// Assigned by the reference capture at the end of rendering, so ShowModal, Cancel, Update and
    /// BeforeExitHandler depend on the component having rendered once.
    /// </summary>
    private DefaultModal modal;

    /// <summary>
    /// Captured the same way as the modal. It wraps the whole form so Update can show a busy state
    /// while the save is awaited.
    /// </summary>
    private LoadingBox loadingBox;

    #endregion
    #region Methods

    /// <summary>
    /// Builds the markup by hand with fixed sequence numbers. Blazor diffs renders by these
    /// numbers, so they must stay unique and keep the same order when elements are added or moved.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DefaultModal>(0);
        builder.AddComponentParameter(1, "Title", UI.EditPoi_Title);
        builder.AddAttribute(2, "BodyTemplate", (RenderFragment)(body =>
        {
            body.OpenComponent<LoadingBox>(3);
            body.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<EditForm>(5);
                content.AddComponentParameter(6, "Model", pu);
                // EditForm raises OnValidSubmit only after the DataAnnotationsValidator below
                // finds no errors, so Update never sees a PoiUpdate that fails its annotations.
                content.AddComponentParameter(7, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Update));
                // The submit button lives in the modal footer, outside this form, and reaches it
                // through its form attribute set to this same id. Renaming one without the other
                // stops the button from submitting.
                content.AddComponentParameter(8, "id", "editPoiForm");
                content.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(10);
                    form.CloseComponent();
                    form.AddMarkupContent(11, "\r\n\r\n                ");
                    form.OpenElement(12, "div");
                    form.AddAttribute(13, "class", "mb-3");
                    form.OpenComponent<InputText>(14);
                    form.AddComponentParameter(15, "id", "title");
                    form.AddComponentParameter(16, "placeholder", UI.Poi_Create_Name);
                    form.AddComponentParameter(17, "class", "form-control card-title");
                    form.AddComponentParameter(18, "Value", pu.Title);
                    // Value, ValueChanged and ValueExpression together form a two-way binding.
                    // ValueChanged writes the typed text back into pu, and ValueExpression tells
                    // the EditContext which field validation messages belong to.
                    form.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<string>(this, RuntimeHelpers.CreateInferredEventCallback(this, value => pu.Title = value, pu.Title)));
                    form.AddComponentParameter(20, "ValueExpression", (Expression<Func<string>>)(() => pu.Title));
                    form.CloseComponent();
                    form.CloseElement();
                    form.AddMarkupContent(21, "\r\n                ");
                    form.OpenElement(22, "div");
                    form.AddAttribute(23, "class", "mb-3");
                    form.OpenElement(24, "label");
                    form.AddAttribute(25, "for", "time");
                    form.AddContent(26, UI._Time);
                    form.CloseElement();
                    form.AddMarkupContent(27, "\r\n                    ");
                    // The nullable TimeOnly lets the time be left empty instead of forcing a
                    // value.
                    form.OpenComponent<TimeInput<TimeOnly?>>(28);
                    form.AddComponentParameter(29, "Id", "time");
                    form.AddComponentParameter(30, "Value", pu.Time);
                    form.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<TimeOnly?>(this, RuntimeHelpers.CreateInferredEventCallback(this, value => pu.Time = value, pu.Time)));
                    form.AddComponentParameter(32, "ValueExpression", (Expression<Func<TimeOnly?>>)(() => pu.Time));
                    form.CloseComponent();
                    form.CloseElement();
                    form.AddMarkupContent(33, "\r\n                ");
                    form.OpenElement(34, "div");
                    form.AddAttribute(35, "class", "mb-3");
                    form.OpenComponent<InputTextArea>(36);
                    form.AddComponentParameter(37, "id", "description");
                    form.AddComponentParameter(38, "placeholder", UI.Poi_Create_Description);
                    form.AddComponentParameter(39, "class", "form-control");
                    form.AddComponentParameter(40, "rows", "5");
                    form.AddComponentParameter(41, "Value", pu.Description);
                    form.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<string>(this, RuntimeHelpers.CreateInferredEventCallback(this, value => pu.Description = value, pu.Description)));
                    form.AddComponentParameter(43, "ValueExpression", (Expression<Func<string>>)(() => pu.Description));
                    form.CloseComponent();
                    form.CloseElement();
                    form.AddMarkupContent(44, "\r\n                ");
                    form.OpenElement(45, "div");
                    form.AddAttribute(46, "class", "form-check mb-3");
                    form.OpenComponent<InputCheckbox>(47);
                    form.AddComponentParameter(48, "class", "form-check-input");
                    form.AddComponentParameter(49, "id", "RemovePoiFromTripOverview");
                    form.AddComponentParameter(50, "Value", pu.RemovePoiFromTripOverview);
                    form.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<bool>(this, RuntimeHelpers.CreateInferredEventCallback(this, value => pu.RemovePoiFromTripOverview = value, pu.RemovePoiFromTripOverview)));
                    form.AddComponentParameter(52, "ValueExpression", (Expression<Func<bool>>)(() => pu.RemovePoiFromTripOverview));
                    form.CloseComponent();
                    form.AddMarkupContent(53, "\r\n                    ");
                    form.OpenElement(54, "label");
                    form.AddAttribute(55, "class", "form-check-label");
                    form.AddAttribute(56, "for", "RemovePoiFromTripOverview");
                    form.AddContent(57, UI.RemovePoiFromTripOverview);
                    form.CloseElement();
                    form.CloseElement();
                    form.AddMarkupContent(58, "\r\n                ");
                    // Lists every validation message from the current EditContext in one place
                    // under the fields.
                    form.OpenComponent<ValidationSummary>(59);
                    form.CloseComponent();
                }));
                content.CloseComponent();
            }));
            body.AddComponentReferenceCapture(60, value => loadingBox = (LoadingBox)value);
            body.CloseComponent();
        }));
        builder.AddAttribute(61, "FooterTemplate", (RenderFragment)(footer =>
        {
            footer.OpenElement(62, "button");
            // Cancel only hides the modal and does not save. Any unsaved edits in pu are dropped,
            // because the next ShowModal builds a new PoiUpdate.
            footer.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            footer.AddAttribute(64, "class", "btn btn-secondary me-2");
            footer.AddContent(65, UI._Cancel);
            footer.CloseElement();
            footer.AddMarkupContent(66, "\r\n            ");
            footer.OpenElement(67, "button");
            footer.AddAttribute(68, "type", "submit");
            footer.AddAttribute(69, "class", "btn btn-primary");
            footer.AddAttribute(70, "form", "editPoiForm");
            footer.AddContent(71, UI._Submit);
            footer.CloseElement();
        }));
        builder.AddComponentReferenceCapture(72, value => modal = (DefaultModal)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Replaces both the stored Poi and the PoiUpdate on each call, so reopening the dialog starts
    /// from the passed Poi and not from earlier unsaved input.
    /// </summary>
    public async Task ShowModal(Poi poi)
    {
        Poi = poi;
        pu = new(Poi);
        await modal.ShowAsync();
    }

    private async Task Cancel()
    {
        await modal.HideAsync();
    }

    /// <summary>
    /// Marks the loading box busy, awaits the service with the edit data and the original Poi's
    /// day, then clears the busy state. The modal closes only on a true result. On false it stays
    /// open and the input stays in pu, so the user can retry.
    /// </summary>
    private async Task Update()
    {
        loadingBox.Start();
        var result = await CurrentTripService.UpdatePoi(pu, Poi.Day);

        loadingBox.Stop();

        if (result)
        {
            await modal.HideAsync();
        }
    }


    /// <summary>
    /// Returning false cancels navigation. While the modal is visible, the user gets the default
    /// exit notification and stays on the page. Once it is hidden, leaving is allowed.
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
    #region Properties

    /// <summary>
    /// Holds the point of interest passed to ShowModal. After that it is only read for its Day,
    /// which is sent along with the update.
    /// </summary>
    private Poi Poi { get; set; }

    /// <summary>
    /// Holds the values the form edits and submits. The inputs write into this object, not into
    /// Poi.
    /// </summary>
    private PoiUpdate pu { get; set; }

    #endregion
}
