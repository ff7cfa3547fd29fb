/*
 * Code-behind for a trip component that lists the trip's points of interest not yet assigned to a
 * day. It subscribes to the current trip service's reload event so that the view re-renders, and
 * it unsubscribes on disposal. At start-up, for a logged-in user with online access enabled, it
 * asks for one trip to decide whether copying points is allowed. A drag reorder looks up the moved
 * point in the trip's PoisWithoutDay list by its old index and asks the service to move it to the
 * new index.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Collections.Generic;
using TalriNo.Shared;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Filters;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Trips.Components;

public partial class Trip_PoisWithoutDay : JSComponentBase
{
	[Inject] private iTalriNoService TalriNoService { get; set; } = default!;
	private Poi_Create poi_Create = default!;
	private bool canCopyPoi { get; set; } = false;
	private List<Poi_Item> poiItems = [];

	/// <summary>
	/// Write-only property: each assignment appends the value to poiItems, and nothing in this
	/// class removes entries.
	/// </summary>
	private Poi_Item poiItem { set => poiItems.Add(value); }
	/// <summary>
	/// Returns the first item whose Poi.Id matches and throws when there is none.
	/// </summary>
	private Poi_Item GetPoiItemByPoiId(int poiId) => poiItems.Where(p => p.Poi.Id == poiId).FirstOrDefault() ?? throw new Exception("PoiItem does not exists.");
	private int? editPoiId = null;
    private bool editShowGPS = true;

    protected override void OnInitialized()
	{
		base.OnInitialized();
		CurrentTripService.TripReloaded += OnReloadTrip;
	}

	protected override async Task OnInitializedAsync()
	{
		await base.OnInitializedAsync();
		if (await UserSettingService.IsUserLogin())
		{
			// PageSize 1 is enough because only whether any trip exists is checked.
			DataViewRequestFilter<TripFilter> request = new()
			{
				Filter = new(),
				PageIndex = 1,
				PageSize = 1,
				SortName = "dateofstart",
				SortAsc = false
			};
			if (clientService.IsOnlineEnable())
			{
				DataViewResult<TripRow> data = await TalriNoService.GetTrips(request);
				if (data.Data.Count() > 0)
				{
					canCopyPoi = true;
				}
			}
		}
	}

	private void OnReloadTrip()
	{
		StateHasChanged();
	}

	protected override async ValueTask DisposeAsyncCore(bool disposing)
	{
		if (disposing)
		{
			CurrentTripService.TripReloaded -= OnReloadTrip;
		}
		await base.DisposeAsyncCore(disposing);
	}

	private async Task AddPoi()
	{
		await poi_Create.ShowModal(CurrentTripService.Trip, null, true);
	}

	
	public async Task SetPoiEdit(int id) 
	{ 
		editPoiId = id;		
	}

	private async Task OnPoiSortChange(SortableListEventArgs args)
	{
		Console.WriteLine(args.OldIndex);

		// OldIndex is used directly on PoisWithoutDay, so the rendered list order must match that
		// list's order.
		Poi poi = CurrentTripService.Trip.PoisWithoutDay[args.OldIndex];

		await CurrentTripService.MovePoi(poi, args.NewIndex);
	}
}
