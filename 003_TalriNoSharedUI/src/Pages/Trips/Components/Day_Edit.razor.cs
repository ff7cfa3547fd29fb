/*
 * Shows a large modal dialog for editing one trip day's title, description and
 * route-to-previous-day flag, and saves the changes through CurrentTripService. ShowModal copies
 * the day's fields into a separate DayUpdate held in du, and the EditForm fields bind to that
 * copy, not to Day itself. A valid submit runs Update, which shows the loading box during the save
 * and closes the dialog only when the service reports success. While the dialog is visible,
 * BeforeExitHandler holds back leaving the page and shows the default exit notification.
 */
using System.Linq.Expressions;
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.Shared;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Pages.Trips.Components;

public class Day_Edit : ProtectCloseComponentBase
{
	private DefaultModal modal;
	private LoadingBox loadingBox;

	/// <summary>
	/// Working copy that the form edits; it is replaced on each ShowModal call, so edits abandoned
	/// with Cancel do not carry over to the next opening.
	/// </summary>
	private DayUpdate du { get; set; }
	/// <summary>
	/// The day passed to ShowModal; Update reads its order index for the save.
	/// </summary>
	public Day Day { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<DefaultModal>(0);
		builder.AddComponentParameter(1, "Title", UI.EditTrip_Title);
		builder.AddComponentParameter(2, "Size", ModalSize.Large);
		builder.AddAttribute(3, "BodyTemplate", (RenderFragment)(body =>
		{
			body.OpenComponent<LoadingBox>(4);
			body.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
			{
				content.OpenComponent<EditForm>(6);
				content.AddComponentParameter(7, "Model", du);
				// Update runs only after the DataAnnotationsValidator below finds no errors in du;
				// invalid input leaves its messages in the ValidationSummary instead.
				content.AddComponentParameter(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Update));
				// The footer submit button targets this form through its form attribute, so both
				// places must use the same id.
				content.AddComponentParameter(9, "id", "editDayForm");
				content.AddAttribute(10, "ChildContent", (RenderFragment<EditContext>)(context => form =>
				{
					form.OpenComponent<DataAnnotationsValidator>(11);
					form.CloseComponent();
					form.AddMarkupContent(12, "\r\n                ");

					form.OpenElement(13, "div");
					form.AddAttribute(14, "class", "mb-3");
					form.OpenElement(15, "label");
					form.AddAttribute(16, "for", "title");
					form.AddAttribute(17, "class", "form-label");
					form.AddContent(18, UI.Day_Edit_Title);
					form.CloseElement();
					form.AddMarkupContent(19, "\r\n                    ");
					form.OpenComponent<InputText>(20);
					form.AddComponentParameter(21, "id", "title");
					form.AddComponentParameter(22, "class", "form-control");
					form.AddComponentParameter(23, "Value", du.Title);
					form.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => du.Title = value));
					// The expression tells the EditContext which field of du this input stands
					// for, so validation messages and field state attach to Title.
					form.AddComponentParameter(25, "ValueExpression", (Expression<Func<string>>)(() => du.Title));
					form.CloseComponent();
					form.CloseElement();
					form.AddMarkupContent(26, "\r\n                ");

					form.OpenElement(27, "div");
					form.AddAttribute(28, "class", "mb-3");
					form.OpenElement(29, "label");
					form.AddAttribute(30, "for", "description");
					form.AddAttribute(31, "class", "form-label");
					form.AddContent(32, UI.Day_Edit_Description);
					form.CloseElement();
					form.AddMarkupContent(33, "\r\n                    ");
					form.OpenComponent<InputTextArea>(34);
					form.AddComponentParameter(35, "id", "description");
					form.AddComponentParameter(36, "placeholder", UI.Day_Edit_Description);
					form.AddComponentParameter(37, "class", "form-control");
					form.AddComponentParameter(38, "rows", "5");
					form.AddComponentParameter(39, "Value", du.Description);
					form.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<string>(this, value => du.Description = value));
					form.AddComponentParameter(41, "ValueExpression", (Expression<Func<string>>)(() => du.Description));
					form.CloseComponent();
					form.CloseElement();
					form.AddMarkupContent(42, "\r\n                ");

					form.OpenElement(43, "div");
					form.AddAttribute(44, "class", "mb-3 form-check");
					form.OpenComponent<InputCheckbox>(45);
					form.AddComponentParameter(46, "id", "routetopreviousday");
					form.AddComponentParameter(47, "class", "form-check-input");
					form.AddComponentParameter(48, "Value", du.RouteToPreviousDay);
					form.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => du.RouteToPreviousDay = value));
					form.AddComponentParameter(50, "ValueExpression", (Expression<Func<bool>>)(() => du.RouteToPreviousDay));
					form.CloseComponent();
					form.AddMarkupContent(51, "\r\n                    ");
					form.OpenElement(52, "label");
					form.AddAttribute(53, "class", "form-check-label");
					form.AddAttribute(54, "for", "routetopreviousday");
					form.AddContent(55, UI.Day_Edit_RouteToPreviousDay);
					form.CloseElement();
					form.CloseElement();
					form.AddMarkupContent(56, "\r\n\r\n                ");

					form.OpenComponent<ValidationSummary>(57);
					form.CloseComponent();
				}));
				content.CloseComponent();
			}));
			// Update starts and stops the spinner through this captured reference.
			body.AddComponentReferenceCapture(58, value => loadingBox = (LoadingBox)value);
			body.CloseComponent();
		}));
		builder.AddAttribute(59, "FooterTemplate", (RenderFragment)(footer =>
		{
			footer.OpenElement(60, "button");
			footer.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
			footer.AddAttribute(62, "class", "btn btn-secondary me-2");
			footer.AddContent(63, UI._Cancel);
			footer.CloseElement();
			footer.AddMarkupContent(64, "\r\n        ");
			footer.OpenElement(65, "button");
			// This button sits in the modal footer, outside the EditForm markup, and still submits
			// it because of the form attribute pointing at editDayForm.
			footer.AddAttribute(66, "type", "submit");
			footer.AddAttribute(67, "class", "btn btn-primary");
			footer.AddAttribute(68, "form", "editDayForm");
			footer.AddContent(69, UI._Submit);
			footer.CloseElement();
		}));
		builder.AddComponentReferenceCapture(70, value => modal = (DefaultModal)value);
		builder.CloseComponent();
	}

	public async Task ShowModal(Day day)
	{
		Day = day;
		// Id and ConcurrencyCheck travel with the edited fields so the update names the day and
		// carries the value it had when the dialog opened.
		du = new()
		{
			Id = Day.Id,
			ConcurrencyCheck = Day.ConcurrencyCheck,
			Title = Day.Title,
			Description = Day.Description,
			RouteToPreviousDay = Day.RouteToPreviousDay
		};

		// modal is set by the reference capture during rendering, so this needs the component to
		// have rendered once.
		await modal.ShowAsync();
	}

	private async Task Cancel()
	{
		await modal.HideAsync();
	}

	private async Task Update()
	{
		loadingBox.Start();
		var result = await CurrentTripService.UpdateDay(du, Day.OrderIndex().Value);
		loadingBox.Stop();

		// On a false result the dialog stays open with the user's values still in du, so they can
		// submit again.
		if (result)
		{
			await modal.HideAsync();
		}
	}

	protected override async Task<bool> BeforeExitHandler()
	{
		// Reports false while the dialog is open, after showing the default notice; a closed
		// dialog lets the exit go ahead.
		if (modal.IsModalVisible)
		{
			ShowDefaultExitNotification();
			return false;
		}

		return true;
	}
}
