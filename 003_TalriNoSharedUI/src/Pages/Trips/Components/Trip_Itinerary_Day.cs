/*
 * Renders one itinerary day of a trip as a hand-built Blazor render tree: a header with an action
 * menu, the description, a statistics strip, and a drag-sortable list of POI items, followed by
 * dialog components held through reference captures. Menu actions and drag reordering pass this
 * Day to the inherited CurrentTripService, while the edit, create, confirm and web-route actions
 * open dialogs through captured references, so those handlers depend on a completed first render.
 * During initialization, a logged-in user who is online triggers a one-trip query that decides
 * whether POI items may offer copying. The web-route action gathers the day's routed POIs and
 * prepends the routed POI that precedes them, walking back through earlier days when needed.
 */
using BlazorBootstrap;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using Newtonsoft.Json;

using TalriNo.Shared;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.Filters;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Components.ResponsiveMenu;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Pages.Trips.Components;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Trips.Components
{
    public class Trip_Itinerary_Day : JSComponentBase
    {
        /// <summary>
        /// BuildRenderTree and every handler read Day without a null check, so the parent has to
        /// supply it before the first render.
        /// </summary>
        [Parameter] public Day? Day { get; set; }
        /// <summary>
        /// Captured only when the day has POIs, because the LoadingBox is rendered only in that
        /// branch; OnPoiSortChange can only fire from inside that box.
        /// </summary>
        LoadingBox? loadingBox;

        [Inject] iTalriNoService TalriNoService { get; set; }
        [Inject] iClientService ClientService { get; set; }

        Poi_Create? poi_Create;
        OpenPoiOnWeb? openPoiOnWeb;

        ConfirmDialog? confirmDialog;
        /// <summary>
        /// Starts false and becomes true in OnInitializedAsync when the trip query returns at least
        /// one trip; the value is passed to every Poi_Item.
        /// </summary>
        bool canCopyPoi;

        //Пои которые отражаются в данные момент
        List<Poi_Item> poiItems = new List<Poi_Item>();


        /// <summary>
        /// Write-only property that is the target of the reference capture in the item template.
        /// Each capture appends the Poi_Item in place of an earlier item of the same POI, so poiItems
        /// holds the live item of each POI rendered for this day.
        /// </summary>
        Poi_Item poiItem
        {
            set
            {
                // Removing by Poi.Id before adding keeps at most one entry per POI, even when a
                // re-render captures a new component instance for the same POI.
                this.poiItems.RemoveAll(p => p.Poi.Id == value.Poi.Id);
                this.poiItems.Add(value);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per source position, as Blazor's diffing expects, so
            // changing the structure means keeping them unique and stable.
            builder.OpenElement(0, "ul");
            builder.AddAttribute(1, "class", "nav nav-small justify-content-between align-items-center mb-1");
            builder.OpenElement(2, "h5");
            builder.AddAttribute(3, "class", "flex-grow-1 mb-0");
            builder.AddContent(4, Day.TitleOrGenericTitle());
            builder.CloseElement();

            builder.OpenComponent<ResponsiveMenu>(6);
            // Evaluated on each render, so the menu follows permission changes only when this
            // component re-renders.
            builder.AddComponentParameter(7, "HasEditPermission", CurrentTripService.UserCanEditTrip());
            // Only the edit item sets ShowInMainMenu; the separator sets IsSeparator and is placed
            // just before the delete item.
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenComponent<ResponsiveMenuItem>(9);
                menu.AddComponentParameter(10, "Icon", "fa-solid fa-edit");
                menu.AddComponentParameter(11, "Text", UI.Trip_Itinerary_Day_EditDay);
                menu.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create(this, EditDay));
                menu.AddComponentParameter(13, "ShowInMainMenu", true);
                menu.CloseComponent();

                menu.OpenComponent<ResponsiveMenuItem>(15);
                menu.AddComponentParameter(16, "Icon", "fa-solid fa-arrow-left");
                menu.AddComponentParameter(17, "Text", UI.Trip_Itinerary_Day_MoveLeft);
                menu.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create(this, DayMoveLeft));
                menu.CloseComponent();

                menu.OpenComponent<ResponsiveMenuItem>(20);
                menu.AddComponentParameter(21, "Icon", "fa-solid fa-arrow-right");
                menu.AddComponentParameter(22, "Text", UI.Trip_Itinerary_Day_MoveRight);
                menu.AddComponentParameter(23, "OnClick", EventCallback.Factory.Create(this, DayMoveRight));
                menu.CloseComponent();

                menu.OpenComponent<ResponsiveMenuItem>(25);
                menu.AddComponentParameter(26, "Icon", "fa-solid fa-plus");
                menu.AddComponentParameter(27, "Text", UI.Trip_Itinerary_Day_AddDayBefore);
                menu.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create(this, AddDayBefore));
                menu.CloseComponent();

                menu.OpenComponent<ResponsiveMenuItem>(30);
                menu.AddComponentParameter(31, "Icon", "fa-solid fa-plus");
                menu.AddComponentParameter(32, "Text", UI.Trip_Itinerary_Day_AddDatAfter);
                menu.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create(this, AddDayAfter));
                menu.CloseComponent();

                menu.OpenComponent<ResponsiveMenuItem>(35);
                menu.AddComponentParameter(36, "IsSeparator", true);
                menu.CloseComponent();

                menu.OpenComponent<ResponsiveMenuItem>(38);
                menu.AddComponentParameter(39, "Icon", "fa-solid fa-trash");
                menu.AddComponentParameter(40, "Text", UI.Trip_Itinerary_Day_DeleteDay);
                menu.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create(this, DeleteDay));
                menu.CloseComponent();

                menu.OpenComponent<ResponsiveMenuItem>(43);
                menu.AddComponentParameter(44, "Icon", "fa-solid fa-share-nodes");
                menu.AddComponentParameter(45, "Text", UI.Trip_Itinerary_Day_OpenRouteOnWeb);
                menu.AddComponentParameter(46, "OnClick", EventCallback.Factory.Create(this, OpenDayRouteOnWeb));
                menu.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // The paragraph is emitted only for a non-empty description, so an empty or null
            // description leaves no blank element.
            if (!string.IsNullOrEmpty(Day.Description))
            {
                builder.OpenElement(47, "p");
                builder.AddAttribute(48, "class", "card-text");
                builder.OpenComponent<PlainText>(49);
                builder.AddComponentParameter(50, "text", Day.Description);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "row statistic alert alert-info");
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "col");
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "info d-inline-block     ");
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "value");
            // Counts every POI of the day, including those whose RouteType is not_route.
            builder.AddContent(59, Day.Pois.Count);
            builder.CloseElement();
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "title");
            builder.AddContent(63, UI.Trip_Itinerary_Day_PoiCount);
            builder.CloseElement();
            builder.CloseElement();
            // With RouteSums null the comparison is false, so both null and empty lists skip the
            // routing info.
            if (Day.RouteSums?.Count > 0)
            {
                foreach (RouteSum d in Day.RouteSums)
                {
                    // The same sequence number is reused on each iteration, which is valid because
                    // every pass emits the same structure.
                    builder.OpenComponent<RoutingInfo>(64);
                    builder.AddComponentParameter(65, "routingInfo", d);
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(67, "ul");
            builder.AddAttribute(68, "class", "nav justify-content-between align-items-center mb-2");
            builder.OpenElement(69, "h5");
            builder.AddAttribute(70, "class", "flex-grow-1 mb-0");
            builder.AddContent(71, UI.Trip_Itinerary_Day_PoiForThisDay);
            builder.CloseElement();
            // The add button is rendered only for users allowed to edit; the menu relies on its
            // HasEditPermission parameter instead.
            if (CurrentTripService.UserCanEditTrip())
            {
                builder.OpenElement(72, "li");
                builder.AddAttribute(73, "class", "nav-item justify-content-end");
                builder.OpenElement(74, "a");
                builder.AddAttribute(75, "type", "button");
                builder.AddAttribute(76, "class", "btn btn-primary");
                builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddPoi));
                builder.AddMarkupContent(78, "<i class=\"fa-solid fa-plus\"></i> ");
                builder.AddContent(79, UI.Trip_Itinerary_Day_AddPoi);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // An empty day shows a warning instead of the list, and then loadingBox and poiItems
            // receive no captures.
            if (Day.Pois.Count > 0)
            {
                // Computed once per render outside the lambda, so the child content uses the trip
                // setting as read at render time.
                string cls = classForItemsList;

                builder.OpenComponent<LoadingBox>(80);
                builder.AddAttribute(81, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenElement(82, "div");
                    box.AddAttribute(83, "class", cls);
                    box.OpenComponent<SortableList<Poi>>(84);
                    box.AddComponentParameter(85, "Data", Day.Pois);
                    box.AddComponentParameter(86, "Handle", ".dragdropicon");
                    // The sortable list reports the old and new positions to OnPoiSortChange and
                    // does not reorder Day.Pois by itself.
                    box.AddComponentParameter(87, "OnUpdate", EventCallback.Factory.Create<SortableListEventArgs>(this, OnPoiSortChange));
                    box.AddComponentParameter(88, "Class", "sortlist");
                    box.AddComponentParameter(89, "ItemTemplate", (RenderFragment<Poi>)(context => item =>
                    {
                        item.OpenComponent<Poi_Item>(90);
                        item.AddComponentParameter(91, "Poi", context);
                        // Only the POI whose Id equals editPoiId opens in edit mode; a null
                        // editPoiId puts none in edit mode.
                        item.AddComponentParameter(92, "Edit", context.Id == editPoiId);
                        item.AddComponentParameter(93, "EditShowGPS", editShowGPS);
                        item.AddComponentParameter(94, "CanCopyPoi", canCopyPoi);
                        item.AddComponentReferenceCapture(95, value => poiItem = (Poi_Item)value);
                        item.CloseComponent();
                    }));
                    box.CloseComponent();
                    box.CloseElement();
                }));
                builder.AddComponentReferenceCapture(96, value => loadingBox = (LoadingBox)value);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(97, "div");
                builder.AddAttribute(98, "class", " justify-content-center  min-vh-200");
                builder.OpenElement(99, "div");
                builder.AddAttribute(100, "class", "alert alert-warning text-center mt-5");
                builder.AddAttribute(101, "role", "alert");
                builder.AddContent(102, UI.Trip_Itinerary_Day_NoPoi);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.AddMarkupContent(103, "<div style=\"height:60px\"></div>");

            // These dialogs are rendered on every render regardless of Day contents, so their
            // references are set after the first render.
            builder.OpenComponent<Poi_Create>(104);
            builder.AddComponentReferenceCapture(105, value => poi_Create = (Poi_Create)value);
            builder.CloseComponent();

            builder.OpenComponent<ConfirmDialog>(107);
            builder.AddComponentReferenceCapture(108, value => confirmDialog = (ConfirmDialog)value);
            builder.CloseComponent();

            builder.OpenComponent<Day_Edit>(110);
            builder.AddComponentReferenceCapture(111, value => editDay = (Day_Edit)value);
            builder.CloseComponent();

            builder.OpenComponent<OpenPoiOnWeb>(113);
            builder.AddComponentReferenceCapture(114, value => openPoiOnWeb = (OpenPoiOnWeb)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Находит ПОИ но только те которые в данный момент отображаются 
        /// </summary>
        /// <param name="poiId"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        Poi_Item GetPoiItemByPoiId(int poiId)
        {
            // Searches only captured items, so a POI that has not been rendered, or any POI on an
            // empty day, throws instead of returning null.
            var item = this.poiItems.Where(p => p.Poi.Id == poiId).FirstOrDefault();
            if (item == null)
                throw (new Exception("PoiItem does not exists."));

            return item;
        }

        /// <summary>
        /// Если роут не используется, то добавляем класс для растягивание Фоторами на всю ширину
        /// </summary>
        string classForItemsList
        {
            get
            {
                // Compared with false, so only an explicit false yields "not-route"; any other
                // value gives an empty class.
                if (CurrentTripService.Trip.UseRouteForTrip == false)
                    return "not-route";
                else
                    return "";
            }
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Anonymous users skip the query, leaving canCopyPoi false.
            if (await this.UserSettingService.IsUserLogin())
            {
                // Page 1 with page size 1, sorted by dateofstart descending, fetches at most one
                // trip; only whether any trip exists matters.
                var f = new DataViewRequestFilter<TripFilter>();
                f.Filter = new TripFilter();

                f.PageIndex = 1;
                f.PageSize = 1;
                f.SortName = "dateofstart";
                f.SortAsc = false;
                if (this.clientService.IsOnlineEnable())
                {
                    var filteredData = await TalriNoService.GetTrips(f);
                    // Offline clients never query, so for them canCopyPoi stays false.
                    if (filteredData.Data.Count() > 0)
                        canCopyPoi = true;
                }
            }
        }

        protected override async ValueTask DisposeAsyncCore(bool disposing)
        {
            await base.DisposeAsyncCore(disposing);
        }

        async Task DeleteDay()
        {
            var options = new ConfirmDialogOptions
            {
                YesButtonText = UI._Delete,
                NoButtonText = UI._Cancel,
                IsVerticallyCentered = true
            };
            var confirmation = await confirmDialog!.ShowAsync(
                 title: UI.Trip_Itinerary_Day_ConfirmDelete_Title,
                 message1: string.Format(UI.Trip_Itinerary_Day_ConfirmDelete_Message, Day.TitleOrGenericTitle()),
                 confirmDialogOptions: options);

            if (confirmation)
            {
                // The URL is replaced before deleting so the selected tab index points to the
                // preceding day: OrderIndex 3 gives 2, and 0 stays 0; a null index also gives 0
                // because the null comparison is false.
                UrlManager.ReplaceUrl(this.Navigation, new TripUIParams
                {
                    tripTabIndex = enmTripTabIndex.Itinerary,
                    SelectDayIndex = Day.OrderIndex() - 1 >= 0 ? Day.OrderIndex() - 1 : 0
                });

                await this.CurrentTripService.DeleteDay(Day);
            }
        }

        /// <summary>
        /// The move and add handlers only pass this Day to CurrentTripService; no re-render is
        /// requested here.
        /// </summary>
        async Task DayMoveLeft()
        {
            await this.CurrentTripService.DayMoveLeft(Day);
        }

        async Task DayMoveRight()
        {
            await this.CurrentTripService.DayMoveRight(Day);
        }

        async Task AddDayBefore()
        {
            await this.CurrentTripService.AddDayBeforeDay(Day);
        }

        async Task AddDayAfter()
        {
            await this.CurrentTripService.AddDayAfterDay(Day);
        }

        async void AddPoi()
        {
            // poi_Create is set by the reference capture, so this works only after the first
            // render.
            await this.poi_Create.ShowModal(CurrentTripService.Trip, Day, true);
        }



        /// <summary>
        /// Opens URL with pois in day
        /// </summary>
        /// <returns></returns>
        async void OpenDayRouteOnWeb()
        {
            // Keeps the routed POIs in Day.Pois order; an empty result is still passed to the
            // modal.
            var points = Day.Pois.Where(p => p.RouteType != enmPoiRouteType.not_route).ToList();
            if (points.Count > 0)
            {
                // Prepending the preceding routed POI makes the opened route start where the
                // traveller arrives from, possibly a POI of an earlier day.
                var prev = GetPreviousPoi(points[0]);
                if (prev != null)
                    points.Insert(0, prev);
            }

            await this.openPoiOnWeb!.ShowModal(points);
        }


        /// <summary>
        /// Returns the routed POI that comes just before the given one in its own day, else the
        /// last routed POI of an earlier reachable day, else null.
        /// </summary>
        private static Poi GetPreviousPoi(Poi poi)
        {
            if (poi.Day == null)
                return null;

            // Among routed POIs whose Order compares below poi.Order, the last after sorting is
            // the nearest predecessor: with orders "a", "b", "c" and poi "c", this returns "b".
            Poi ret = poi.Day?.Pois.Where(p => p.RouteType != enmPoiRouteType.not_route && string.Compare(p.Order, poi.Order) < 0).OrderBy(p => p.Order).LastOrDefault();
            if (ret != null)
                return ret;

            // A day with RouteToPreviousDay false ends the search, so the route does not reach
            // back into earlier days.
            if (poi.Day?.RouteToPreviousDay == false)
                return null;

            // A null or zero OrderIndex makes this false, so the first day has no predecessor;
            // otherwise the day at index minus one in poi.Trip.Days is searched.
            if (poi.Day?.OrderIndex() > 0)
                return GetPreviousPoiFromPreviousDay(poi.Trip.Days[(int)poi.Day!.OrderIndex()! - 1]);

            return null;

        }


        /// <summary>
        /// Walks backwards one day at a time: a day being deleted contributes no POI, and the walk
        /// continues only while each day allows routing to its previous day. With days 0 to 2 and
        /// day 1 lacking routed POIs, a search from day 2 reaches the last routed POI of day 0.
        /// </summary>
        private static Poi? GetPreviousPoiFromPreviousDay(Day day)
        {
            Poi ret = null;
            if (!day.IsDeleting)
                ret = day.GetLastRoutingPoiInDay();

            if (ret != null)
                return ret;
            if (day?.RouteToPreviousDay == false)
                return null;

            // Recursion stops at index 0, so its depth is bounded by the number of days.
            if (day != null && day.OrderIndex() > 0)
                return GetPreviousPoiFromPreviousDay(day.Trip.Days[(int)day.OrderIndex()! - 1]);

            return null;
        }

        /// <summary>
        /// Only stores the id; the change shows when the component next renders, and null clears
        /// edit mode.
        /// </summary>
        public void SetPoiEdit(int? id)
        {
            this.editPoiId = id;
        }

        int? editPoiId;
        /// <summary>
        /// Passed unchanged to every Poi_Item as EditShowGPS.
        /// </summary>
        bool editShowGPS = true;

        async Task ScrollToLast()
        {
            // Targets the last POI in Day.Pois; Last throws when the day has no POIs.
            ScrollToPoiAsync(Day.Pois.Last().Id);
        }

        async Task ScrollToPoiAsync(int poiId)
        {
            Console.WriteLine("scrll " + poiId);
            // Elements are addressed as "poi-" plus the id, so POI 42 is scrolled to through
            // element id "poi-42".
            await this.JSRuntime.InvokeVoidAsync("window.sharedui.scrollToElement", $"poi-{poiId}");
        }

        async Task OnPoiSortChange(SortableListEventArgs args)
        {
            // The overlay starts before the move and stops in finally, so it clears even when
            // MovePoi throws.
            this.loadingBox.Start();
            Console.WriteLine(args.OldIndex);

            // The POI is read by OldIndex before MovePoi changes the order: dragging from index 3
            // to 1 calls MovePoi(Day.Pois[3], 1).
            var poi = Day.Pois[args.OldIndex];
            try
            {
                await this.CurrentTripService.MovePoi(poi, args.NewIndex);
            }
            finally
            {
                this.loadingBox.Stop();
            }
        }

        async Task EditDay()
        {
            // editDay comes from the Day_Edit reference capture, so editing works only after the
            // first render.
            await this.editDay.ShowModal(Day);
        }

        /// <summary>
        /// Set by the reference capture in BuildRenderTree and read by EditDay.
        /// </summary>
        Day_Edit editDay;
    }
}
