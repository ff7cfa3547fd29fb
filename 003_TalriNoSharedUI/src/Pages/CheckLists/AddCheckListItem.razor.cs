/*
 * Renders an inline card with a form for adding one item to a checklist group, and passes the item
 * to the current-checklist service. OnInitialized creates the insert DTO from the GroupId
 * parameter, and BuildRenderTree wraps an EditForm in a loading box. BuildItemForm lays out the
 * fields, adding quantity and weight controls only when the current checklist enables them. A
 * valid submit runs InsertCheckListItemPrivate, which calls the service inside the loading box and
 * then invokes OnClose; Cancel invokes OnClose directly. The component never hides itself, so
 * whatever renders it decides what happens on OnClose.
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
    public partial class AddCheckListItem : JSComponentBase
    {
        [Inject] ICurrentCheckListService CurrentCheckListService { get; set; }

        private LoadingBox loadingBox;
        private CheckListItemInsertDto cliDto;

        /// <summary>
        /// May be null. Its value is copied into CheckListGroupId only once, in OnInitialized, so a
        /// later change to this parameter does not reach the DTO.
        /// </summary>
        [Parameter]
        public int? GroupId { get; set; }
        /// <summary>
        /// Invoked both after the insert call completes and on Cancel, so the receiver cannot tell
        /// the two cases apart from the callback alone.
        /// </summary>
        [Parameter] public EventCallback OnClose { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card mb-1 poi-item ");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-body py-1 px-2");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row align-items-center mx-0");
            builder.OpenComponent<LoadingBox>(6);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<EditForm>(8);
                content.AddComponentParameter(9, "Model", cliDto);
                content.AddComponentParameter(10, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, InsertCheckListItemPrivate));
                // The form id comes from Id, and the submit button in BuildItemForm names the same
                // Id in its form attribute.
                content.AddComponentParameter(11, "id", Id);
                // The form body is delegated to BuildItemForm, which writes into this fragment's
                // own builder using sequence numbers 13 to 80.
                content.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => form => BuildItemForm(form)));
                content.CloseComponent();
            }));
            // Captures the LoadingBox so InsertCheckListItemPrivate can start and stop it. The
            // field stays null until this render has happened.
            builder.AddComponentReferenceCapture(81, value => loadingBox = (LoadingBox)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds up to three rows: the name (with quantity beside it when UseQuantity is set),
        /// then weight plus the consumable checkbox when UseWeight is set, then the Cancel and
        /// Submit buttons. The validation summary goes below them.
        /// </summary>
        private void BuildItemForm(RenderTreeBuilder form)
        {
            form.OpenComponent<DataAnnotationsValidator>(13);
            form.CloseComponent();
            form.AddMarkupContent(14, "\r\n        ");
            form.OpenElement(15, "div");
            form.AddAttribute(16, "class", "row g-2 align-items-center my-1");

            form.OpenElement(17, "div");
            form.AddAttribute(18, "class", "col-12 d-flex align-items-center");
            form.OpenElement(19, "div");
            form.AddAttribute(20, "class", "flex-fill");
            form.OpenComponent<InputText>(21);
            form.AddComponentParameter(22, "id", "name");
            form.AddComponentParameter(23, "placeholder", "Název");
            form.AddComponentParameter(24, "class", "form-control");
            form.AddComponentParameter(25, "Value", cliDto.Name);
            form.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<string>(this, value => cliDto.Name = value));
            form.AddComponentParameter(27, "ValueExpression", (Expression<Func<string>>)(() => cliDto.Name));
            form.CloseComponent();
            form.CloseElement();
            // Checked on every render, so switching UseQuantity on the current checklist shows or
            // hides the field at the next render. Each conditional block keeps its own fixed
            // sequence numbers, so the renderer can still match the unchanged frames around it.
            if (CurrentCheckListService.CheckList.UseQuantity)
            {
                form.OpenElement(28, "div");
                form.AddAttribute(29, "class", "input-group ms-2");
                form.AddAttribute(30, "style", "width: 100px;");
                form.OpenComponent<NumberInput<int?>>(31);
                form.AddComponentParameter(32, "id", "quantity");
                form.AddComponentParameter(33, "placeholder", "množství");
                form.AddComponentParameter(34, "class", "form-control");
                form.AddComponentParameter(35, "Value", cliDto.Quantity);
                form.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => cliDto.Quantity = value));
                form.AddComponentParameter(37, "ValueExpression", (Expression<Func<int?>>)(() => cliDto.Quantity));
                form.CloseComponent();
                form.AddMarkupContent(38, "\r\n                        ");
                form.AddMarkupContent(39, "<span class=\"input-group-text\">x</span>");
                form.CloseElement();
            }
            // Closes the name column, so the quantity group, when present, sits on the same line
            // as the name.
            form.CloseElement();

            // Weight and the Consumability checkbox appear together, and only when UseWeight is
            // set. Without it, both keep whatever values the DTO was created with.
            if (CurrentCheckListService.CheckList.UseWeight)
            {
                form.OpenElement(40, "div");
                form.AddAttribute(41, "class", "col-12 d-flex align-items-center");
                form.OpenElement(42, "div");
                form.AddAttribute(43, "class", "input-group me-2");
                form.AddAttribute(44, "style", "width: 120px;");
                form.OpenComponent<NumberInput<int?>>(45);
                form.AddComponentParameter(46, "id", "weight");
                form.AddComponentParameter(47, "placeholder", "váha");
                form.AddComponentParameter(48, "class", "form-control");
                form.AddComponentParameter(49, "Value", cliDto.Weight);
                form.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => cliDto.Weight = value));
                form.AddComponentParameter(51, "ValueExpression", (Expression<Func<int?>>)(() => cliDto.Weight));
                form.CloseComponent();
                form.AddMarkupContent(52, "\r\n                        ");
                form.AddMarkupContent(53, "<span class=\"input-group-text\">g</span>");
                form.CloseElement();
                form.AddMarkupContent(54, "\r\n                    ");
                form.OpenElement(55, "div");
                form.AddAttribute(56, "class", "form-check form-check-inline me-2");
                form.AddAttribute(57, "title", "Consumable");
                form.OpenComponent<InputCheckbox>(58);
                form.AddComponentParameter(59, "class", "form-check-input");
                form.AddComponentParameter(60, "id", "consumability");
                form.AddComponentParameter(61, "Value", cliDto.Consumability);
                form.AddComponentParameter(62, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => cliDto.Consumability = value));
                form.AddComponentParameter(63, "ValueExpression", (Expression<Func<bool>>)(() => cliDto.Consumability));
                form.CloseComponent();
                form.AddMarkupContent(64, "\r\n                        ");
                form.AddMarkupContent(65, "<label class=\"form-check-label\" for=\"consumability\"><i class=\"fa-solid fa-cookie-bite\"></i></label>");
                form.CloseElement();
                form.CloseElement();
            }

            form.OpenElement(66, "div");
            form.AddAttribute(67, "class", "col-12 d-flex align-items-center justify-content-end");
            form.OpenElement(68, "button");
            // type="button" stops this button, which sits inside the form, from submitting it, so
            // Cancel skips both validation and the service call.
            form.AddAttribute(69, "type", "button");
            form.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            form.AddAttribute(71, "class", "btn btn-secondary me-2");
            form.AddContent(72, _Cancel);
            form.CloseElement();
            form.AddMarkupContent(73, "\r\n                ");
            form.OpenElement(74, "button");
            form.AddAttribute(75, "type", "submit");
            form.AddAttribute(76, "class", "btn btn-primary");
            form.AddAttribute(77, "form", Id);
            form.AddContent(78, _Submit);
            form.CloseElement();
            form.CloseElement();

            form.CloseElement();
            form.AddMarkupContent(79, "\r\n        ");
            form.OpenComponent<ValidationSummary>(80);
            form.CloseComponent();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Runs once per instance. The DTO starts with the group id, and the bound inputs fill
            // in the rest.
            cliDto = new CheckListItemInsertDto { CheckListGroupId = GroupId };
        }

        private async Task InsertCheckListItemPrivate()
        {
            // Stop runs before OnClose is awaited, so the loading indicator is cleared before the
            // parent reacts. cliDto is not reset here, so this instance keeps the last values
            // entered.
            loadingBox.Start();
            await CurrentCheckListService.AddCheckListItem(cliDto);
            loadingBox.Stop();

            // Zavolat callback
            await OnClose.InvokeAsync();
        }

        private async Task Cancel()
        {
            // Only notifies the parent; cliDto is left unchanged.
            await OnClose.InvokeAsync();
        }
    }
}
