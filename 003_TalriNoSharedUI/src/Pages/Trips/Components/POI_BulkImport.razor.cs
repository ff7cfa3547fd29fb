/*
 * Shows a modal dialog that reads the waypoints (wpt elements) of a chosen GPX file and inserts
 * each one as a place in a trip, either into a selected day or with no day. ShowModal must run
 * first: it stores the trip, preselects the day, clears any earlier parse result and opens the
 * dialog. Picking a file fills parsedPoints, which controls both the count message and whether the
 * import button is enabled. Process inserts the points one by one through CurrentTripService,
 * hides the dialog and reloads the trip on the matching tab. While the dialog is visible, the exit
 * guard blocks leaving the page.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System.Linq.Expressions;
using System.Xml.Linq;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Trips.Components
{
    public class POI_BulkImport : ProtectCloseComponentBase
    {
        /// <summary>
        /// Caps the number of waypoints taken from one file. Take in OnFileChanged silently drops
        /// anything after the first 200 in document order.
        /// </summary>
        private const int MAX_IMPORTED_ITEMS = 200;

        /// <summary>
        /// Both references are filled by reference capture during rendering, so they stay null
        /// until the component has rendered once.
        /// </summary>
        private DefaultModal modal;
        private LoadingBox loadingBox;

        private Trip currentTrip;
        /// <summary>
        /// Holds a day Id, or -1 for "without day", which matches the value of the first option in
        /// the select.
        /// </summary>
        private int? selDayId;
        /// <summary>
        /// Has three states: null means no file has been read (no message, import disabled), empty
        /// means reading failed or the file had no wpt (error message), and non-empty shows the
        /// count and enables import.
        /// </summary>
        private List<WaypointData> parsedPoints;

        /// <summary>
        /// Body and footer are passed as render fragments of this component, so they re-render from
        /// its current fields.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DefaultModal>(0);
            builder.AddComponentParameter(1, "Title", "Hromadný import míst");
            builder.AddComponentParameter(2, "Size", ModalSize.Large);
            builder.AddAttribute(3, "BodyTemplate", (RenderFragment)BuildBody);
            builder.AddAttribute(4, "FooterTemplate", (RenderFragment)BuildFooter);
            builder.AddComponentReferenceCapture(5, value => modal = (DefaultModal)value);
            builder.CloseComponent();
        }

        private void BuildBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LoadingBox>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildBodyContent);
            builder.AddComponentReferenceCapture(2, value => loadingBox = (LoadingBox)value);
            builder.CloseComponent();
        }

        private void BuildBodyContent(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<p class=\"mb-3\">Importujte místa (wpt) z GPX souboru do vybraného dne.</p>");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md-6 mb-3");
            builder.AddMarkupContent(5, "<label for=\"gpxFile\" class=\"form-label\">Vyber GPX soubor</label>");
            builder.OpenComponent<InputFile>(6);
            builder.AddComponentParameter(7, "id", "gpxFile");
            builder.AddComponentParameter(8, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnFileChanged));
            builder.AddComponentParameter(9, "accept", ".gpx");
            builder.AddComponentParameter(10, "class", "form-control");
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col-md-6 mb-3");
            builder.AddMarkupContent(13, "<label for=\"selDay\" class=\"form-label\">Importovat do dne</label>");
            builder.OpenComponent<InputSelect<int?>>(14);
            builder.AddComponentParameter(15, "id", "selDay");
            builder.AddComponentParameter(16, "class", "form-select");
            builder.AddComponentParameter(17, "Value", selDayId);
            builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<int?>(this, new Action<int?>(value => selDayId = value)));
            builder.AddComponentParameter(19, "ValueExpression", (Expression<Func<int?>>)(() => selDayId));
            builder.AddComponentParameter(20, "ChildContent", (RenderFragment)BuildDayOptions);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            if (parsedPoints != null)
            {
                if (parsedPoints.Count > 0)
                {
                    builder.OpenElement(21, "div");
                    builder.AddAttribute(22, "class", "mb-3");
                    builder.OpenElement(23, "p");
                    builder.AddMarkupContent(24, "Počet načtených míst: ");
                    builder.AddContent(25, parsedPoints.Count);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    // Shown both for a file with no waypoints and for a file that failed to load
                    // or parse.
                    builder.AddMarkupContent(26, "<div class=\"mb-3 text-danger\">Nepodařilo se načíst žádné místo z GPX souboru.</div>");
                }
            }
        }

        private void BuildDayOptions(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "option");
            // This option's "-1" is the same value that ShowModal sets when no day is given and
            // that Process treats as importing without a day.
            builder.AddAttribute(1, "value", "-1");
            builder.AddContent(2, UI.SelectDay_WithoutDay);
            builder.CloseElement();

            // Each option's value is the day's Id, not its position, so selDayId can be matched
            // against Day.Id in Process.
            foreach (var d in currentTrip.Days)
            {
                builder.OpenElement(3, "option");
                builder.AddAttribute(4, "value", d.Id);
                builder.AddContent(5, d.DayNumberFormated());
                builder.AddMarkupContent(6, " – ");
                builder.AddContent(7, d.DateFormated);
                builder.CloseElement();
            }
        }

        private void BuildFooter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Button>(0);
            builder.AddComponentParameter(1, "Color", ButtonColor.Secondary);
            builder.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, UI._Cancel)));
            builder.CloseComponent();

            builder.OpenComponent<Button>(4);
            builder.AddComponentParameter(5, "Color", ButtonColor.Primary);
            // Uses the same condition as the early return in Process, so an empty or missing parse
            // cannot start an import.
            builder.AddComponentParameter(6, "Disabled", parsedPoints == null || parsedPoints.Count == 0);
            builder.AddComponentParameter(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Process));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "Importuj místa")));
            builder.CloseComponent();
        }

        public async Task ShowModal(Trip trip, Day day = null)
        {
            currentTrip = trip;
            // For example, passing a day with Id 7 preselects 7, and passing no day gives -1,
            // which selects "without day".
            selDayId = day?.Id ?? -1;
            // Clearing this resets the dialog on reopen: no count message appears and the import
            // button is disabled.
            parsedPoints = null;

            await modal.ShowAsync();
        }

        private async Task OnFileChanged(InputFileChangeEventArgs e)
        {
            var file = e.File;

            try
            {
                // Allows up to 10,485,760 bytes (10 MB). A larger file throws here and ends in the
                // catch below.
                using var stream = file.OpenReadStream(maxAllowedSize: 10 * 1024 * 1024);
                var xml = await XDocument.LoadAsync(stream, LoadOptions.None, CancellationToken.None);

                // Matches wpt by local name, so the GPX namespace does not matter, and reads name
                // and desc from the waypoint's own namespace. A missing lat or lon throws on the
                // cast, and so does a non-numeric value. Either failure discards the whole file. A
                // missing name becomes "–" and a missing desc becomes an empty string.
                parsedPoints = xml.Descendants()
                    .Where(x => x.Name.LocalName == "wpt")
                    .Select(x => new WaypointData
                    {
                        Lat = (double)x.Attribute("lat"),
                        Lon = (double)x.Attribute("lon"),
                        Name = (string)x.Element(x.Name.Namespace + "name") ?? "–",
                        Desc = (string)x.Element(x.Name.Namespace + "desc") ?? ""
                    })
                    .Take(MAX_IMPORTED_ITEMS)
                    .ToList();
            }
            catch
            {
                // On any failure the list is set to empty rather than null, so the error message
                // is shown and import stays disabled.
                parsedPoints = new List<WaypointData>();
            }
        }

        private async Task Process()
        {
            if (parsedPoints == null || parsedPoints.Count == 0)
                return;

            loadingBox.Start();

            // A value of -1 gives no target day. Any other Id is looked up among the trip's days,
            // and if none matches, FirstOrDefault also gives null, so the places are added without
            // a day.
            var targetDay = selDayId == -1
                ? null
                : currentTrip.Days.FirstOrDefault(d => d.Id == selDayId.Value);

            // Places are inserted one at a time and in file order. If an insert throws, the loop
            // stops with an error notice; the places already inserted stay and the reload below
            // shows them.
            try
            {
                foreach (var wp in parsedPoints)
                {
                    // Each waypoint becomes a standalone point that is not part of a route, tied
                    // to the trip and, when one was found, to the target day.
                    PoiInsert insertData = new()
                    {
                        TripId = currentTrip.Id,
                        DayId = targetDay?.Id,
                        Title = wp.Name,
                        Description = wp.Desc,
                        Latitude = wp.Lat,
                        Longitude = wp.Lon,
                        RouteTransportType = enmPoiRouteTransportType.space,
                        RouteType = enmPoiRouteType.not_route
                    };

                    await CurrentTripService.InsertPoi(insertData, targetDay);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown. Execution then continues to hide the dialog
                // and reload the trip anyway.
                NotificationService.AddNotification(enmNotificationType.Error, "Hromadný import míst", ex.Message);
            }

            // The dialog is hidden before the reload, with a 300 ms pause between the two steps.
            await modal.HideAsync();
            await Task.Delay(300);

            // After a day import, the Itinerary tab opens with that day's index selected;
            // otherwise the tab for places without a day opens. No place is selected in either
            // case.
            TripUIParams par = new()
            {
                tripTabIndex = targetDay != null ? enmTripTabIndex.Itinerary : enmTripTabIndex.PoisWithoutDay,
                SelectDayIndex = targetDay?.OrderIndex(),
                SelectedPoiId = null,
            };
            await CurrentTripService.ReloadTrip(par);

            loadingBox.Stop();
        }

        private async Task Cancel()
        {
            await modal.HideAsync();
        }

        /// <summary>
        /// While the dialog is open, leaving is refused and the default exit notice is shown;
        /// otherwise leaving is allowed.
        /// </summary>
        protected override async Task<bool> BeforeExitHandler()
        {
            if (modal.IsModalVisible)
            {
                ShowDefaultExitNotification();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Holds one parsed waypoint between reading the file and importing it. Name and Desc
        /// default to an empty string.
        /// </summary>
        private class WaypointData
        {
            public double Lat { get; set; }
            public double Lon { get; set; }
            public string Name { get; set; } = "";
            public string Desc { get; set; } = "";
        }
    }
}
