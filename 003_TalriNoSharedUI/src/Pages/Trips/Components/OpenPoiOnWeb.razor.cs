/*
 * Shows a modal of links that open one point of interest, or a list of them, on each external site
 * that openPoiOnWebService provides. The two ShowModal overloads set _isListMode and the data the
 * render reads, then show the modal through the captured reference; HideModal closes it. In list
 * mode only sites that support POI lists appear, and each link is built from the whole list.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using TalriNo.Shared.Managers;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Pages.Trips.Components;

public class OpenPoiOnWeb : BaseAPIComponent
{
	private Modal modal;
	private List<Poi> _poiList = [];
	private bool _isListMode;

	[Inject]
	private OpenPoiOnWebService openPoiOnWebService { get; set; }

	private Poi _poi;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<DefaultModal>(0);
		builder.AddComponentParameter(1, "Title", _isListMode ? UI.OpenPoiOnWeb_ListTitle : UI.OpenPoiOnWeb_Title);
		builder.AddAttribute(2, "BodyTemplate", (RenderFragment)(body =>
		{
			body.OpenElement(3, "ul");
			foreach (OpenPoiOnWebSite site in openPoiOnWebService.OpenPoiOnWebSiteList)
			{
				if (_isListMode && !site.SupportPOIList)
				{
					continue;
				}

				body.OpenElement(4, "li");
				if (_isListMode)
				{
					body.OpenElement(5, "a");
					// All points go into one URL that the site builds from the list as IGPS
					// values.
					body.AddAttribute(6, "href", site.OpenPOIListOnWebSite(_poiList.Cast<IGPS>().ToList()));
					body.AddAttribute(7, "target", "_blank");
					body.AddContent(8, site.Title);
					body.CloseElement();
				}
				else
				{
					body.OpenElement(9, "a");
					body.AddAttribute(10, "href", site.CreateUrl(_poi));
					body.AddAttribute(11, "target", "_blank");
					body.AddContent(12, site.Title);
					body.CloseElement();
				}
				body.CloseElement();
			}
			body.CloseElement();
		}));
		// The DefaultModal reference is cast to Modal for modal, and both ShowModal overloads and
		// HideModal depend on it.
		builder.AddComponentReferenceCapture(13, value => modal = (DefaultModal)value);
		builder.CloseComponent();
	}

	public async Task ShowModal(Poi poi)
	{
		StateHasChanged();

		_poi = poi;
		_isListMode = false;
		// The title is set on the modal instance directly so it matches the mode this call
		// selects.
		modal.Title = UI.OpenPoiOnWeb_Title;
		await modal.ShowAsync();
	}

	public async Task ShowModal(List<Poi> poiList)
	{
		// An empty list opens nothing: the user gets an info notification, and the previous list
		// and mode stay as they were.
		if (poiList.Count == 0)
		{
			NotificationService.AddNotification(TalriNo.Shared.Notifications.enmNotificationType.Info, UI.OpenPoiOnWeb_Error_Title, UI.OpenPoiOnWeb_Error_NoPOI);
			return;
		}
		_poiList = poiList;
		_isListMode = true;
		modal.Title = UI.OpenPoiOnWeb_ListTitle;
		await modal.ShowAsync();
	}

	public async Task HideModal()
	{
		await modal.HideAsync();
	}
}
