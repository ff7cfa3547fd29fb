/*
 * Shows a modal where the user picks a trip to copy a checklist into, and hands the chosen id back
 * through ReturnSelectedTrip. ShowModal records which trip to skip, sets the starting selection,
 * loads trips from the injected service and only then opens the modal. Typing in the select's
 * filter reloads the list with the same skip rule. The select writes every choice into selTrip;
 * the primary button hides the modal and raises the callback with that value, while Cancel only
 * hides it. ShowModal relies on the modal reference captured during the first render.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.Filters;
using TalriNo.SharedUI.Resources;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Components;

public class SelectTrip : ComponentBase
{
    private Modal modal = default!;

    private List<TripRow> trips = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DefaultModal>(0);
        builder.AddComponentParameter(1, "Title", "Kopiruj checklist");
        builder.AddAttribute(2, "BodyTemplate", new RenderFragment(body =>
        {
            body.OpenElement(3, "div");
            body.AddAttribute(4, "class", "mb-3");
            body.AddMarkupContent(5, "<label for=\"type\" class=\"form-label\">Vyberte, kam chcete checklist zkopírovat. Může to být mezi šablony, nebo do jiného výletu.</label>");
            body.OpenComponent<CustomSelect>(6);
            body.AddComponentParameter(7, "Options", (IEnumerable<object>)trips);
            body.AddComponentParameter(8, "IdSelector", new Func<object, int>(item => ((TripRow)item).Id));
            body.AddComponentParameter(9, "TextSelector", new Func<object, string>(item => ((TripRow)item).Name));
            body.AddComponentParameter(10, "OnSelectedValueChanged", EventCallback.Factory.Create<int?>(this, value => { selTrip = value; }));
            body.AddComponentParameter(11, "OnFiltering", EventCallback.Factory.Create<string>(this, OnFiltering));
            body.CloseComponent();
            body.CloseElement();
            body.AddMarkupContent(12, "<div style=\"height:300px\"></div>");
        }));
        builder.AddAttribute(13, "FooterTemplate", new RenderFragment(footer =>
        {
            footer.OpenComponent<Button>(14);
            footer.AddComponentParameter(15, "Color", ButtonColor.Secondary);
            footer.AddComponentParameter(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            footer.AddAttribute(17, "ChildContent", new RenderFragment(content => content.AddContent(18, UI._Cancel)));
            footer.CloseComponent();
            footer.OpenComponent<Button>(20);
            footer.AddComponentParameter(21, "Color", ButtonColor.Primary);
            footer.AddComponentParameter(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelTrip));
            footer.AddAttribute(23, "ChildContent", new RenderFragment(content => content.AddMarkupContent(24, "Kopíruj checklist")));
            footer.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(25, value => modal = (DefaultModal)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Holds the current choice, where -1 refers to the synthetic first row that LoadTripsOnline
    /// adds.
    /// </summary>
    private int? selTrip { get; set; }
    private int? _skipTripIndex { get; set; } = null;
    [Parameter]
    public EventCallback<int?> ReturnSelectedTrip { get; set; }

    public async Task ShowModal(int? skipTripIndex)
    {
        _skipTripIndex = skipTripIndex;
        // With -1 the synthetic row is not offered, so the selection starts at 0 instead. For
        // example, ShowModal(-1) gives selTrip 0 and no extra row, while ShowModal(null) or
        // ShowModal(7) gives selTrip -1 with the row present.
        if (skipTripIndex!=null && skipTripIndex.Value == -1)
        {
            selTrip = 0;
        }
        else
        {
            selTrip = -1;
        }


        await LoadTripsOnline();
        await modal.ShowAsync();
    }

    private async Task OnFiltering(string value)
    {
        filterName = value;
        await LoadTripsOnline();
    }

    private async Task LoadTripsOnline()
    {
        DataViewRequestFilter<TripFilter> request = new DataViewRequestFilter<TripFilter>();
        request.Filter = new TripFilter()
        {
            Fulltext = filterName
        };
        if (_skipTripIndex != null)
        {
            // Only a positive id is excluded, so null, 0 and -1 filter nothing, and ShowModal(7)
            // sends IgnorId [7].
            if (_skipTripIndex > 0)
            {
                request.Filter.IgnorId = new List<int>();
                request.Filter.IgnorId.Add(_skipTripIndex.Value);
            }
        }
        
        // Only the first 20 matches are fetched, newest start date first, so finding older trips
        // depends on the fulltext filter.
        request.PageIndex = 1;
        request.PageSize = 20;
        request.SortName = "dateofstart";
        request.SortAsc = false;

        var actionResult = await TalriNoService.GetTrips(request);
        // A response with no Data leaves an empty list rather than null.
        trips = actionResult.Data?.ToList() ?? new List<TripRow>();

        // The row is inserted after the fetch, so the Id -1 row always sits first and comes on top
        // of the 20 fetched rows.
        if (_skipTripIndex == null || _skipTripIndex.Value != -1)
        {
            trips.Insert(0, new TripRow() { Id = -1, Name = "-- Vytvoř z checklistu šablonu --" });
        }
    }

    public async Task SelTrip()
    {
        await HideModal();
        // The modal is hidden first, then the parent gets selTrip, which is still the starting
        // value if the user picked nothing.
        await ReturnSelectedTrip.InvokeAsync(selTrip);
    }

    private async Task HideModal()
    {
        await modal.HideAsync();
    }

    private async Task Cancel()
    {
        await HideModal();
    }

    [Inject]
    iTalriNoService TalriNoService { get; set; } = default!;

    private string filterName { get; set; } = "";
}
