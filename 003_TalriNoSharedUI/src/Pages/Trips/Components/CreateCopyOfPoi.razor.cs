/*
 * Offers a modal dialog in which the user picks a target trip and one of its days, or no day, and
 * decides whether the description and photos are copied along. Confirming hides the dialog and
 * passes these four values to the ReturnSelectedTripDay callback. ShowModal must run first: it
 * stores which trip and day to hide, preselects a trip, loads the first page of trips and the full
 * data of the preselected trip, and only then shows the modal. The trip list is a server-side
 * search through GetTrips that is refreshed as the user types, while the day list comes from the
 * full Trip fetched by Guid for the selected row. _actTrip acts as a cache that each trip change
 * clears before reloading.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using TalriNo.Shared;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.Filters;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Resources;


namespace TalriNo.SharedUI.Pages.Trips.Components
{
    public class CreateCopyOfPoi : ComponentBase
    {
        [Inject] TalriNo.SharedUI.Services.ICurrentTripService CurrentTripService { get; set; }

        [Inject] TalriNo.SharedUI.Services.iTalriNoService TalriNoService { get; set; }

        /// <summary>
        /// Receives (tripId, day, copyDescription, copyPhotos). The day is the zero-based index
        /// into the trip's Days, -1 for the without-day option, or null if the day select was never
        /// changed.
        /// </summary>
        [Parameter] public EventCallback<(int? tripId, int? day, bool copyDescription, bool copyPhotos)> ReturnSelectedTripDay { get; set; }
        private BlazorBootstrap.Modal modal;
        /// <summary>
        /// Holds the first page of trips for the current filter and is replaced on each
        /// LoadTripsOnline. It is never null once that method has run.
        /// </summary>
        private List<TripRow> trips;
        private int? selTrip { get; set; }
        /// <summary>
        /// Trip id to leave out of the trip list; only values above zero exclude anything.
        /// </summary>
        private int? _skipTripIndex { get; set; } = null;
        private string filterName { get; set; } = "";
        /// <summary>
        /// Row of the trip whose days are listed and which the trip select shows as its default.
        /// </summary>
        private TripRow actTripRow { get; set; } = null;

        private Trip? _actTrip;
        private Trip? actTrip
        {
            get { return _actTrip; }
        }


        private int? selDay { get; set; } = null;
        /// <summary>
        /// _skipDayIndex and _skipDayIndexTripId together name the one day that is not offered as a
        /// target.
        /// </summary>
        private int? _skipDayIndex { get; set; } = null;
        private int? _skipDayIndexTripId { get; set; } = null;
        private bool _copyDescription { get; set; } = true;
        private bool _copyPhotos { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DefaultModal>(0);
            builder.AddComponentParameter(1, "Title", UI.CreateCopyOfPoi_Title);
            builder.AddAttribute(2, "BodyTemplate", (RenderFragment)(body =>
            {
                body.OpenElement(3, "div");
                body.AddAttribute(4, "class", "mb-3");
                body.OpenElement(5, "label");
                body.AddAttribute(6, "for", "type");
                body.AddAttribute(7, "class", "form-label");
                body.AddContent(8, UI.CreateCopyOfPoi_ChooseTrip);
                body.CloseElement();
                body.AddMarkupContent(9, "\r\n            ");
                body.OpenComponent<CustomSelect>(10);
                body.AddComponentParameter(11, "Options", trips);
                // CustomSelect works on plain objects, so the selectors cast each item back to
                // TripRow to read its Id and Name.
                body.AddComponentParameter(12, "IdSelector", new Func<object, int>(item => ((TripRow)item).Id));
                body.AddComponentParameter(13, "TextSelector", new Func<object, string>(item => ((TripRow)item).Name));
                body.AddComponentParameter(14, "OnSelectedValueChanged", EventCallback.Factory.Create<int?>(this, OnSelectedTripChanged));
                body.AddComponentParameter(15, "OnFiltering", EventCallback.Factory.Create<string>(this, OnFiltering));
                body.AddComponentParameter(16, "DefaultValue", actTripRow);
                body.CloseComponent();
                body.CloseElement();
                body.AddMarkupContent(17, "\r\n        ");
                body.OpenElement(18, "div");
                body.AddAttribute(19, "class", "mb-3");
                body.OpenElement(20, "label");
                body.AddAttribute(21, "for", "type");
                body.AddAttribute(22, "class", "form-label");
                body.AddContent(23, UI.SelectDay_Label);
                body.CloseElement();
                body.AddMarkupContent(24, "\r\n            ");
                body.OpenComponent<InputSelect<int?>>(25);
                body.AddComponentParameter(26, "id", "selDay");
                body.AddComponentParameter(27, "class", "form-select");
                body.AddComponentParameter(28, "Value", selDay);
                body.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => { selDay = value; }));
                body.AddComponentParameter(30, "ValueExpression", (Expression<Func<int?>>)(() => selDay));
                body.AddComponentParameter(31, "ChildContent", (RenderFragment)(options =>
                {
                    // The without-day option, value -1, is hidden whenever _skipDayIndex is -1,
                    // whichever trip is selected. The day skip below, by contrast, applies only to
                    // the trip passed to ShowModal.
                    if (_skipDayIndex == null || _skipDayIndex.Value != -1)
                    {
                        options.OpenElement(32, "option");
                        options.AddAttribute(33, "value", "-1");
                        options.AddContent(34, UI.SelectDay_WithoutDay);
                        options.CloseElement();
                    }
                    if (actTrip != null)
                    {
                        // Option values are zero-based indexes into Days, not day numbers, so a
                        // three-day trip offers 0, 1 and 2.
                        for (int d = 0; d < actTrip.Days.Count(); d++)
                        {
                            var day = actTrip.Days?[d];
                            // With a trip of Id 5 and skipDayIndex 2 given to ShowModal, index 2
                            // is left out while trip 5 is selected, but every day of any other
                            // trip is listed.
                            if (_skipDayIndexTripId == actTripRow.Id && _skipDayIndex == d)
                                continue;

                            options.OpenElement(35, "option");
                            options.AddAttribute(36, "value", d);
                            options.AddContent(37, day.DayNumberFormated());
                            options.AddContent(38, " - ");
                            options.AddContent(39, day.DateFormated);
                            options.CloseElement();
                        }
                    }
                }));
                body.CloseComponent();
                body.CloseElement();
                body.AddMarkupContent(40, "\r\n        ");
                body.OpenElement(41, "div");
                body.AddAttribute(42, "class", "mb-3 form-check");
                body.OpenComponent<InputCheckbox>(43);
                body.AddComponentParameter(44, "class", "form-check-input");
                body.AddComponentParameter(45, "id", "copyDescription");
                body.AddComponentParameter(46, "Value", _copyDescription);
                body.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { _copyDescription = value; }));
                body.AddComponentParameter(48, "ValueExpression", (Expression<Func<bool>>)(() => _copyDescription));
                body.CloseComponent();
                body.AddMarkupContent(49, "\r\n            ");
                body.OpenElement(50, "label");
                body.AddAttribute(51, "class", "form-check-label");
                body.AddAttribute(52, "for", "copyDescription");
                body.AddContent(53, UI.CreateCopyOfPoi_CopyDescription);
                body.CloseElement();
                body.CloseElement();
                body.AddMarkupContent(54, "\r\n        ");
                body.OpenElement(55, "div");
                body.AddAttribute(56, "class", "mb-3 form-check");
                body.OpenComponent<InputCheckbox>(57);
                body.AddComponentParameter(58, "class", "form-check-input");
                body.AddComponentParameter(59, "id", "copyPhotos");
                body.AddComponentParameter(60, "Value", _copyPhotos);
                body.AddComponentParameter(61, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { _copyPhotos = value; }));
                body.AddComponentParameter(62, "ValueExpression", (Expression<Func<bool>>)(() => _copyPhotos));
                body.CloseComponent();
                body.AddMarkupContent(63, "\r\n            ");
                body.OpenElement(64, "label");
                body.AddAttribute(65, "class", "form-check-label");
                body.AddAttribute(66, "for", "copyPhotos");
                body.AddContent(67, UI.CreateCopyOfPoi_CopyPhotos);
                body.CloseElement();
                body.CloseElement();
                body.AddMarkupContent(68, "\r\n\r\n        <div style=\"height:300px\"></div>");
            }));
            builder.AddAttribute(69, "FooterTemplate", (RenderFragment)(footer =>
            {
                footer.OpenComponent<BlazorBootstrap.Button>(70);
                footer.AddComponentParameter(71, "Color", BlazorBootstrap.ButtonColor.Secondary);
                footer.AddComponentParameter(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                footer.AddAttribute(73, "ChildContent", (RenderFragment)(text => text.AddContent(74, UI._Cancel)));
                footer.CloseComponent();
                footer.AddMarkupContent(75, "\r\n        ");
                footer.OpenComponent<BlazorBootstrap.Button>(76);
                footer.AddComponentParameter(77, "Color", BlazorBootstrap.ButtonColor.Primary);
                footer.AddComponentParameter(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelTrip));
                footer.AddAttribute(79, "ChildContent", (RenderFragment)(text => text.AddContent(80, UI.CreateCopyOfPoi_Title)));
                footer.CloseComponent();
            }));
            // ShowModal and HideModal call this captured reference; it is null before the first
            // render.
            builder.AddComponentReferenceCapture(81, value => modal = (DefaultModal)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Order matters here. The skip values must be stored before LoadTripsOnline builds its
        /// filter, and actTripRow must be settled before LoadActTrip reads it.
        /// </summary>
        public async Task ShowModal(int? skipTripIndex = -1, Trip trip = null, int? skipDayIndex = null)
        {
            _skipTripIndex = skipTripIndex;
            _skipDayIndex = skipDayIndex;
            _skipDayIndexTripId = trip?.Id;
            // Only a user who may edit the current trip gets that trip preselected. Otherwise, or
            // when the lookup finds no single row, the first trip of the loaded list is used, and
            // with an empty list there is no preselection.
            if (CurrentTripService.UserCanEditTrip())
            {
                actTripRow = await GetTripRowForId(trip.Id);
            }

            await LoadTripsOnline();

            if (actTripRow == null && trips.Count() > 0)
                actTripRow = trips[0];

            selTrip = actTripRow?.Id;

            // LoadActTrip only fetches when _actTrip is null, so a trip loaded at an earlier opening
            // and its chosen day are dropped first.
            _actTrip = null;
            selDay = null;
            await LoadActTrip();

            await modal.ShowAsync();
        }


        /// <summary>
        /// Only the list is refreshed; the selected row, the loaded trip and the chosen day are
        /// kept.
        /// </summary>
        private async Task OnFiltering(string value)
        {
            filterName = value;

            await LoadTripsOnline();
        }

        /// <summary>
        /// Clearing the selection (null or -1) only records it in selTrip. actTripRow and the
        /// loaded trip stay, so the day list still shows the previous trip's days.
        /// </summary>
        private async Task OnSelectedTripChanged(int? value)
        {
            selTrip = value;
            if (value == null || value == -1)
            {
                return;
            }

            actTripRow = await GetTripRowForId(value.Value);
            // The cached trip is reset first, because LoadActTrip skips loading while _actTrip is
            // set; a day chosen in the former trip is dropped with it.
            _actTrip = null;
            selDay = null;
            await LoadActTrip();

        }


        /// <summary>
        /// Fetches the full trip, with its Days, by the row's Guid. It does nothing when a trip is
        /// already cached or no row is selected, which is why callers set _actTrip to null first.
        /// </summary>
        private async Task LoadActTrip()
        {
            if (_actTrip == null && actTripRow!=null)
                _actTrip = await TalriNoService.GetTrip(actTripRow.Guid);
        }


        /// <summary>
        /// Requests page 1 of 20 trips matching filterName, newest start date first. Further
        /// matches are not shown until the filter narrows the results.
        /// </summary>
        private async Task LoadTripsOnline()
        {
            DataViewRequestFilter<TripFilter> request = new DataViewRequestFilter<TripFilter>();
            request.Filter = new TripFilter();
            request.Filter.Fulltext = filterName;
            // Ausblendung wenn es kommt von einem Trip des updated wird
            if (_skipTripIndex != null)
            {
                // For example, ShowModal() with the default -1 excludes nothing, while a value of
                // 7 sends IgnorId [7].
                if (_skipTripIndex.Value > 0)
                {
                    request.Filter.IgnorId = new List<int>();
                    request.Filter.IgnorId.Add(_skipTripIndex.Value);
                }
            }

            request.PageIndex = 1;
            request.PageSize = 20;

            request.SortName = "dateofstart";
            request.SortAsc = false;
            var result = await TalriNoService.GetTrips(request);
            // A missing Data list becomes an empty one, so the count and index checks in ShowModal
            // see zero trips rather than null.
            trips = result.Data?.ToList() ?? new List<TripRow>();
        }

        /// <summary>
        /// The modal is hidden before the callback is invoked, so the caller's handler runs with
        /// the dialog already closed. The values are passed as they are, without checking that a
        /// trip or day was chosen.
        /// </summary>
        public async Task SelTrip()
        {
            await HideModal();
            await ReturnSelectedTripDay.InvokeAsync((selTrip, selDay, _copyDescription, _copyPhotos));
        }


    

        private async Task HideModal()
        {
            await modal.HideAsync();
        }




        /// <summary>
        /// Closes the dialog without invoking ReturnSelectedTripDay, so the caller is not notified.
        /// </summary>
        private async Task Cancel()
        {
            await HideModal();
        }

        /// <summary>
        /// Looks up a trip by Id through the same GetTrips search. A row is returned only when
        /// exactly one comes back, otherwise null. In that case ShowModal falls back to the first
        /// listed trip, and OnSelectedTripChanged ends up with no loaded trip and no days.
        /// </summary>
        private async Task<TripRow?> GetTripRowForId(int tripId)
        {
            DataViewRequestFilter<TripFilter> request = new DataViewRequestFilter<TripFilter>();
            request.Filter = new TripFilter();
            request.Filter.Id = new List<int>() { tripId };
            request.PageIndex = 1;
            request.PageSize = 30;
            request.SortName = "dateofstart";
            request.SortAsc = false;
            var r = await TalriNoService.GetTrips(request);
            if (r.Data != null && r.Data.Count() == 1)
            {
                return r.Data.First();
            }

            return null;
        }
    }






}
