/*
 * Renders a collapsible list, collapsed at first, with one button per day of the current trip.
 * Each button shows the day number, date and title. When the day has route sums, it also shows a
 * transport icon and length for each route, built by GetFormattedRouteInfo as a nested render
 * fragment. Clicking a button passes its day to NavigateToDay, which reloads the trip with the
 * itinerary tab open at that day's position.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Trips.Components;

public class Trip_Itinerary_DaysList : JSComponentBase
{
    [Inject] private NavigationManager NavigationManager { get; set; }

    [Inject] private ICurrentTripService CurrentTripService { get; set; }


    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CollapsibleSection>(0);
        builder.AddAttribute(1, "Title", UI.Trip_Overview_DayOverview);
        builder.AddAttribute(2, "IsCollapsed", true);
        // The child content is a lambda, so the buttons are rebuilt from
        // CurrentTripService.Trip.Days each time the section renders its content.
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => {
            content.OpenElement(4, "div");
            content.AddAttribute(5, "class", "list-group list-group-flush");
            
            // The same sequence numbers repeat in every iteration and the buttons carry no key, so
            // the renderer matches buttons to days by position.
            foreach (var day in CurrentTripService.Trip.Days)
            {
                content.OpenElement(6, "button");
                // The lambda captures the loop's own day variable, so each button passes its own
                // day rather than the last one.
                content.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { NavigateToDay(day); }));
                content.AddAttribute(8, "type", "button");
                content.AddAttribute(9, "class", "list-group-item list-group-item-action");

                content.OpenElement(10, "div");
                content.AddAttribute(11, "class", "d-flex flex-column");

                content.OpenElement(12, "div");
                content.AddAttribute(13, "style", "font-size: 0.7rem;");
                content.AddAttribute(14, "class", "text-secondary");
                content.AddContent(15, day.DayNumberFormated());
                content.AddContent(16, " - ");
                content.AddContent(17, day.DateFormated);
                content.CloseElement();

                content.AddMarkupContent(18, "\r\n                        ");
                content.OpenElement(19, "div");
                content.OpenElement(20, "span");
                content.AddAttribute(21, "class", "fw-bold");
                content.AddContent(22, day.TitleOrGenericTitle());
                content.CloseElement();
                var formattedRouteInfo = GetFormattedRouteInfo(day.RouteSums);

                // This check keeps the " - " separator out when there are no routes, since the
                // fragment itself then renders nothing.
                if (day.RouteSums != null && day.RouteSums.Count > 0)
                {
                    content.OpenElement(23, "span");
                    content.AddAttribute(24, "class", "text-secondary");
                    content.AddContent(25, " - ");
                    content.AddContent(26, formattedRouteInfo);
                    content.CloseElement();
                }
                content.CloseElement();

                content.CloseElement();
                content.CloseElement();
            }


            content.CloseElement();
        }
        ));
        builder.CloseComponent();
    }

    /// <summary>
    /// Joins the route sums into one line. For two sums the output is icon, space, first length,
    /// then " | ", icon, space, second length. Null or empty input gives a fragment that renders
    /// nothing.
    /// </summary>
    RenderFragment GetFormattedRouteInfo(IList<RouteSum>? routeSums)
    {
        return new RenderFragment(builder =>
        {
            if (routeSums == null || routeSums.Count == 0)
                return;

            for (int i = 0; i < routeSums.Count; i++)
            {
                if (i > 0)
                    builder.AddContent(0, " | ");

                builder.AddContent(1, TransportHelper.GetTransportIcon(routeSums[i].RouteType));
                builder.AddContent(2, " " + ((IRoutingInfo)routeSums[i]).LengthFormated());
            }
        });
    }

    /// <summary>
    /// The index comes from IndexOf on the same Days list the buttons were built from. It is passed
    /// as SelectDayIndex so the itinerary tab opens at that day.
    /// </summary>
    private void NavigateToDay(Day day)
    {
        var daysIndex = CurrentTripService.Trip.Days.IndexOf(day);

        CurrentTripService.ReloadTrip(new TripUIParams
        {
            tripTabIndex = enmTripTabIndex.Itinerary,
            SelectDayIndex = daysIndex
        });
    }
}
