/*
 * Renders one trip as a clickable Bootstrap card that links to trips/{Guid}. The card shows a
 * cover image, a row with the date range and the nickname, a title cut to one line, and a
 * description clamped to three lines. The render tree is built by hand, so each Open call must be
 * matched by a Close call in reverse order.
 */
namespace TalriNo.SharedUI.Pages.Trips.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TalriNo.SharedUI.Services;
using TalriNo.Shared;
using TalriNo.Shared.DataViews;

public class TripListCard : ComponentBase
{
    [Parameter] public TripRow trip { get; set; } = default!;

    [Inject] ICurrentTripService CurrentTripService { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The constant sequence numbers identify each call site for Blazor's diffing. Keep them
        // unique and unchanged across renders when editing.
        builder.OpenElement(0, "a");
        // The link is relative, so it resolves against the page's base address.
        builder.AddAttribute(1, "href", "trips/" + trip.Guid);
        builder.AddAttribute(2, "style", "text-decoration: none; color: inherit;");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card h-100");

        // A null or empty photo file guid selects the static placeholder instead of a
        // service-built URL.
        if (string.IsNullOrEmpty(trip?.PhotoFileGuid))
        {
            // The placeholder has the same 120px height and cover fit as the real image, so cards
            // with and without photos line up.
            builder.AddMarkupContent(5, "<img class=\"card-img-top\" src=\"_content/TalriNo.SharedUI/img/nophoto.jpg\" alt style=\"height: 120px; width: 100%; object-fit: cover;\">");
        }
        else
        {
            builder.OpenElement(6, "img");
            // The service builds the URL from the photo guid, a null, 400 and the trip id.
            builder.AddAttribute(7, "src", CurrentTripService.GetImageUrl(trip.PhotoFileGuid, null, 400, trip.Id));
            builder.AddAttribute(8, "alt");
            builder.AddAttribute(9, "loading", "lazy");
            builder.AddAttribute(10, "class", "card-img-top");
            builder.AddAttribute(11, "style", "height: 120px; width: 100%; object-fit: cover;");
            builder.CloseElement();
        }

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "card-body pt-1");

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "d-flex flex-column flex-sm-row justify-content-between align-items-start small");

        builder.OpenElement(16, "span");
        builder.AddContent(17, TextHelper.FormatDateFromTo(trip.DateOfStart, trip.DateOfEnd));
        builder.CloseElement();

        // Whitespace text node between the two spans.
        builder.AddMarkupContent(18, "\r\n\r\n                ");

        builder.OpenElement(19, "span");
        builder.AddMarkupContent(20, "<i class=\"fa-solid fa-user\"></i> ");
        builder.AddContent(21, trip.NickName);
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(22, "\r\n\r\n            ");

        builder.OpenElement(23, "h5");
        builder.AddAttribute(24, "class", "card-title");
        // The heading is truncated with an ellipsis, so the title attribute shows the full name on
        // hover.
        builder.AddAttribute(25, "title", trip.Name);
        builder.AddAttribute(26, "style", "white-space: nowrap; overflow: hidden; text-overflow: ellipsis;");
        builder.AddContent(27, trip.Name);
        builder.CloseElement();

        builder.AddMarkupContent(28, "\r\n\r\n            ");

        builder.OpenElement(29, "p");
        builder.AddAttribute(30, "class", "card-text");
        // The WebKit line-clamp limits the description to three visible lines.
        builder.AddAttribute(31, "style", "display: -webkit-box; -webkit-line-clamp: 3; -webkit-box-orient: vertical; overflow: hidden;");
        builder.AddContent(32, trip.Description);
        builder.CloseElement();

        // Closes the card body, then the card div, then the anchor.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
