/*
 * Renders a trip's itinerary as a small nav bar with a day dropdown and an add-day link, followed
 * by one Bootstrap tab per day, and keeps the selected day index in
 * CurrentTripService.TripUIParams in step with those controls, the URL and the map. A tab click
 * goes through OnDayChange, which stores the index, refreshes the URL parameters, tells browser
 * script, and zooms the map to that day. The dropdown and script calls through SetTabToActiveDay
 * only ask the Tabs component to show a tab by position. When the service reloads the trip, the
 * component re-renders and then shows the selected tab by name. A .NET object reference is created
 * at initialization, passed to script after the first render, and disposed along with the reload
 * subscription.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Trips.Components;

public class Trip_Itinerary : JSComponentBase
{
    private DotNetObjectReference<Trip_Itinerary>? objRef;

    public Tabs tabs;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", "nav justify-content-end mt-1");
        // The dropdown appears only for trips with more than four days; with no trip loaded the
        // lifted comparison is false, so it is hidden.
        if (CurrentTripService.Trip?.Days.Count > 4)
        {
            builder.OpenElement(2, "li");
            builder.AddAttribute(3, "class", "nav-item d-flex align-items-center");
            builder.OpenElement(4, "select");
            builder.AddAttribute(5, "id", "selDay");
            builder.AddAttribute(6, "value", CurrentTripService.TripUIParams.SelectDayIndex);
            builder.AddAttribute(7, "class", "form-select m-1");
            // Changes are routed through OnSelDayInComboboxChanged, which parses the option value
            // back into an index.
            builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSelDayInComboboxChanged));
            if (CurrentTripService.Trip?.Days != null)
            {
                for (int dayIndex = 0; dayIndex < CurrentTripService.Trip.Days.Count; dayIndex++)
                {
                    var day = CurrentTripService.Trip.Days[dayIndex];
                    builder.OpenElement(9, "option");
                    // Option values are zero-based day indexes, so the third day has value 2, the
                    // same number used as its tab's Name.
                    builder.AddAttribute(10, "value", dayIndex);
                    builder.AddContent(11, day.DayNumberFormated());
                    builder.AddContent(12, " - ");
                    builder.AddContent(13, day.DateFormated);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        // The add-day link is rendered only for users the service allows to edit the trip.
        if (CurrentTripService.UserCanEditTrip())
        {
            builder.OpenElement(14, "li");
            builder.AddAttribute(15, "class", "nav-item");
            builder.OpenElement(16, "a");
            builder.AddAttribute(17, "type", "button");
            builder.AddAttribute(18, "class", "nav-link m-1");
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddDay));
            builder.AddMarkupContent(20, "<i class=\"fa-solid fa-plus\"></i> ");
            builder.AddContent(21, UI.Trip_Itinerary_AddDay);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(22, "\r\n\r\n");
        builder.OpenComponent<Tabs>(23);
        builder.AddComponentParameter(24, "Class", "daytabs  ");
        builder.AddComponentParameter(25, "EnableFadeEffect", true);
        builder.AddAttribute(26, "ChildContent", (RenderFragment)RenderDayTabs);
        // Keying on the day count makes Blazor discard and recreate the Tabs component whenever
        // days are added or removed, so the tab list is rebuilt instead of patched.
        builder.SetKey(CurrentTripService.Trip?.Days.Count);
        // Fills the tabs field that the tab-showing methods use; it stays unset until the Tabs
        // component has been rendered.
        builder.AddComponentReferenceCapture(45, value => tabs = (Tabs)value);
        builder.CloseComponent();
    }

    private void RenderDayTabs(RenderTreeBuilder builder)
    {
        // With no trip or no days the lifted comparison is false and no tabs are rendered.
        for (int dayIndex = 0; dayIndex < CurrentTripService.Trip?.Days?.Count; dayIndex++)
        {
            // Copies the loop variable so each lambda below captures its own day index rather than
            // the loop's final value.
            int i = dayIndex;
            builder.OpenComponent<Tab>(27);
            builder.AddComponentParameter(28, "Active", i == CurrentTripService.TripUIParams.SelectDayIndex);
            builder.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<TabEventArgs>(this, () => OnDayChange(i)));
            builder.AddComponentParameter(30, "Class", "itinerary-indicators");
            // The tab's Name is the index as text, which is what SyncActiveTabWithSelectedDayAsync
            // looks up.
            builder.AddComponentParameter(31, "Name", i.ToString());
            builder.AddAttribute(32, "TitleTemplate", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.OpenElement(33, "div");
                titleBuilder.AddAttribute(34, "class", "day-label");
                titleBuilder.AddContent(35, CurrentTripService.Trip.Days[i]?.DayNumberFormated());
                titleBuilder.CloseElement();
                titleBuilder.AddMarkupContent(36, "\r\n                ");
                titleBuilder.OpenElement(37, "div");
                titleBuilder.AddAttribute(38, "class", "date-label");
                titleBuilder.AddContent(39, CurrentTripService.Trip.Days[i]?.DateFormated);
                titleBuilder.CloseElement();
            }));
            builder.AddAttribute(40, "Content", (RenderFragment)(contentBuilder =>
            {
                // Only the selected day's body is rendered; the other tabs keep empty content.
                if (i == CurrentTripService.TripUIParams.SelectDayIndex)
                {
                    contentBuilder.OpenElement(41, "div");
                    contentBuilder.AddAttribute(42, "class", "right-content mt-2");
                    contentBuilder.OpenComponent<Trip_Itinerary_Day>(43);
                    contentBuilder.AddComponentParameter(44, "Day", CurrentTripService.Trip.Days[i]);
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // Created at most once, and before the first render, where it is handed to script.
        objRef ??= DotNetObjectReference.Create(this);
        await base.OnInitializedAsync();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Unsubscribed in DisposeAsyncCore so the service does not keep calling a disposed
        // component.
        CurrentTripService.TripReloaded += OnReloadTrip;
    }

    private void OnReloadTrip()
    {
        // Rendered first, so a day count that changed has rebuilt the tabs before one is shown.
        StateHasChanged();
        SyncActiveTabWithSelectedDayAsync();
    }

    private async Task SyncActiveTabWithSelectedDayAsync()
    {
        var selectedDayName = CurrentTripService.TripUIParams.SelectDayIndex.ToString();

        await tabs.ShowTabByNameAsync(selectedDayName);
    }

    protected override async ValueTask DisposeAsyncCore(bool disposing)
    {
        if (disposing)
        {
            CurrentTripService.TripReloaded -= OnReloadTrip;
            objRef?.Dispose();
        }

        await base.DisposeAsyncCore(disposing);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
            await JSRuntime.InvokeVoidAsync("window.sharedui.trip_itinerary.initialize", objRef);

        await base.OnAfterRenderAsync(firstRender);
    }

    [JSInvokable]
    public async Task OnDayChange(int dayIndex)
    {
        // Stored first because ZoomToDayPois reads the selected index back from TripUIParams.
        CurrentTripService.TripUIParams.SelectDayIndex = dayIndex;
        LogToBrowserConsole($"OnDayChange {dayIndex}");
        RefreshURLParams();
        await JSRuntime.InvokeVoidAsync("window.sharedui.trip_itinerary.selectIndex", dayIndex);

        ZoomToDayPois();
    }

    private void ZoomToDayPois()
    {
        CurrentTripService.ZoomMap(new ZoomParam
        {
            Type = ZoomType.Day,
            Object = CurrentTripService.Trip.Days[CurrentTripService.TripUIParams.SelectDayIndex.Value]
        });
    }
    async Task OnSelDayInComboboxChanged(ChangeEventArgs e)
    {
        // Values that do not parse as integers are ignored.
        if (int.TryParse(e.Value?.ToString(), out int newIndex))
        {
            await SetTabToActiveDay(newIndex);
        }
    }

    [JSInvokable]
    public async Task SetTabToActiveDay(int dayIndex)
    {
        LogToBrowserConsole($"xx - SetTabToActiveDay {dayIndex}");

        // Tabs are rendered in day order, so a tab's position equals its day index.
        await tabs.ShowTabByIndexAsync(dayIndex);
    }

    private async Task AddDay()
    {
        await CurrentTripService.AddDay();
    }
}
