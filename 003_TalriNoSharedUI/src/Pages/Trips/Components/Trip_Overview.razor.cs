using Microsoft.AspNetCore.Components;
using TalriNo.Shared;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Components.ResponsiveMenu;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Pages.Trips.Components;

/// <summary>
/// Overview tab: main photo, day count, start date, route totals, description, a hint when the trip
/// has no places, the day list and the photos. It re-renders whenever the trip is reloaded.
/// </summary>
public class Trip_Overview : JSComponentBase
{

    protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "right-content pt-3");

        // A null LoadedOfflineVersion counts as online. The main photo is shown only when the trip
        // is not the offline copy.
        if ((CurrentTripService.LoadedOfflineVersion == null) || !CurrentTripService.LoadedOfflineVersion.Value)
        {
            // A null trip or an empty MainPhotoGuid skips the photo row entirely.
            if (!string.IsNullOrEmpty(CurrentTripService.Trip ?.MainPhotoGuid))
            {
                __builder.OpenElement(2, "div");
                __builder.AddAttribute(3, "class", "row my-2");

                __builder.OpenElement(4, "div");
                __builder.AddAttribute(5, "class", "col");
                __builder.OpenComponent<TalriNo.SharedUI.Components.TDImage>(6);
                __builder.AddAttribute(7, "MainTripImage", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((bool)(true)));
                __builder.AddAttribute(8, "width", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((int)(0)));
                __builder.AddAttribute(9, "height", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((int)(500)));
                __builder.AddAttribute(10, "styleParam", "height: 250px; width: 100%; object-fit: cover;");
                __builder.AddAttribute(11, "noImageSrc", "_content/TalriNo.SharedUI/img/nophoto.jpg");
                __builder.CloseComponent();
                __builder.CloseElement();

                __builder.CloseElement();
            }
        }


        __builder.OpenElement(12, "div");
        __builder.AddAttribute(13, "class", "row statistic alert alert-info");

        __builder.OpenElement(14, "div");
        __builder.AddAttribute(15, "class", "col");

        __builder.OpenElement(16, "div");
        __builder.AddAttribute(17, "class", "info d-inline-block     ");

        __builder.OpenElement(18, "div");
        __builder.AddAttribute(19, "class", "value");
        // With a null trip the value renders empty.
        __builder.AddContent(20, CurrentTripService.Trip ?.Days.Count);
        __builder.CloseElement();

        __builder.AddMarkupContent(21, "\r\n                ");

        __builder.OpenElement(22, "div");
        __builder.AddAttribute(23, "class", "title");
        __builder.AddContent(24, TalriNo.SharedUI.Resources.UI.Trip_Overview_DaysCount);
        __builder.CloseElement();

        __builder.CloseElement();

        __builder.AddMarkupContent(25, "\r\n            ");

        __builder.OpenElement(26, "div");
        __builder.AddAttribute(27, "class", "info d-inline-block     ");
        
        __builder.OpenElement(28, "div");
        __builder.AddAttribute(29, "class", "value");
        __builder.AddContent(30, TextHelper.FormatDateShort(CurrentTripService.Trip ?.DateOfStart));
        __builder.CloseElement();

        __builder.AddMarkupContent(31, "\r\n                ");

        __builder.OpenElement(32, "div");
        __builder.AddAttribute(33, "class", "title");
        __builder.AddContent(34, TalriNo.SharedUI.Resources.UI.Trip_Overview_DayOfStart);
        __builder.CloseElement();

        __builder.CloseElement();

        // From here on Trip is dereferenced directly, so the rest of the view needs a loaded trip
        // even though earlier reads tolerate null.
        if (CurrentTripService.Trip.RouteSums?.Count > 0)
        {

            // Renders one RoutingInfo per route sum. A null or empty list renders none.
            foreach(var routeSum in CurrentTripService.Trip.RouteSums)
            {
                __builder.OpenComponent<TalriNo.SharedUI.Components.RoutingInfo>(35);
                __builder.AddAttribute(36, "routingInfo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((TalriNo.Shared.Models.IRoutingInfo)(TalriNo.Shared.Models.IRoutingInfo)(routeSum)));
                __builder.CloseComponent();
            }
        }

        __builder.CloseElement();
        __builder.CloseElement();

        __builder.AddMarkupContent(37, "\r\n\r\n    ");

        __builder.OpenComponent<global::TalriNo.SharedUI.Components.CollapsibleSection>(38);
        __builder.AddAttribute(39, "Title", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((string)(TalriNo.SharedUI.Resources.UI.Trip_Overview_DescriptionTitle)));
        // Only the empty string collapses the section. The check inside the content uses the same
        // comparison, and the two must stay in step.
        __builder.AddAttribute(40, "IsCollapsed", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((bool)(CurrentTripService.Trip?.Description == "")));
        __builder.AddAttribute(41, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            {

                if (CurrentTripService.Trip?.Description != "")
                {
                    __builder2.OpenElement(42, "div");
                    __builder2.AddAttribute(43, "class", "row mb-3");

                    __builder2.OpenElement(44, "div");
                    __builder2.AddAttribute(45, "class", "col");
                    __builder2.OpenComponent<TalriNo.SharedUI.Components.PlainText>(46);
                    __builder2.AddAttribute(47, "text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((string)(CurrentTripService.Trip?.Description)));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();

                    __builder2.CloseElement();
                }
                else
                {
                    __builder2.OpenElement(48, "div");
                    __builder2.AddAttribute(49, "class", "nocontent-info");
                    __builder2.AddContent(50, TalriNo.SharedUI.Resources.UI.Trip_Overview_NoDescription);
                    __builder2.CloseElement();
                }
            }
        }
        ));
        // When BlazorKey changes, Blazor replaces the section with a new instance, so its
        // collapsed state is rebuilt from the new trip.
        __builder.SetKey(CurrentTripService.Trip.BlazorKey);
        __builder.CloseComponent();

        // The hint appears only when the trip has no places at all, neither assigned to a day nor
        // without a day.
        if (CurrentTripService.Trip.PoisWithoutDay.Count == 0 && CurrentTripService.Trip.Pois.Count == 0)
        {
            __builder.OpenElement(51, "div");
            __builder.AddAttribute(52, "class", "alert alert-warning");
            __builder.AddAttribute(53, "role", "alert");
            // MarkupString inserts the resource text as raw HTML without encoding, so it may
            // contain markup.
            __builder.AddContent(54, (MarkupString)TalriNo.SharedUI.Resources.UI.Trip_Overview_NoPoi);
            __builder.CloseElement();

        }

        __builder.OpenComponent<global::TalriNo.SharedUI.Pages.Trips.Components.Trip_Itinerary_DaysList>(55);
        __builder.CloseComponent();


        // The photo galleries are left out for the offline copy, following the same rule as the
        // main photo.
        if ((CurrentTripService.LoadedOfflineVersion == null) ||!CurrentTripService.LoadedOfflineVersion.Value)
        {
            __builder.OpenComponent<global::TalriNo.SharedUI.Pages.Trips.Components.Trip_Photos>(56);
            __builder.CloseComponent();
        }

        __builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // This handler must be removed again in DisposeAsyncCore. Otherwise the service keeps
        // calling StateHasChanged on a disposed component.
        CurrentTripService.TripReloaded += OnReloadTrip;
    }

    private void OnReloadTrip()
    {
        StateHasChanged();
    }

    protected override async ValueTask DisposeAsyncCore(bool disposing)
    {
        if (disposing)
        {
            CurrentTripService.TripReloaded -= OnReloadTrip; // Deabonnieren
        }
        await base.DisposeAsyncCore(disposing);
    }
}
