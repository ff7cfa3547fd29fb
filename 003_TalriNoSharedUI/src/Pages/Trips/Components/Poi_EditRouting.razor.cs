/*
 * Edits how a point of interest is reached from the previous one, inside a modal dialog. ShowModal
 * copies the poi's route fields into component state, opens the modal, then loads the duration
 * input. Update builds a PoiUpdateRoute from that state and sends it through CurrentTripService.
 * On success it closes the modal and reloads the trip on the itinerary tab, with the poi's day and
 * the poi selected. ShowModal must run before Update, because Update reads _poi.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System;
using System.Net.Http.Json;
using System.Reflection.PortableExecutable;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Reflection.Metadata;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;
using static System.Runtime.InteropServices.JavaScript.JSType;
using static TalriNo.SharedUI.Pages.Trips.Components.Poi_Edit;
using Microsoft.AspNetCore.Components.Forms;
using System.Linq.Expressions;

namespace TalriNo.SharedUI.Pages.Trips.Components
{
    public partial class Poi_EditRouting : BaseAPIComponent
    {
        Modal modal = default!;
        InputDuration inputDuration = default!;
        Poi _poi = default!;

        string WindowTitle = UI.Poi_EditRouting_Title;

        #region ROUTE
        /// <summary>
        /// Held in kilometres for editing, while the poi stores metres.
        /// </summary>
        decimal? _routeToPrevPoi_Length { get; set; } = null;
        int? _routeToPrevPoi_Duration { get; set; } = null;
        string? _routeToPrevPoi_Comment { get; set; } = null;
        enmPoiRouteTransportType _routeTransportType { get; set; }
        enmPoiRouteType _routeType { get; set; }
        bool _routeOwnLengthDuration { get; set; }
        #endregion

        [Parameter]
        public EventCallback<PoiUpdate> UpdateGPS { get; set; }

        [Parameter]
        public EventCallback CancelGPS { get; set; }


        public async Task ShowModal(Poi poi)
        {
            _poi = poi;

            // Metres become kilometres: a stored 2500 shows as 2.5.
            this._routeToPrevPoi_Length = poi.RouteToPrevPoi_Length.HasValue ? ((decimal)poi.RouteToPrevPoi_Length) / 1000 : null;
            this._routeToPrevPoi_Comment = poi.RouteToPrevPoi_Comment;
            this._routeTransportType = poi.RouteTransportType;
            this._routeType = poi.RouteType;
            this._routeOwnLengthDuration = poi.RouteToPrevPoi_OwnLengthDuration;

            await modal.ShowAsync();

            // The duration is put into the input only in the cases where Update reads it back.
            if (_routeOwnLengthDuration || _routeType == enmPoiRouteType.own || _routeType == enmPoiRouteType.asTheCrowFlies)
            {
                inputDuration.ValueInSeconds = poi.RouteToPrevPoi_Duration;
            }
        }

        private async Task HideModal()
        {
            await modal.HideAsync();
        }

        /// <summary>
        /// Cancel only hides the modal; the edited values stay in state until the next ShowModal
        /// overwrites them.
        /// </summary>
        private async Task Cancel()
        {
            await HideModal();
        }

        private async Task Update()
        {
            var pur = new PoiUpdateRoute();

            pur.Id = _poi.Id;
            pur.ConcurrencyCheck = _poi.ConcurrencyCheck;
            pur.RouteTransportType = _routeTransportType;
            pur.RouteType = _routeType;
            pur.RouteToPrevPoi_OwnLengthDuration = _routeOwnLengthDuration;

            //Store own length and duration (outside app calculated values)
            if (_routeOwnLengthDuration || _routeType == enmPoiRouteType.own)
            {
                // Kilometres go back to metres with truncation: 2.5004 becomes 2500.4, then 2500.
                pur.RouteToPrevPoi_Length = this._routeToPrevPoi_Length.HasValue ? (int)(this._routeToPrevPoi_Length.Value * 1000) : null;
            }
            // Duration is also kept for straight-line routes, while length is sent only for own
            // values or own routes; otherwise these fields stay unset on the update.
            if (_routeOwnLengthDuration || _routeType == enmPoiRouteType.own || _routeType == enmPoiRouteType.asTheCrowFlies)
            {
                pur.RouteToPrevPoi_Duration = inputDuration.ValueInSeconds;
            }

            pur.RouteToPrevPoi_Comment = this._routeToPrevPoi_Comment;


            // On a false result the modal stays open with the entered values and nothing is
            // reloaded.
            if (await CurrentTripService.PoiUpdateRouteOwn(pur, _poi.Day))
            {
                await HideModal();

                await Task.Delay(300);

                // The selected day falls back to index 0 when the poi has no day.
                await CurrentTripService.ReloadTrip(new TripUIParams
                {
                    tripTabIndex = enmTripTabIndex.Itinerary,
                    SelectDayIndex = _poi.Day?.OrderIndex() ?? 0,
                    SelectedPoiId = pur.Id
                });
            }
        }

        private void OnRouteTransportTypeChange(enmPoiRouteTransportType selectedValue)
        {
            // Choosing a transport type also resets the route type to that type's default, or to
            // the enum's default value when none is returned.
            this._routeTransportType = selectedValue;

            //Change RouteType when select RouteTransportType
            this._routeType = (Poi.GetDefaultRouteTypeForRouteTransportType(selectedValue) ?? default);
        }
    }
}
