// Stand-in for the unserved Blazor.Bootstrap package, written from its callers in
// 003_TalriNoSharedUI: only the members they use. The icons are Font Awesome's, which the host
// page loads.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorBootstrap;

/// <summary>
/// Bootstrap pagination: first and previous links, up to five page numbers around the active
/// page, next and last links. A click on another page calls <see cref="PageChanged"/> with its
/// 1-based number; the caller passes the new <see cref="ActivePageNumber"/> back.
/// </summary>
public class Pagination : ComponentBase
{
    /// <summary>
    /// Fixed at five here; the package takes the number of page links as a DisplayPages parameter.
    /// </summary>
    private const int DisplayPages = 5;

    [Parameter] public int ActivePageNumber { get; set; } = 1;
    [Parameter] public int TotalPages { get; set; }
    [Parameter] public EventCallback<int> PageChanged { get; set; }
    [Parameter] public IconName FirstLinkIcon { get; set; }
    [Parameter] public IconName PreviousLinkIcon { get; set; }
    [Parameter] public IconName NextLinkIcon { get; set; }
    [Parameter] public IconName LastLinkIcon { get; set; }
    [Parameter] public PaginationSize Size { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var first = Math.Max(1, Math.Min(ActivePageNumber - DisplayPages / 2, TotalPages - DisplayPages + 1));
        var last = Math.Min(TotalPages, first + DisplayPages - 1);
        builder.OpenElement(0, "nav");
        builder.AddAttribute(1, "aria-label", "pagination");
        builder.OpenElement(2, "ul");
        builder.AddAttribute(3, "class", Size == PaginationSize.Small ? "pagination pagination-sm" : "pagination");
        RenderLink(builder, 4, 1, FirstLinkIcon, "«", ActivePageNumber <= 1, false);
        RenderLink(builder, 5, ActivePageNumber - 1, PreviousLinkIcon, "‹", ActivePageNumber <= 1, false);
        for (var page = first; page <= last; page++)
            RenderLink(builder, 6, page, IconName.None, page.ToString(), false, page == ActivePageNumber);
        RenderLink(builder, 7, ActivePageNumber + 1, NextLinkIcon, "›", ActivePageNumber >= TotalPages, false);
        RenderLink(builder, 8, TotalPages, LastLinkIcon, "»", ActivePageNumber >= TotalPages, false);
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderLink(RenderTreeBuilder builder, int sequence, int page, IconName icon, string text, bool disabled, bool active)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "li");
        builder.AddAttribute(1, "class", "page-item" + (disabled ? " disabled" : "") + (active ? " active" : ""));
        builder.OpenElement(2, "a");
        builder.AddAttribute(3, "class", "page-link");
        builder.AddAttribute(4, "role", "button");
        if (active)
            builder.AddAttribute(5, "aria-current", "page");
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToAsync(page)));
        // Only the four chevron icon names map to a Font Awesome class, and any other IconName
        // falls back to the text symbol, whereas the package draws whatever icon it is given.
        var iconClass = icon switch
        {
            IconName.ChevronDoubleLeft => "fa-solid fa-angles-left",
            IconName.ChevronLeft => "fa-solid fa-angle-left",
            IconName.ChevronRight => "fa-solid fa-angle-right",
            IconName.ChevronDoubleRight => "fa-solid fa-angles-right",
            _ => null,
        };
        if (iconClass == null)
        {
            builder.AddContent(7, text);
        }
        else
        {
            builder.OpenElement(8, "i");
            builder.AddAttribute(9, "class", iconClass);
            builder.AddAttribute(10, "aria-hidden", "true");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private Task GoToAsync(int page) =>
        page >= 1 && page <= TotalPages && page != ActivePageNumber ? PageChanged.InvokeAsync(page) : Task.CompletedTask;
}
