using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using UI = TalriNo.SharedUI.Resources.UI;

namespace TalriNo.SharedUI.Pages.Trips.Components;

/// <summary>
/// Dialog for editing one Poi of the current trip. The base class consults BeforeExitHandler before
/// leaving, so an open dialog is not closed by navigation without a warning.
/// </summary>
public class Poi_Edit : ProtectCloseComponentBase
{
    #region Fields

    private DefaultModal modal;

    private LoadingBox loadingBox;

    #endregion
    #region Methods

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<DefaultModal>(0);
        __builder.AddComponentParameter(1, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(UI.EditPoi_Title));
        __builder.AddAttribute(2, "BodyTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<LoadingBox>(3);
            __builder2.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<EditForm>(5);
                // The model is pu, so DataAnnotationsValidator checks the attributes declared on
                // PoiUpdate, and OnValidSubmit calls Update only when they pass.
                __builder3.AddComponentParameter(6, "Model", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(pu));
                __builder3.AddComponentParameter(7, "OnValidSubmit", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<EditContext>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<EditContext>(this, Update)));
                // Referenced by the footer's submit button through its form attribute.
                __builder3.AddComponentParameter(8, "id", "editPoiForm");
                __builder3.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<EditContext>)((context) => (__builder4) =>
                {
                    __builder4.OpenComponent<DataAnnotationsValidator>(10);
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(11, "\r\n\r\n                ");
                    __builder4.OpenElement(12, "div");
                    __builder4.AddAttribute(13, "class", "mb-3");
                    __builder4.OpenComponent<InputText>(14);
                    __builder4.AddComponentParameter(15, "id", "title");
                    __builder4.AddComponentParameter(16, "placeholder", UI.Poi_Create_Name);
                    __builder4.AddComponentParameter(17, "class", "form-control card-title");
                    __builder4.AddComponentParameter(18, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(pu.Title));
                    __builder4.AddComponentParameter(19, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => pu.Title = __value, pu.Title))));
                    __builder4.AddComponentParameter(20, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<string>>>(() => pu.Title));
                    __builder4.CloseComponent();
                    __builder4.CloseElement();
                    __builder4.AddMarkupContent(21, "\r\n                ");
                    __builder4.OpenElement(22, "div");
                    __builder4.AddAttribute(23, "class", "mb-3");
                    __builder4.OpenElement(24, "label");
                    __builder4.AddAttribute(25, "for", "time");
                    __builder4.AddContent(26, UI._Time);
                    __builder4.CloseElement();
                    __builder4.AddMarkupContent(27, "\r\n                    ");
                    __builder4.OpenComponent<TimeInput<TimeOnly?>>(28);
                    __builder4.AddComponentParameter(29, "Id", "time");
                    __builder4.AddComponentParameter(30, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<TimeOnly?>(pu.Time));
                    __builder4.AddComponentParameter(31, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<TimeOnly?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<TimeOnly?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => pu.Time = __value, pu.Time))));
                    __builder4.AddComponentParameter(32, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<TimeOnly?>>>(() => pu.Time));
                    __builder4.CloseComponent();
                    __builder4.CloseElement();
                    __builder4.AddMarkupContent(33, "\r\n                ");
                    __builder4.OpenElement(34, "div");
                    __builder4.AddAttribute(35, "class", "mb-3");
                    __builder4.OpenComponent<InputTextArea>(36);
                    __builder4.AddComponentParameter(37, "id", "description");
                    __builder4.AddComponentParameter(38, "placeholder", UI.Poi_Create_Description);
                    __builder4.AddComponentParameter(39, "class", "form-control");
                    __builder4.AddComponentParameter(40, "rows", "5");
                    __builder4.AddComponentParameter(41, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(pu.Description));
                    __builder4.AddComponentParameter(42, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => pu.Description = __value, pu.Description))));
                    __builder4.AddComponentParameter(43, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<string>>>(() => pu.Description));
                    __builder4.CloseComponent();
                    __builder4.CloseElement();
                    __builder4.AddMarkupContent(44, "\r\n                ");
                    __builder4.OpenElement(45, "div");
                    __builder4.AddAttribute(46, "class", "form-check mb-3");
                    __builder4.OpenComponent<InputCheckbox>(47);
                    __builder4.AddComponentParameter(48, "class", "form-check-input");
                    __builder4.AddComponentParameter(49, "id", "RemovePoiFromTripOverview");
                    // When checked, the Poi is left out of the trip overview.
                    __builder4.AddComponentParameter(50, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(pu.RemovePoiFromTripOverview));
                    __builder4.AddComponentParameter(51, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => pu.RemovePoiFromTripOverview = __value, pu.RemovePoiFromTripOverview))));
                    __builder4.AddComponentParameter(52, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<bool>>>(() => pu.RemovePoiFromTripOverview));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(53, "\r\n                    ");
                    __builder4.OpenElement(54, "label");
                    __builder4.AddAttribute(55, "class", "form-check-label");
                    __builder4.AddAttribute(56, "for", "RemovePoiFromTripOverview");
                    __builder4.AddContent(57, UI.RemovePoiFromTripOverview);
                    __builder4.CloseElement();
                    __builder4.CloseElement();
                    __builder4.AddMarkupContent(58, "\r\n                ");
                    __builder4.OpenComponent<ValidationSummary>(59);
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
            }));
            // loadingBox and modal are filled in only after the first render; ShowModal, Cancel,
            // Update and BeforeExitHandler assume that render has happened.
            __builder2.AddComponentReferenceCapture(60, __value => loadingBox = (LoadingBox)__value);
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(61, "FooterTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(62, "button");
            // Cancel only hides the dialog; pu is replaced on the next ShowModal, so discarded
            // edits are not carried over.
            __builder2.AddAttribute(63, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            __builder2.AddAttribute(64, "class", "btn btn-secondary me-2");
            __builder2.AddContent(65, UI._Cancel);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(66, "\r\n            ");
            __builder2.OpenElement(67, "button");
            // This button sits in the modal footer, outside the EditForm, so the form attribute
            // ties it to the form by its id; validation and Update run only through this link.
            __builder2.AddAttribute(68, "type", "submit");
            __builder2.AddAttribute(69, "class", "btn btn-primary");
            // Must match the id given to the EditForm above; changing one without the other stops
            // the submit button from submitting.
            __builder2.AddAttribute(70, "form", "editPoiForm");
            __builder2.AddContent(71, UI._Submit);
            __builder2.CloseElement();
        }));
        __builder.AddComponentReferenceCapture(72, __value => modal = (DefaultModal)__value);
        __builder.CloseComponent();
    }

    /// <summary>
    /// Opens the dialog for the given Poi. Poi and pu are set before the modal is shown so the form
    /// never renders against the previous Poi's values.
    /// </summary>
    public async Task ShowModal(Poi poi)
    {
        Poi = poi;
        // The form binds to this copy, not to Poi, so edits made before Cancel or a failed save
        // never reach the Poi that was passed in.
        pu = new(Poi);
        await modal.ShowAsync();
    }

    private async Task Cancel()
    {
        await modal.HideAsync();
    }

    private async Task Update()
    {
        loadingBox.Start();
        // Poi.Day is read from the original Poi because the update sent for a trip day carries the
        // day separately from the edited copy.
        var result = await CurrentTripService.UpdatePoi(pu, Poi.Day);

        // The loading box stops whatever the result, so a failed save leaves the dialog open and
        // usable for another try; an exception thrown by UpdatePoi skips this line and leaves it
        // running.
        loadingBox.Stop();

        // The dialog closes only on a successful save; on false the user's edits stay in the form.
        if (result)
        {
            await modal.HideAsync();
        }
    }


    /// <summary>
    /// Blocks leaving the page while the dialog is visible and shows the default exit warning
    /// instead; once the dialog is hidden, exit is allowed.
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

    private Poi Poi { get; set; }

    private PoiUpdate pu { get; set; }

    #endregion
}
