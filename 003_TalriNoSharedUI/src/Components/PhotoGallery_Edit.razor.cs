/*
 * Edits the photo gallery of a Trip or a Poi inside a modal dialog. A ShowModal overload copies
 * each photo's file GUID, concurrency value and description into a PhotoGalleryUpdateDto keyed by
 * TripId or PoiId, then opens the modal. MoveLeft, MoveRight and Delete only reorder or flag items
 * in that in-memory list. Nothing is sent until Update or SetMainPhoto closes the modal and calls
 * CurrentTripService, so ShowModal must run first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Components;

public partial class PhotoGallery_Edit : BaseAPIComponent
{

	#region Variables / Parameters

	/// <summary>
	/// Working copy of the gallery. The order of Items is the order sent on Update, and deleted
	/// items are kept at its tail.
	/// </summary>
	private PhotoGalleryUpdateDto photoGalleryUpdateDto;
	BlazorBootstrap.Modal modal;
	#endregion


	#region Init / Open / Close

	private IObjectWithPhotoGallery objectWithPhotoGallery { get; set; }
	private Trip _trip { get; set; }
	private Poi _poi { get; set; }

	public async Task ShowModal(Trip trip)
	{
		_trip = trip;
		_poi = null;
		objectWithPhotoGallery = trip;
		photoGalleryUpdateDto = new PhotoGalleryUpdateDto() { TripId = trip.Id };
		foreach (Photo photo in trip.PhotoGallery.Photos)
		{
			photoGalleryUpdateDto.Items.Add(
				new PhotoGalleryUpdateItemDto()
				{
					FileGuid = photo.FileGuid,
					ConcurrencyCheck = photo.ConcurrencyCheck,
					IsDeleted = false,
					Description = photo.Description
				});
		}
		await modal.ShowAsync();
	}
	public async Task ShowModal(Poi poi)
	{
		_poi = poi;
		objectWithPhotoGallery = poi;
		photoGalleryUpdateDto = new PhotoGalleryUpdateDto() { PoiId = poi.Id };
		foreach (Photo photo in poi.PhotoGallery.Photos)
		{
			photoGalleryUpdateDto.Items.Add(
				new PhotoGalleryUpdateItemDto()
				{
					FileGuid = photo.FileGuid,
					ConcurrencyCheck = photo.ConcurrencyCheck,
					IsDeleted = false,
					Description = photo.Description
				});
		}
		await modal.ShowAsync();
	}

	private async Task HideModal()
	{
		await modal.HideAsync();
	}
	#endregion


	#region The rest


	private async Task Cancel()
	{
		 await HideModal();
	}

	private async Task Update()
	{
		await HideModal();
		await Task.Delay(300);
		// For a trip, _poi was cleared in ShowModal, so no day order index is passed.
		await CurrentTripService.UpdatePhotoGallery(photoGalleryUpdateDto, _poi?.Day?.OrderIndex());
	}

	private async Task MoveLeft(PhotoGalleryUpdateItemDto item)
	{
		// Starts at 1 so the first item cannot move further left. For [A,B,C], moving B finds it
		// at i=1, removes it and inserts it at 0, giving [B,A,C]. Setting i to Count ends the loop
		// after one move.
		for (int i = 1; i < photoGalleryUpdateDto.Items.Count; i++)
		{
			if (photoGalleryUpdateDto.Items[i].FileGuid == item.FileGuid)
			{
				photoGalleryUpdateDto.Items.Remove(item);
				photoGalleryUpdateDto.Items.Insert(i - 1, item);
				i = photoGalleryUpdateDto.Items.Count;
			}
		}
	}

	private async Task MoveRight(PhotoGalleryUpdateItemDto item)
	{
		for (int i = 0; i < photoGalleryUpdateDto.Items.Count - 1; i++)
		{
			// An item never moves past a deleted neighbour, which keeps deleted items grouped at
			// the end.
			if (photoGalleryUpdateDto.Items[i].FileGuid == item.FileGuid && !photoGalleryUpdateDto.Items[i + 1].IsDeleted)
			{
				photoGalleryUpdateDto.Items.Remove(item);
				photoGalleryUpdateDto.Items.Insert(i + 1, item);
				i = photoGalleryUpdateDto.Items.Count;
			}
		}
	}

	private async Task SetMainPhoto(PhotoGalleryUpdateItemDto item)
	{
		await HideModal();
		await Task.Delay(300);
		await CurrentTripService.SetMainPhoto(item.FileGuid);
	}

	private async Task Delete(PhotoGalleryUpdateItemDto item)
	{
		for (int i = 0; i < photoGalleryUpdateDto.Items.Count; i++)
		{
			if (photoGalleryUpdateDto.Items[i].FileGuid == item.FileGuid)
			{
				// Moving the item to the end before flagging it keeps deleted items behind the
				// live ones, which the MoveRight check relies on.
				photoGalleryUpdateDto.Items.Remove(item);
				photoGalleryUpdateDto.Items.Add(item);
				item.IsDeleted = true;
				i = photoGalleryUpdateDto.Items.Count;
			}
		}
	}

	#endregion
}
