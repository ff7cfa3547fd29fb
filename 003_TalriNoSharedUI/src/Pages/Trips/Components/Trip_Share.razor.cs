/*
 * Code-behind for a modal that shares the current trip. ShowModal first runs LoadData, which
 * builds a shareable URL from the current address and fills a TripUpdate snapshot of the trip. The
 * user can copy that URL through the browser's clipboard API or save the snapshot through the trip
 * service. A successful save runs LoadData again.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Trips.Components;

public partial class Trip_Share : ComponentBase
{
	[Inject] private ICurrentTripService CurrentTripService { get; set; } = null!;
	[Inject] private IJSRuntime JSRuntime { get; set; } = null!;
	[Inject] private NavigationManager NavigationManager { get; set; } = null!;

	private DefaultModal modal = default!;
	private string UrlWithoutQuery { get; set; } = string.Empty;
	private string NotificationMessage { get; set; } = string.Empty;
	private bool IsPrivate { get; set; }
	private TripUpdate tu { get; set; } = null!;
	private LoadingBox loadingBox = default!;

	public async Task ShowModal()
	{
		LoadData();
		await modal.ShowAsync();
	}

	private void LoadData()
	{

		// IsPrivate is only set here, so it reflects the trip as of the last LoadData.
		IsPrivate = CurrentTripService.Trip.Publication == enmTripPublication.tpPrivate;
		string url = NavigationManager.Uri;
		int queryIndex = url.IndexOf('?');
		if(queryIndex >= 0)
		{
			// The current URI must contain "/trips", because IndexOf would otherwise return -1 and
			// Substring would throw. Example: "…/trips/5?tab=2" yields "/trips/5" after the cut at
			// '?', and the fixed base is put before it.
			UrlWithoutQuery = @"https://trips.example/app" + url.Substring(url.IndexOf(@"/trips")).Substring(0, url.Substring(url.IndexOf(@"/trips")).IndexOf('?'));
		}
		else
		{
			UrlWithoutQuery = @"https://trips.example/app" + url.Substring(url.IndexOf(@"/trips"));
		}

		NotificationMessage = string.Empty;

		// Copies the editable fields, including ConcurrencyCheck, from the currently loaded trip.
		// Bound controls edit this object rather than the trip itself.
		tu = new TripUpdate()
		{
			Id = CurrentTripService.Trip.Id,
			ConcurrencyCheck = CurrentTripService.Trip.ConcurrencyCheck,
			Name = CurrentTripService.Trip.Name,
			Description = CurrentTripService.Trip.Description,
			DateOfStart = CurrentTripService.Trip.DateOfStart,
			RouteNewlyAddedPois = CurrentTripService.Trip.RouteNewlyAddedPois,
			DefaultRoutingTransportType = CurrentTripService.Trip.DefaultRoutingTransportType,
			DefaultRouteToPreviousDay = CurrentTripService.Trip.DefaultRouteToPreviousDay,
			UseRouteForTrip = CurrentTripService.Trip.UseRouteForTrip,
			Status = CurrentTripService.Trip.Status,
			Publication = CurrentTripService.Trip.Publication,
			NewUserRight = CurrentTripService.Trip.NewUserRight
		};
	}

	private async Task CloseModal()
	{
		await modal.HideAsync();
	}

	private async Task CopyToClipboard()
	{
		await JSRuntime.InvokeVoidAsync("navigator.clipboard.writeText", UrlWithoutQuery);
		NotificationMessage = UI.Trip_Share_UrlAdresaBylaZkopirovana;
	}

	private async Task Update()
	{
		loadingBox.Start();
		bool ret = await CurrentTripService.UpdateTrip(tu);
		loadingBox.Stop();
		// On success the modal state is read again from CurrentTripService.Trip, which refreshes
		// IsPrivate, the URL and tu and clears the notification.
		if(ret) { LoadData(); }
	}
}
