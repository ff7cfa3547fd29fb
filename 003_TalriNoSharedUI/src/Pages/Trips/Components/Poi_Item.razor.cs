/*
 * Renders one point of a trip as a card. Above the card sits a routing strip or a plain connector
 * line, and the card holds a title row with time and an action menu, the description and photos,
 * and a GPX summary line for route-type points. Each dialog the item uses is rendered once next to
 * the card, and its instance is captured into a private field, so a menu handler only has to call
 * ShowModal on that field. Dialogs that return data do so through EventCallbacks wired in
 * BuildRenderTree. Those handlers forward the change to CurrentTripService, usually between
 * loadingBox.Start and Stop. Hovering the card or the routing strip highlights the matching marker
 * or geometry on the map through the same service.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using TalriNo.Shared;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Components.ResponsiveMenu;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Services;


namespace TalriNo.SharedUI.Pages.Trips.Components;

[Route("/poi")]

public class Poi_Item : JSComponentBaseWithService
{
	#region parameters

	/// <summary>
	/// The point being shown. The render code and every handler dereference it without a null
	/// check, so it must be set before the first render.
	/// </summary>
	[Parameter]
	public Poi Poi { get; set; }

	[Parameter]
	public bool Edit { get; set; }

	/// <summary>
	/// Controls only whether the copy menu item is visible. That item passes RequiresEditPermission
	/// false, so it is offered independently of the HasEditPermission given to the menu.
	/// </summary>
	[Parameter]
	public bool CanCopyPoi { get; set; }

	/// <summary>
	/// Decides which share item appears: IsOtherMapAppsAvailable chooses between handing the
	/// coordinates to another map app and the web-share dialog.
	/// </summary>
	[Inject] iClientService ClientService { get; set; }

    [Parameter]
    public bool EditShowGPS { get; set; } = true;

    #endregion
    
    #region blazor components

    private TDImage poiImage { get; set; }

    /// <summary>
    /// Captured only when the gallery is rendered, which needs the online version and at least one
    /// photo. PoiEditPhotos checks the same conditions before calling it.
    /// </summary>
    private PhotoGallery_Detail photoGallery;

    /// <summary>
    /// Shared by DeletePoi and DeleteGeometry. Each call supplies its own title, message and button
    /// texts.
    /// </summary>
    private ConfirmDialog confirmDialog;

	private UploadPhoto uploadPhoto { get; set; }

	/// <summary>
	/// Opened by EditGPX. It returns its result through UpdateGeometry.
	/// </summary>
	private EditGeometry editGeometry;

	/// <summary>
	/// Opened from the GPX summary line, from the menu, and by SetCommentRouting when the geometry
	/// is used as the routing. It returns its result through UpdateGeometryProperties.
	/// </summary>
	private EditGeometryProperties editGeometryProperties;

	private EditGPS editGPS;

	/// <summary>
	/// Copy of the point, made fresh each time the GPS dialog opens. UpdateGPS writes only the new
	/// latitude and longitude into it before saving, so every other field keeps the value it had
	/// when the dialog opened.
	/// </summary>
	PoiUpdate puEditGPS;


	/// <summary>
	/// Day picker opened by MovePoiToDayStart. The chosen day comes back through ReturnSelectedDay.
	/// </summary>
	private SelectDay selectDay { get; set; }

	/// <summary>
	/// Copy dialog. It returns the target trip, the day index and two copy flags as a tuple through
	/// ReturnSelectedTripDay.
	/// </summary>
	private CreateCopyOfPoi createCopyOfPoi { get; set; }

	private Poi_Edit editPOI;

	/// <summary>
	/// Routing dialog. No result callback is wired to it here.
	/// </summary>
	private Poi_EditRouting poi_editRouting { get; set; }

	/// <summary>
	/// Wraps the whole card content as its child. Handlers that call the trip service call Start
	/// before the call and Stop after it.
	/// </summary>
	private LoadingBox loadingBox { get; set; }

	private OpenPoiOnWeb openPoiOnWeb { get; set; }

    #endregion
    
    #region life cycle methods
    protected override void OnInitialized()
	{
		base.OnInitialized();
	}

	protected override async ValueTask DisposeAsyncCore(bool disposing)
	{
		await base.DisposeAsyncCore(disposing);
	}

    #endregion

    #region rendering

	/// <summary>
	/// Renders the card as LoadingBox's child content, then every dialog as a sibling after it, so
	/// the dialogs stay outside that child content for the component's lifetime. Each reference
	/// capture fills its field during rendering. The fields stay null until the first render has
	/// run, so the handlers rely on being triggered only after it.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<LoadingBox>(0);
		// RenderPoiContent is passed as a delegate, so it runs when LoadingBox renders its child
		// content, not at this point.
		builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderPoiContent);
		builder.AddComponentReferenceCapture(232, value => loadingBox = (LoadingBox)value);
		builder.CloseComponent();

		builder.OpenComponent<UploadPhoto>(234);
		builder.AddComponentParameter(235, "OnClose", EventCallback.Factory.Create(this, UploadPhotoOnClosed));
		builder.AddComponentReferenceCapture(236, value => uploadPhoto = (UploadPhoto)value);
		builder.CloseComponent();

		builder.OpenComponent<SelectDay>(238);
		builder.AddComponentParameter(239, "ReturnSelectedDay", EventCallback.Factory.Create<Day>(this, ReturnSelectedDay));
		builder.AddComponentReferenceCapture(240, value => selectDay = (SelectDay)value);
		builder.CloseComponent();

		builder.OpenComponent<CreateCopyOfPoi>(242);
		builder.AddComponentParameter(243, "ReturnSelectedTripDay", EventCallback.Factory.Create<(int? TripId, int? DayIndex, bool CopyDescription, bool CopyPhotos)>(this, ReturnSelectedTripDay));
		builder.AddComponentReferenceCapture(244, value => createCopyOfPoi = (CreateCopyOfPoi)value);
		builder.CloseComponent();

		builder.OpenComponent<Poi_EditRouting>(246);
		builder.AddComponentReferenceCapture(247, value => poi_editRouting = (Poi_EditRouting)value);
		builder.CloseComponent();

		builder.OpenComponent<EditGeometry>(249);
		builder.AddComponentParameter(250, "UpdateGeometry", EventCallback.Factory.Create<PoiGeometryUpdateDto>(this, UpdateGeometry));
		builder.AddComponentReferenceCapture(251, value => editGeometry = (EditGeometry)value);
		builder.CloseComponent();

		builder.OpenComponent<EditGeometryProperties>(253);
		builder.AddComponentParameter(254, "UpdateGeometryProperties", EventCallback.Factory.Create<PoiGeometryUpdatePropertiesDto>(this, UpdateGeometryProperties));
		builder.AddComponentReferenceCapture(255, value => editGeometryProperties = (EditGeometryProperties)value);
		builder.CloseComponent();

		builder.OpenComponent<OpenPoiOnWeb>(257);
		builder.AddComponentReferenceCapture(258, value => openPoiOnWeb = (OpenPoiOnWeb)value);
		builder.CloseComponent();

		builder.OpenComponent<EditGPS>(260);
		builder.AddComponentParameter(261, "UpdateGPS", EventCallback.Factory.Create<PoiUpdate>(this, UpdateGPS));
		builder.AddComponentParameter(262, "CancelGPS", EventCallback.Factory.Create(this, CancelGPS));
		builder.AddComponentReferenceCapture(263, value => editGPS = (EditGPS)value);
		builder.CloseComponent();

		builder.OpenComponent<ConfirmDialog>(265);
		builder.AddComponentReferenceCapture(266, value => confirmDialog = (ConfirmDialog)value);
		builder.CloseComponent();

		builder.OpenComponent<Poi_Edit>(268);
		builder.AddComponentReferenceCapture(271, value => editPOI = (Poi_Edit)value);
		builder.CloseComponent();
	}

	/// <summary>
	/// Builds up to two blocks. The first is either a routing strip above the card, when the point
	/// routes from a previous point, or a plain connector when it does not but is not first. The
	/// second is the card itself. The CloseElement calls at the end of each block must match the
	/// elements opened in it, because the builder tracks nesting by call order alone.
	/// </summary>
	private void RenderPoiContent(RenderTreeBuilder builder)
	{
		// A value in RoutToPrevPoiId means a route leg from the previous point exists. The strip
		// shows that leg with RoutingInfo and the transport dropdown.
		if (Poi.RoutToPrevPoiId.HasValue)
		{
			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "row poi-container");
			builder.AddAttribute(4, "id", "poiroute-" + Poi.Id);
			builder.OpenElement(5, "div");
			builder.AddAttribute(6, "class", "col");
			builder.AddMarkupContent(7, "<div class=\"vertical-line\"></div>");
			builder.OpenElement(8, "div");
			builder.AddAttribute(9, "class", "dropdown mb-1 ms-3");
			builder.OpenElement(10, "div");
			// Hovering the strip highlights the route geometry on the map rather than the marker.
			builder.AddAttribute(11, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseEnterGeometry));
			builder.AddAttribute(12, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseLeaveGeometry));

			builder.OpenComponent<RoutingInfo>(13);
			builder.AddComponentParameter(14, "routingInfo", Poi);
			builder.AddComponentParameter(15, "active", true);
			// Inline editing on RoutingInfo is turned off when GeometryUsing is routing. In that
			// case the pencil button below opens the geometry properties dialog instead (see
			// SetCommentRouting).
			builder.AddComponentParameter(16, "edit", CurrentTripService.UserCanEditTrip() && Poi.GeometryUsing != enmGeometryUsing.routing);
			builder.CloseComponent();

			// The note button is shown only to editors and is hidden for the space transport type.
			if (CurrentTripService.UserCanEditTrip() && Poi.RouteTransportType != enmPoiRouteTransportType.space)
			{
				builder.OpenElement(17, "a");
				builder.AddAttribute(18, "type", "button");
				builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetCommentRouting));
				builder.AddAttribute(20, "class", "btn btn-link");
				builder.AddAttribute(21, "title", TalriNo.SharedUI.Resources.UI.Trip_Poiitem_RoutingNote);
				builder.AddMarkupContent(22, "<i class=\"fa-solid fa-pencil-alt\"></i>");
				builder.CloseElement();
			}

			builder.OpenElement(23, "ul");
			builder.AddAttribute(24, "class", "dropdown-menu");
			// Each dropdown entry calls SetRouting with routable true and the chosen transport
			// type, leaving the route type null.
			builder.AddContent(25, TransportHelper.GenerateDropdown(this, type => SetRouting(true, type, null)));
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}
		else if (Poi.OrderIndex() > 0)
		{
			builder.AddMarkupContent(26, "<div class=\"row poi-container\"><div class=\"col\"><div class=\"vertical-line\"></div><div class=\"mt-3\"></div></div></div>");
		}

		builder.OpenElement(27, "div");
		builder.AddAttribute(28, "class", "row poi-container");
		builder.AddAttribute(29, "id", "poi-" + Poi.Id);
		builder.OpenElement(30, "div");
		builder.AddAttribute(31, "class", "col");
		builder.AddMarkupContent(32, "<div class=\"vertical-line\"></div>");
		builder.OpenElement(33, "div");
		// Points whose route type is not_route get an extra margin class.
		builder.AddAttribute(34, "class", "card mb-1 poi-item " + (Poi.RouteType == enmPoiRouteType.not_route ? "not-route-margin" : ""));
		builder.AddAttribute(35, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseEnterPoi));
		builder.AddAttribute(36, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseLeavePoi));
		builder.OpenElement(37, "div");
		builder.AddAttribute(38, "class", "card-body py-1 px-2");
		builder.OpenElement(39, "div");
		builder.AddAttribute(40, "class", "row align-items-center mx-0");

		// The drag grip is rendered only for users who may edit the trip.
		if (CurrentTripService.UserCanEditTrip())
			builder.AddMarkupContent(41, "<div class=\"col-auto ps-0 pe-2\"><i class=\"fa-solid fa-grip-vertical dragdropicon text-secondary opacity-75\" style=\"cursor: pointer;\"></i></div>");

		builder.OpenElement(42, "div");
		builder.AddAttribute(43, "class", "col");
		builder.OpenElement(44, "div");
		builder.AddAttribute(45, "class", "row");
		builder.OpenElement(46, "div");
		builder.AddAttribute(47, "class", "col d-flex justify-content-between align-items-center py-0 pe-3 ps-0 ");

		builder.OpenElement(48, "h5");
		builder.AddAttribute(49, "class", "mb-0");
		builder.OpenElement(50, "a");
		builder.AddAttribute(51, "type", "button");
		// Clicking the location icon zooms the map to this point. Route points show a different
		// icon.
		builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ZoomMapToPoi));
		builder.AddAttribute(53, "class", "btn-link");
		builder.OpenElement(54, "i");
		builder.AddAttribute(55, "class", "fa-solid " + (Poi.PoiType == enmPoiType.ptRoute ? "fa-map-location-dot" : "fa-location-dot"));
		builder.CloseElement();
		builder.CloseElement();
		// When there is no time, an empty spacer span keeps the title offset from the icon.
		if (Poi.Time.HasValue)
		{
			builder.OpenElement(56, "span");
			builder.AddAttribute(57, "class", "poi_time");
			builder.AddContent(58, Poi.Time.ToString());
			builder.CloseElement();
		}
		else
		{
			builder.AddMarkupContent(59, "<span class=\"me-1\"></span>");
		}
		builder.AddContent(60, Poi.Title);
		builder.CloseElement();

		builder.OpenComponent<ResponsiveMenu>(62);
		builder.AddComponentParameter(63, "HasEditPermission", CurrentTripService.UserCanEditTrip());
		builder.AddAttribute(64, "ChildContent", (RenderFragment)RenderPoiMenu);
		// The menu is keyed on BlazorKey, so a new key value makes the renderer discard and
		// recreate the menu instead of reusing it.
		builder.SetKey(Poi.BlazorKey);
		builder.CloseComponent();

		builder.CloseElement();
		builder.CloseElement();

		// The description block appears when there is text or at least one photo. PlainText is
		// rendered even if the description is empty, as long as photos exist.
		if (!string.IsNullOrEmpty(Poi.Description) || Poi.PhotoGallery?.Photos.Count > 0)
		{
			builder.OpenElement(195, "div");
			builder.AddAttribute(196, "class", "row g-0 pb-2");
			builder.OpenElement(197, "div");
			builder.AddAttribute(198, "class", "col");
			builder.OpenElement(199, "p");
			builder.AddAttribute(200, "class", "card-text");
			builder.OpenComponent<PlainText>(201);
			builder.AddComponentParameter(202, "text", Poi.Description);
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			// The gallery is left out of the offline version even when photos exist.
			if (CurrentTripService.LoadedOfflineVersion != true && Poi.PhotoGallery != null && Poi.PhotoGallery.Photos.Count > 0)
			{
				builder.OpenComponent<PhotoGallery_Detail>(203);
				builder.AddComponentParameter(204, "UseId", Id);
				builder.AddComponentParameter(205, "Poi", Poi);
				builder.AddComponentParameter(206, "height", 100);
				builder.AddComponentReferenceCapture(207, value => photoGallery = (PhotoGallery_Detail)value);
				builder.CloseComponent();
			}
			builder.CloseElement();
		}

		// The GPX summary is shown only for route points that have at least one of length,
		// duration or start time.
		if (Poi.PoiType == enmPoiType.ptRoute
			&& (Poi.GeometryRouteToPrevPoi_Length.HasValue || Poi.GeometryRouteToPrevPoi_Duration.HasValue || Poi.GeometryStart.HasValue))
		{
			builder.OpenElement(208, "div");
			builder.AddAttribute(209, "class", "row g-0");
			builder.OpenElement(210, "div");
			builder.AddAttribute(211, "class", "col");
			builder.OpenElement(212, "p");
			builder.AddAttribute(213, "class", "card-text mb-0");
			builder.AddAttribute(214, "style", "font-style: italic; font-size: 0.9em;");
			builder.OpenElement(215, "a");
			builder.AddAttribute(216, "type", "button");
			builder.AddAttribute(217, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EditGPXProperties));
			builder.AddAttribute(218, "class", "text-decoration-none");
			builder.AddAttribute(219, "style", "cursor: pointer;");
			builder.AddMarkupContent(220, " GPX: ");

			// Separators go only between parts that are present. With length and start but no
			// duration, for example, the output is " GPX: length - start", because the separator
			// after the length checks duration or start.
			if (Poi.GeometryRouteTransportType.HasValue)
				builder.AddContent(221, TransportHelper.GetTransportIcon(Poi.GeometryRouteTransportType.Value));

			if (Poi.GeometryRouteTransportType.HasValue && Poi.GeometryRouteToPrevPoi_Length.HasValue)
				builder.AddMarkupContent(222, "<span> - </span>");

			if (Poi.GeometryRouteToPrevPoi_Length.HasValue)
			{
				builder.OpenElement(223, "span");
				builder.AddContent(224, TextHelper.FormatKmFromMeter(Poi.GeometryRouteToPrevPoi_Length));
				builder.CloseElement();
			}

			// This separator needs a length plus a following duration or start. The next one needs
			// both duration and start, so no pair of parts is ever joined twice.
			if (Poi.GeometryRouteToPrevPoi_Length.HasValue && (Poi.GeometryRouteToPrevPoi_Duration.HasValue || Poi.GeometryStart.HasValue))
				builder.AddMarkupContent(225, "<span> - </span>");

			if (Poi.GeometryRouteToPrevPoi_Duration.HasValue)
			{
				builder.OpenElement(226, "span");
				builder.AddContent(227, TextHelper.FormatHoursFromSeconds(Poi.GeometryRouteToPrevPoi_Duration));
				builder.CloseElement();
			}

			if (Poi.GeometryRouteToPrevPoi_Duration.HasValue && Poi.GeometryStart.HasValue)
				builder.AddMarkupContent(228, "<span> - </span>");

			if (Poi.GeometryStart.HasValue)
			{
				builder.OpenElement(229, "span");
				// The visible text is the start date and time. The tooltip carries its UTC offset
				// from GetGeometryStartTooltip.
				builder.AddAttribute(230, "title", GetGeometryStartTooltip(Poi.GeometryStart.Value));
				builder.AddContent(231, TextHelper.FormatDateWithTime(Poi.GeometryStart.Value.DateTime));
				builder.CloseElement();
			}

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}

		// Closes the six elements opened for the card, from the row container down to the inner
		// row.
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Items appear in the order they are added, and separators split them into groups. Only the
	/// two share items, the copy item and the final web-share item pass RequiresEditPermission
	/// false. The menu itself receives HasEditPermission from RenderPoiContent.
	/// </summary>
	private void RenderPoiMenu(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ResponsiveMenuItem>(65);
		builder.AddComponentParameter(66, "Icon", "fa-solid fa-edit");
		builder.AddComponentParameter(67, "Text", TalriNo.SharedUI.Resources.UI.Trip_Poiitem_Edit);
		builder.AddComponentParameter(68, "OnClick", EventCallback.Factory.Create(this, EditPOI));
		builder.AddComponentParameter(69, "ShowInMainMenu", true);
		builder.AddComponentParameter(70, "HideTextInMainMenu", true);
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(72);
		builder.AddComponentParameter(73, "Icon", "fa-solid fa-share");
		builder.AddComponentParameter(74, "Text", TalriNo.SharedUI.Resources.UI.Trip_Poiitem_ShareToOtherApp);
		builder.AddComponentParameter(75, "OnClick", EventCallback.Factory.Create(this, SharePoi));
		builder.AddComponentParameter(76, "ShowInMainMenu", true);
		builder.AddComponentParameter(77, "HideTextInMainMenu", true);
		builder.AddComponentParameter(78, "RequiresEditPermission", false);
		// Exactly one of these two share items is visible, depending on IsOtherMapAppsAvailable.
		builder.AddComponentParameter(79, "IsVisible", ClientService.IsOtherMapAppsAvailable());
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(81);
		builder.AddComponentParameter(82, "Icon", "fa-solid fa-share");
		builder.AddComponentParameter(83, "Text", TalriNo.SharedUI.Resources.UI.Trip_Poiitem_ShareToWeb);
		builder.AddComponentParameter(84, "OnClick", EventCallback.Factory.Create(this, ShowOpenPoiOnWeb));
		builder.AddComponentParameter(85, "ShowInMainMenu", true);
		builder.AddComponentParameter(86, "HideTextInMainMenu", true);
		builder.AddComponentParameter(87, "RequiresEditPermission", false);
		builder.AddComponentParameter(88, "IsVisible", !ClientService.IsOtherMapAppsAvailable());
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(90);
		builder.AddComponentParameter(91, "Icon", "fa-solid fa-crosshairs");
		builder.AddComponentParameter(92, "Text", TalriNo.SharedUI.Resources.UI.Trip_PoiItem_EditPosition);
		builder.AddComponentParameter(93, "OnClick", EventCallback.Factory.Create(this, EditGPS));
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(95);
		builder.AddComponentParameter(96, "IsSeparator", true);
		builder.CloseComponent();

		// Routing can be toggled only when the trip uses routes and the point is assigned to a
		// day.
		bool routingAvailable = CurrentTripService.Trip.UseRouteForTrip && Poi.DayId.HasValue;

		builder.OpenComponent<ResponsiveMenuItem>(98);
		builder.AddComponentParameter(99, "Icon", "fa-solid fa-arrow-left");
		builder.AddComponentParameter(100, "Text", TalriNo.SharedUI.Resources.UI.Trip_Poiitem_SetRouting);
		builder.AddComponentParameter(101, "OnClick", EventCallback.Factory.Create(this, () => SetRouting(true, null, null)));
		// Set-routing and not-routing are mutually exclusive. The first shows for not_route points
		// and the second for all other route types.
		builder.AddComponentParameter(102, "IsVisible", routingAvailable && Poi.RouteType == enmPoiRouteType.not_route);
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(104);
		builder.AddComponentParameter(105, "Icon", "fa-solid fa-arrow-right");
		builder.AddComponentParameter(106, "Text", TalriNo.SharedUI.Resources.UI.Trip_Poiitem_NotRouting);
		builder.AddComponentParameter(107, "OnClick", EventCallback.Factory.Create(this, () => SetRouting(false, null, null)));
		builder.AddComponentParameter(108, "IsVisible", routingAvailable && Poi.RouteType != enmPoiRouteType.not_route);
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(110);
		builder.AddComponentParameter(111, "Icon", "fa-solid fa-arrow-up");
		builder.AddComponentParameter(112, "Text", TalriNo.SharedUI.Resources.UI.Trip_PoiItem_MoveUp);
		// Moving up or down is delegated to the trip service, which reorders the point within its
		// list.
		builder.AddComponentParameter(113, "OnClick", EventCallback.Factory.Create(this, () => MovePoi(true)));
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(115);
		builder.AddComponentParameter(116, "Icon", "fa-solid fa-arrow-down");
		builder.AddComponentParameter(117, "Text", TalriNo.SharedUI.Resources.UI.Trip_PoiItem_MoveDown);
		builder.AddComponentParameter(118, "OnClick", EventCallback.Factory.Create(this, () => MovePoi(false)));
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(120);
		builder.AddComponentParameter(121, "IsSeparator", true);
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(123);
		builder.AddComponentParameter(124, "Icon", "fa-solid fa-arrows-turn-to-dots");
		builder.AddComponentParameter(125, "Text", TalriNo.SharedUI.Resources.UI.Trip_PoiItem_MoveToDay);
		builder.AddComponentParameter(126, "OnClick", EventCallback.Factory.Create(this, MovePoiToDayStart));
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(128);
		builder.AddComponentParameter(129, "Icon", "fa-solid fa-copy");
		builder.AddComponentParameter(130, "Text", TalriNo.SharedUI.Resources.UI.Trip_PoiItem_MakeCopyOfPoi);
		builder.AddComponentParameter(131, "OnClick", EventCallback.Factory.Create(this, CreateCopy));
		builder.AddComponentParameter(132, "RequiresEditPermission", false);
		builder.AddComponentParameter(133, "IsVisible", CanCopyPoi);
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(135);
		builder.AddComponentParameter(136, "IsSeparator", true);
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(138);
		builder.AddComponentParameter(139, "Icon", "fa-solid fa-images");
		builder.AddComponentParameter(140, "Text", TalriNo.SharedUI.Resources.UI.Trip_Poiitem_AddPhoto);
		builder.AddComponentParameter(141, "OnClick", EventCallback.Factory.Create(this, PoiUploadPhoto));
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(143);
		builder.AddComponentParameter(144, "Icon", "fa-solid fa-images");
		builder.AddComponentParameter(145, "Text", TalriNo.SharedUI.Resources.UI.Trip_Poiitem_EditPhotos);
		builder.AddComponentParameter(146, "OnClick", EventCallback.Factory.Create(this, PoiEditPhotos));
		// Photo editing is offered only when the gallery has photos, the same condition
		// PoiEditPhotos checks.
		builder.AddComponentParameter(147, "IsVisible", Poi.PhotoGallery != null && Poi.PhotoGallery.Photos.Count > 0);
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(149);
		builder.AddComponentParameter(150, "IsSeparator", true);
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(152);
		builder.AddComponentParameter(153, "Icon", "fa-solid fa-map");
		builder.AddComponentParameter(154, "Text", TalriNo.SharedUI.Resources.UI.Trip_Poiitem_EditGeometry);
		builder.AddComponentParameter(155, "OnClick", EventCallback.Factory.Create(this, EditGPX));
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(157);
		builder.AddComponentParameter(158, "Icon", "fa-solid fa-map");
		builder.AddComponentParameter(159, "Text", "Vlastnosti GPX");
		builder.AddComponentParameter(160, "OnClick", EventCallback.Factory.Create(this, EditGPXProperties));
		builder.AddComponentParameter(161, "IsVisible", Poi.PoiType == enmPoiType.ptRoute);
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(163);
		builder.AddComponentParameter(164, "Icon", "fa-solid fa-download");
		builder.AddComponentParameter(165, "Text", TalriNo.SharedUI.Resources.UI.Trip_Poiitem_DownloadGeometry);
		builder.AddComponentParameter(166, "OnClick", EventCallback.Factory.Create(this, DownloadGeometry));
		builder.AddComponentParameter(167, "IsVisible", Poi.PoiType == enmPoiType.ptRoute);
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(169);
		builder.AddComponentParameter(170, "Icon", "fa-solid fa-map fa-stack-2x fa-sm");
		builder.AddComponentParameter(171, "Text", TalriNo.SharedUI.Resources.UI.Trip_Poiitem_RemoveGeometry);
		builder.AddComponentParameter(172, "OnClick", EventCallback.Factory.Create(this, DeleteGeometry));
		builder.AddComponentParameter(173, "IsVisible", Poi.PoiType == enmPoiType.ptRoute);
		// Supplies a stacked map-with-slash icon as a render fragment through ComplexIcon.
		builder.AddAttribute(174, "ComplexIcon", (RenderFragment)(icon =>
			icon.AddMarkupContent(175, "<span class=\"fa-stack fa-2x fa-sm\"><i class=\"fa-solid fa-map fa-stack-2x\" style=\"color:gray\"></i><i class=\"fa-solid fa-slash fa-stack-2x\"></i></span>")));
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(177);
		builder.AddComponentParameter(178, "IsSeparator", true);
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(180);
		builder.AddComponentParameter(181, "Icon", "fa-solid fa-trash");
		builder.AddComponentParameter(182, "Text", TalriNo.SharedUI.Resources.UI.Trip_Poiitem_Delete);
		builder.AddComponentParameter(183, "OnClick", EventCallback.Factory.Create(this, DeletePoi));
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(185);
		builder.AddComponentParameter(186, "IsSeparator", true);
		// This separator shares its visibility condition with the web-share item that follows it.
		builder.AddComponentParameter(187, "IsVisible", ClientService.IsOtherMapAppsAvailable());
		builder.CloseComponent();

		builder.OpenComponent<ResponsiveMenuItem>(189);
		builder.AddComponentParameter(190, "Icon", "fa-solid fa-share");
		builder.AddComponentParameter(191, "Text", "Share on web");
		builder.AddComponentParameter(192, "OnClick", EventCallback.Factory.Create(this, ShowOpenPoiOnWeb));
		builder.AddComponentParameter(193, "RequiresEditPermission", false);
		builder.AddComponentParameter(194, "IsVisible", ClientService.IsOtherMapAppsAvailable());
		builder.CloseComponent();
	}

    #endregion

    #region private methods

    /// <summary>
    /// Sends a routing change for this point together with its current ConcurrencyCheck value. A
    /// null transport type or route type is passed on unchanged, for example from the menu items,
    /// which pass neither.
    /// </summary>
    private async Task SetRouting(bool routable, enmPoiRouteTransportType? routingTransportType, enmPoiRouteType? routingType)
	{
		loadingBox.Start();
		PoiRouting poiRouting = new()
		{
			Id = Poi.Id,
			ConcurrencyCheck = Poi.ConcurrencyCheck,
			Routable = routable,
			RouteTransportType = routingTransportType,
			RouteType = routingType,
		};

		await CurrentTripService.SetPoiRouting(poiRouting, Poi.Day);
		loadingBox.Stop();
	}

	private async Task SetOwnRouting()
	{
		await poi_editRouting.ShowModal(Poi);
	}

	/// <summary>
	/// When GeometryUsing is routing, the note is edited in the geometry properties dialog. When it
	/// is null or has any other value, the routing dialog opens.
	/// </summary>
	private async Task SetCommentRouting()
	{
		if (Poi.GeometryUsing != null && Poi.GeometryUsing.Value == enmGeometryUsing.routing)
			await editGeometryProperties.ShowModal(Poi);
		else
			await poi_editRouting.ShowModal(Poi);
	}

	private async Task MovePoi(bool up)
	{
		await CurrentTripService.MovePoi(Poi, up);
	}

	private async Task MovePoiToDayStart()
	{
		// When the point has no day, -1 is passed as the current day index.
		await selectDay.ShowModal(Poi.Trip, (Poi.Day?.OrderIndex()??-1));
	}

	private async Task CreateCopy()
	{
		// The day index is null when the point is not assigned to a day.
		await createCopyOfPoi.ShowModal(Poi.Trip.Id, 
					Poi.Trip,
					Poi.Day?.OrderIndex());
	}

	/// <summary>
	/// TripId must have a value, because .Value throws InvalidOperationException when it is null.
	/// DayIndex may be null.
	/// </summary>
	private async Task ReturnSelectedTripDay((int? TripId, int? DayIndex, bool CopyDescription, bool CopyPhotos) value)
	{
		loadingBox.Start();
		await CurrentTripService.CopyPoi(Poi, value.TripId!.Value, value.DayIndex, value.CopyDescription, value.CopyPhotos);
		loadingBox.Stop();
	}

	/// <summary>
	/// A null day means the point is moved out of every day, so DayId is cleared.
	/// </summary>
	private async Task ReturnSelectedDay(Day day)
	{
		PoiMoveToDay poiMoveToDay = new PoiMoveToDay() { ConcurrencyCheck = Poi.ConcurrencyCheck, Id = Poi.Id };
		if (day == null)
			poiMoveToDay.DayId = null;
		else
			poiMoveToDay.DayId = day.Id;

		// The previous day's order index is passed along with the move request.
		await CurrentTripService.MovePoiToDay(poiMoveToDay, Poi.Day?.OrderIndex());

		// Poi.Day is read after the move call completes. Without a day, the map zooms at day level
		// with no object. Otherwise it zooms to the trip day at that day's OrderIndex, which must
		// have a value and lie within Days.
		if (Poi.Day == null)
			CurrentTripService.ZoomMap(new ZoomParam() { Type = ZoomType.Day });
		else
			CurrentTripService.ZoomMap(new ZoomParam() { Type = ZoomType.Day, Object = CurrentTripService.Trip.Days?[Poi.Day.OrderIndex()!.Value] });

	}

	/// <summary>
	/// Deletes only after the user confirms. The point's title is formatted into the confirm
	/// message, and the map then zooms to the day the point belonged to.
	/// </summary>
	private async Task DeletePoi()
	{
		ConfirmDialogOptions confirmDialogOptions = new ConfirmDialogOptions
		{
			YesButtonText = TalriNo.SharedUI.Resources.UI._Delete,
			IsVerticallyCentered = true,
			NoButtonText = TalriNo.SharedUI.Resources.UI._Cancel,
		};
		if (await this.confirmDialog.ShowAsync(title: TalriNo.SharedUI.Resources.UI.Trip_Poiitem_ConfirmDelete_Title,
												message1: string.Format(TalriNo.SharedUI.Resources.UI.Trip_Poiitem_ConfirmDelete_Message, Poi.Title),
												confirmDialogOptions: confirmDialogOptions))
		{
			loadingBox.Start();
			await CurrentTripService.DeletePoi(Poi);
			CurrentTripService.ZoomMap(new ZoomParam() { Type = ZoomType.Day, Object = Poi.Day! });
			loadingBox.Stop();
		}
	}

	/// <summary>
	/// Same confirm flow as DeletePoi, but it removes only the geometry and does not use the
	/// loading box.
	/// </summary>
	private async Task DeleteGeometry()
	{
		ConfirmDialogOptions confirmDialogOptions = new ConfirmDialogOptions
		{
			YesButtonText = TalriNo.SharedUI.Resources.UI.Trip_Poiitem_RemoveGeometry,
			IsVerticallyCentered = true,
			NoButtonText = TalriNo.SharedUI.Resources.UI._Cancel,
		};
		if (await this.confirmDialog.ShowAsync(title: TalriNo.SharedUI.Resources.UI.Trip_Poiitem_ConfirmDeleteGPX_Title,
												message1: string.Format(TalriNo.SharedUI.Resources.UI.Trip_Poiitem_ConfirmDeleteGPX_Message, Poi.Title),
												confirmDialogOptions: confirmDialogOptions))
		{
			await CurrentTripService.DeletePoiGeometry(Poi);
			CurrentTripService.ZoomMap(new ZoomParam() { Type = ZoomType.Day, Object = Poi.Day! });
		}
	}

	private async Task PoiUploadPhoto()
	{
		await uploadPhoto.ShowModal(Poi);
	}

	/// <summary>
	/// After the upload dialog closes, the whole trip is reloaded. The current tab and selected day
	/// are kept, and this point is marked as selected.
	/// </summary>
	private async Task UploadPhotoOnClosed()
	{
		await CurrentTripService.ReloadTrip(new TripUIParams()
		{
			tripTabIndex = CurrentTripService.TripUIParams.tripTabIndex,
			SelectDayIndex = CurrentTripService.TripUIParams.SelectDayIndex,
			SelectedPoiId = Poi.Id
		});
	}

	private async Task PoiEditPhotos()
	{
		// Mirrors the render condition under which photoGallery is created, so the field is set
		// whenever this call runs.
		if (CurrentTripService.LoadedOfflineVersion != true && Poi.PhotoGallery?.Photos?.Count > 0)
			await photoGallery.EditPhotoGallery();
	}

	private async Task EditGPX()
	{
		await editGeometry.ShowModal(Poi);
	}

	private async Task UpdateGeometry(PoiGeometryUpdateDto geometry)
	{
		loadingBox.Start();
		await CurrentTripService.UpdatePoiGeometry(geometry, Poi.Day);
		loadingBox.Stop();
	}

	/// <summary>
	/// Asks the service for the document info first, to get the file name. When there is no info or
	/// the name is empty, nothing is downloaded. Otherwise the stream is wrapped in a
	/// DotNetStreamReference and handed to the JavaScript function downloadFileFromStream. The
	/// using statement disposes the reference once the call returns.
	/// </summary>
	private async Task DownloadGeometry()
	{
		Geometry_Document geometry_Document = await this.TalriNoService.GetGeometry_DocumentInfo(Poi.Id);
		if (geometry_Document != null && !string.IsNullOrEmpty(geometry_Document.FileName))
		{
			var stream = await this.TalriNoService.GetGeometry_Document(Poi.Id, Poi.TripId);
			using var streamRef = new DotNetStreamReference(stream: stream);
			await JSRuntime.InvokeVoidAsync("downloadFileFromStream", geometry_Document.FileName, streamRef);
		}
	}

	private async Task EditGPXProperties()
	{
		await editGeometryProperties.ShowModal(Poi);
	}

	private async Task UpdateGeometryProperties(PoiGeometryUpdatePropertiesDto geometry)
	{
		loadingBox.Start();
		await CurrentTripService.UpdatePoiGeometryProperties(geometry, Poi.Day);
		loadingBox.Stop();
	}

	/// <summary>
	/// Exceptions from opening another map app are caught and written to the console only, so the
	/// user sees no error.
	/// </summary>
	private void SharePoi()
	{
		try
        {
            ClientService.OpenOtherMapApps(Poi.Latitude, Poi.Longitude, Title: Poi.Title);        
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Chyba při sdílení: {ex.Message}");
        }
    }

	/// <summary>
	/// Turns the marker highlight on. OnMouseLeavePoi turns it off for the same point id.
	/// </summary>
	private async Task OnMouseEnterPoi()
	{
		CurrentTripService.HighlightMap(Poi.Id, HighlightType.Marker, true);
	}

	private async Task OnMouseLeavePoi()
	{
		CurrentTripService.HighlightMap(Poi.Id, HighlightType.Marker, false);
	}

	private async Task OnMouseEnterGeometry()
	{
		CurrentTripService.HighlightMap(Poi.Id, HighlightType.Geometry, true);
	}

	private async Task OnMouseLeaveGeometry()
	{
		CurrentTripService.HighlightMap(Poi.Id, HighlightType.Geometry, false);
	}

	private async Task ShowOpenPoiOnWeb()
	{
		openPoiOnWeb.ShowModal(Poi);
	}

	/// <summary>
	/// A new PoiUpdate is built from the point each time, so edits abandoned in an earlier opening
	/// do not carry over.
	/// </summary>
	private async Task EditGPS()
	{
		puEditGPS = new PoiUpdate(Poi);
		await editGPS.ShowModal(puEditGPS);
	}

	/// <summary>
	/// Only the coordinates are taken from the dialog's result. The rest of the saved update comes
	/// from puEditGPS.
	/// </summary>
	private async Task UpdateGPS(PoiUpdate poiUpdate)
	{
		puEditGPS.Latitude = poiUpdate.Latitude;
		puEditGPS.Longitude = poiUpdate.Longitude;
		loadingBox.Start();
		await CurrentTripService.UpdatePoi(puEditGPS, Poi.Day);
		loadingBox.Stop();
	}

	private async Task CancelGPS()
	{

	}

	private async Task EditPOI()
	{
		await editPOI.ShowModal(Poi);
	}

	/// <summary>
	/// Zooms the map to this point, unlike the day-level zooms used after a move or delete.
	/// </summary>
	private async Task ZoomMapToPoi()
	{
		CurrentTripService.ZoomMap(new ZoomParam() { Type = ZoomType.Poi, Object = Poi });
	}

	/// <summary>
	/// Formats the offset as a sign plus absolute hours and minutes. For example, an offset of
	/// -03:30 has Hours -3 and Minutes -30, which gives "UTC -03:30", while a zero offset gives
	/// "UTC +00:00".
	/// </summary>
	private string GetGeometryStartTooltip(DateTimeOffset geometryStart)
    {
        TimeSpan offset = geometryStart.Offset;
        string offsetSign = offset >= TimeSpan.Zero ? "+" : "-";
        int hours = Math.Abs(offset.Hours);
        int minutes = Math.Abs(offset.Minutes);

        return $"UTC {offsetSign}{hours:D2}:{minutes:D2}";
    }

    #endregion

}
