/*
 * Renders the overview tab of the current trip: an optional main photo, a statistics box with day
 * count, start date and one RoutingInfo per route sum, a collapsible description, a warning when
 * there are no points of interest, the day list and the photo section. The photo header and
 * Trip_Photos are skipped when LoadedOfflineVersion is true. All values are read from
 * CurrentTripService on each render. The TripReloaded subscription makes a reload trigger a new
 * render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TalriNo.Shared;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Components;
using TalriNo.SharedUI.Components.ResponsiveMenu;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Pages.Trips.Components;

public class Trip_Overview : JSComponentBase
{

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "right-content pt-3");

        // A null LoadedOfflineVersion counts as online, so the photo is skipped only when the flag
        // is explicitly true.
        if ((CurrentTripService.LoadedOfflineVersion == null) || !CurrentTripService.LoadedOfflineVersion.Value)
        {
            if (!string.IsNullOrEmpty(CurrentTripService.Trip ?.MainPhotoGuid))
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "row my-2");

                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "col");
                builder.OpenComponent<TDImage>(6);
                builder.AddAttribute(7, "MainTripImage", true);
                builder.AddAttribute(8, "width", 0);
                builder.AddAttribute(9, "height", 500);
                builder.AddAttribute(10, "styleParam", "height: 250px; width: 100%; object-fit: cover;");
                builder.AddAttribute(11, "noImageSrc", "_content/TalriNo.SharedUI/img/nophoto.jpg");
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
            }
        }


        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "row statistic alert alert-info");

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "col");

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "info d-inline-block     ");

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "value");
        builder.AddContent(20, CurrentTripService.Trip ?.Days.Count);
        builder.CloseElement();

        builder.AddMarkupContent(21, "\r\n                ");

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "title");
        builder.AddContent(24, UI.Trip_Overview_DaysCount);
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(25, "\r\n            ");

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "info d-inline-block     ");
        
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "value");
        builder.AddContent(30, TextHelper.FormatDateShort(CurrentTripService.Trip ?.DateOfStart));
        builder.CloseElement();

        builder.AddMarkupContent(31, "\r\n                ");

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "title");
        builder.AddContent(34, UI.Trip_Overview_DayOfStart);
        builder.CloseElement();

        builder.CloseElement();

        // The lifted comparison is false when RouteSums is null, so a trip without route sums
        // renders no RoutingInfo entries.
        if (CurrentTripService.Trip.RouteSums?.Count > 0)
        {

            foreach(var routeSum in CurrentTripService.Trip.RouteSums)
            {
                // Each routing info reuses sequence 35 and has no key, so the entries are diffed
                // by position.
                builder.OpenComponent<RoutingInfo>(35);
                builder.AddAttribute(36, "routingInfo", (IRoutingInfo)routeSum);
                builder.CloseComponent();
            }
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(37, "\r\n\r\n    ");

        builder.OpenComponent<CollapsibleSection>(38);
        builder.AddAttribute(39, "Title", UI.Trip_Overview_DescriptionTitle);
        // Only an exactly empty Description starts the section collapsed. The same test below
        // chooses between the PlainText body and the no-description note, so a null Description
        // goes through PlainText.
        builder.AddAttribute(40, "IsCollapsed", CurrentTripService.Trip?.Description == "");
        builder.AddAttribute(41, "ChildContent", (RenderFragment)(content => {
            {

                if (CurrentTripService.Trip?.Description != "")
                {
                    content.OpenElement(42, "div");
                    content.AddAttribute(43, "class", "row mb-3");

                    content.OpenElement(44, "div");
                    content.AddAttribute(45, "class", "col");
                    content.OpenComponent<PlainText>(46);
                    content.AddAttribute(47, "text", CurrentTripService.Trip?.Description);
                    content.CloseComponent();
                    content.CloseElement();

                    content.CloseElement();
                }
                else
                {
                    content.OpenElement(48, "div");
                    content.AddAttribute(49, "class", "nocontent-info");
                    content.AddContent(50, UI.Trip_Overview_NoDescription);
                    content.CloseElement();
                }
            }
        }
        ));
        // Keying the section by the trip's BlazorKey makes Blazor discard the old instance when
        // the key changes. A new one is created and receives IsCollapsed for the reloaded trip.
        builder.SetKey(CurrentTripService.Trip.BlazorKey);
        builder.CloseComponent();

        // The warning appears only when both PoisWithoutDay and Pois are empty. The resource text
        // is cast to MarkupString, so it is inserted as HTML rather than escaped.
        if (CurrentTripService.Trip.PoisWithoutDay.Count == 0 && CurrentTripService.Trip.Pois.Count == 0)
        {
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "alert alert-warning");
            builder.AddAttribute(53, "role", "alert");
            builder.AddContent(54, (MarkupString)UI.Trip_Overview_NoPoi);
            builder.CloseElement();

        }

        // The day list gets no parameters; it reads the trip from the service itself.
        builder.OpenComponent<Trip_Itinerary_DaysList>(55);
        builder.CloseComponent();


        if ((CurrentTripService.LoadedOfflineVersion == null) ||!CurrentTripService.LoadedOfflineVersion.Value)
        {
            builder.OpenComponent<Trip_Photos>(56);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Subscribing here ties re-rendering to the service: every TripReloaded event calls
    /// StateHasChanged so the overview shows the reloaded trip.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        CurrentTripService.TripReloaded += OnReloadTrip;
    }

    private void OnReloadTrip()
    {
        StateHasChanged();
    }

    /// <summary>
    /// Removing the handler on disposal stops the service from holding a reference to this
    /// component and from calling StateHasChanged on it afterwards.
    /// </summary>
    protected override async ValueTask DisposeAsyncCore(bool disposing)
    {
        if (disposing)
        {
            CurrentTripService.TripReloaded -= OnReloadTrip; // Deabonnieren
        }
        await base.DisposeAsyncCore(disposing);
    }
}
