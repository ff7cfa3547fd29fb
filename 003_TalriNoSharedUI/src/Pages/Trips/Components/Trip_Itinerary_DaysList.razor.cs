using Microsoft.AspNetCore.Components;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Trips.Components;

/// <summary>
/// Collapsible list of the current trip's days. Clicking an entry reloads the trip with the
/// itinerary tab open at that day.
/// </summary>
public class Trip_Itinerary_DaysList : JSComponentBase
{
    [Inject] private NavigationManager NavigationManager { get; set; }

    [Inject] private ICurrentTripService CurrentTripService { get; set; }


    protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::TalriNo.SharedUI.Components.CollapsibleSection>(0);
        __builder.AddAttribute(1, "Title", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((string)(TalriNo.SharedUI.Resources.UI.Trip_Overview_DayOverview)));
        __builder.AddAttribute(2, "IsCollapsed", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((bool)(true)));
        __builder.AddAttribute(3, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenElement(4, "div");
            __builder2.AddAttribute(5, "class", "list-group list-group-flush");
            
            // Trip is read without a null check, so a trip must be loaded before this list
            // renders.
            foreach (var day in CurrentTripService.Trip.Days)
            {
                __builder2.OpenElement(6, "button");
                // In C# a foreach loop gets a fresh variable on each pass, so each button's
                // handler captures its own day.
                __builder2.AddAttribute(7, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => { NavigateToDay(day); }));
                __builder2.AddAttribute(8, "type", "button");
                __builder2.AddAttribute(9, "class", "list-group-item list-group-item-action");

                __builder2.OpenElement(10, "div");
                __builder2.AddAttribute(11, "class", "d-flex flex-column");

                __builder2.OpenElement(12, "div");
                __builder2.AddAttribute(13, "style", "font-size: 0.7rem;");
                __builder2.AddAttribute(14, "class", "text-secondary");
                __builder2.AddContent(15, day.DayNumberFormated());
                __builder2.AddContent(16, " - ");
                __builder2.AddContent(17, day.DateFormated);
                __builder2.CloseElement();

                __builder2.AddMarkupContent(18, "\r\n                        ");
                __builder2.OpenElement(19, "div");
                __builder2.OpenElement(20, "span");
                __builder2.AddAttribute(21, "class", "fw-bold");
                __builder2.AddContent(22, day.TitleOrGenericTitle());
                __builder2.CloseElement();
                // The fragment is built for every day but added only when sums exist. It also
                // renders nothing by itself for a null or empty list.
                var formattedRouteInfo = GetFormattedRouteInfo(day.RouteSums);

                if (day.RouteSums != null && day.RouteSums.Count > 0)
                {
                    __builder2.OpenElement(23, "span");
                    __builder2.AddAttribute(24, "class", "text-secondary");
                    __builder2.AddContent(25, " - ");
                    __builder2.AddContent(26, formattedRouteInfo);
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();

                __builder2.CloseElement();
                __builder2.CloseElement();
            }


            __builder2.CloseElement();
        }
        ));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Renders each route sum as its transport icon plus the formatted length, with " | " between
    /// sums. Two sums give "icon1 len1 | icon2 len2", and none gives nothing.
    /// </summary>
    RenderFragment GetFormattedRouteInfo(IList<RouteSum>? routeSums)
    {
        return new RenderFragment(builder =>
        {
            if (routeSums == null || routeSums.Count == 0)
                return;

            // The sequence numbers stay fixed inside the loop because each one marks a source
            // position, not an item.
            for (int i = 0; i < routeSums.Count; i++)
            {
                if (i > 0)
                    builder.AddContent(0, " | ");

                builder.AddContent(1, TransportHelper.GetTransportIcon(routeSums[i].RouteType));
                // LengthFormated is called through the IRoutingInfo view of the sum.
                builder.AddContent(2, " " + ((IRoutingInfo)routeSums[i]).LengthFormated());
            }
        });
    }

    private void NavigateToDay(Day day)
    {
        // This is the day's position in Days at click time. If the day is no longer in the list,
        // IndexOf returns -1, and that value is passed on as SelectDayIndex.
        var daysIndex = CurrentTripService.Trip.Days.IndexOf(day);

        CurrentTripService.ReloadTrip(new TripUIParams
        {
            tripTabIndex = enmTripTabIndex.Itinerary,
            SelectDayIndex = daysIndex
        });
    }
}
