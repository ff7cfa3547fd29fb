/*
 * Maps route transport types to Font Awesome icon classes and display names, and builds Blazor
 * render fragments from them: a single icon, a list of dropdown buttons, and a select element.
 * Both list builders walk PoiRouteTransportTypeHelper.PoiRouteTransportTypeOrderedList, so that
 * list sets the order of the entries. Each entry pairs GetIconClass with GetDisplayName. Callers
 * pass a receiver component, and the generated event callbacks are dispatched to it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using TalriNo.Shared.Models;

namespace TalriNo.SharedUI.Pages.Base
{
    public static class TransportHelper
    {
        public static string GetIconClass(enmPoiRouteTransportType transportType)
        {
            // space still gets its own icon; only values outside the listed cases fall back to the
            // question-mark icon.
            return transportType switch
            {
                enmPoiRouteTransportType.car => "fa-car",
                enmPoiRouteTransportType.foot => "fa-walking",
                enmPoiRouteTransportType.airplane => "fa-plane",
                enmPoiRouteTransportType.bus => "fa-bus",
                enmPoiRouteTransportType.train => "fa-train",
                enmPoiRouteTransportType.tram => "fa-train-tram",
                enmPoiRouteTransportType.subway => "fa-subway",
                enmPoiRouteTransportType.taxi => "fa-taxi",
                enmPoiRouteTransportType.motorcycle => "fa-motorcycle",
                enmPoiRouteTransportType.scooter => "fa-bicycle",
                enmPoiRouteTransportType.bike => "fa-biking",
                enmPoiRouteTransportType.boat => "fa-ship",
                enmPoiRouteTransportType.other => "fa-rocket",
                enmPoiRouteTransportType.space => "fa-pause",
                enmPoiRouteTransportType.cableway => "fa-cable-car",
                enmPoiRouteTransportType.ski => "fa-skiing",

                _ => "fa-question"  // Standardfall, In case of a malformed value
            };
        }

        /// <summary>
        /// Renders an empty i element whose class is "fa-solid" plus the mapped icon; for example,
        /// car gives class "fa-solid fa-car".
        /// </summary>
        public static RenderFragment GetTransportIcon(enmPoiRouteTransportType transportType) => (builder) =>
        {
            var iconClass = GetIconClass(transportType);
            builder.OpenElement(0, "i");
            builder.AddAttribute(1, "class", $"fa-solid {iconClass}");
            builder.CloseElement();
        };

        /// <summary>
        /// Emits only li items with no enclosing ul, so the caller supplies the menu container. The
        /// sequence numbers 0 to 7 repeat on each pass because they mark code positions, not items.
        /// </summary>
        public static RenderFragment GenerateDropdown(object receiver, Func<enmPoiRouteTransportType, Task> SetRouting)
        {
            return (builder) =>
            {
                foreach (var type in PoiRouteTransportTypeHelper.PoiRouteTransportTypeOrderedList)
                {
                    string iconClass = GetIconClass(type);
                    var displayName = GetDisplayName(type);
                    builder.OpenElement(0, "li");
                    builder.OpenElement(1, "button");
                    builder.AddAttribute(2, "class", "dropdown-item");
                    builder.AddAttribute(3, "type", "button");
                    // foreach gives each iteration its own type variable, so each button's lambda
                    // calls SetRouting with that button's value.
                    builder.AddAttribute(4, "onclick", EventCallback.Factory.Create(receiver, () => SetRouting(type)));
                    builder.OpenElement(5, "i");
                    builder.AddAttribute(6, "class", $"fa-solid {iconClass}");
                    builder.CloseElement();
                    // The leading space separates the label from the icon before it.
                    builder.AddContent(7, $" {displayName}");
                    builder.CloseElement();
                    builder.CloseElement();
                }
            };
        }


        /// <summary>
        /// Renders a Select-Dropdown for PoiRouteTransportTypes with CssClass "form-select"
        /// </summary>
        /// <param name="receiver">typically due to 'this' keyword in overriden BuildRendenderTree</param>
        /// <param name="selectedValue"></param>
        /// <param name="onChange">callback function to set the new selected transport type</param>
        /// <returns></returns>
        public static RenderFragment GenerateSelect(object receiver, enmPoiRouteTransportType selectedValue, Func<enmPoiRouteTransportType, Task> onChange)
        {
            return (builder) =>
            {
                builder.OpenElement(0, "select");
                builder.AddAttribute(1, "class", "form-select");
                builder.AddAttribute(2, "onchange", EventCallback.Factory.Create<ChangeEventArgs>( receiver,
                        (args) => {
                            // Option values come from the enum's ToString, so Enum.Parse maps the
                            // chosen name back. It is case-sensitive and throws on a value that is
                            // not a member name.
                            var selectedType= (enmPoiRouteTransportType)Enum.Parse(typeof(enmPoiRouteTransportType), args.Value.ToString());
                            return onChange(selectedType);
                        }
                    )
                );

                foreach (var type in PoiRouteTransportTypeHelper.PoiRouteTransportTypeOrderedList)
                {
                    builder.OpenElement(3, "option");
                    builder.AddAttribute(4, "value", type.ToString());
                    // Only the option equal to selectedValue gets the selected attribute; if none
                    // matches, the browser shows the first option.
                    if (type.Equals(selectedValue))
                    {
                        builder.AddAttribute(5, "selected", "selected");
                    }

                    string iconClass = GetIconClass(type);
                    // Here the name comes first with a trailing space and the icon follows, the
                    // reverse of the dropdown's order.
                    builder.AddContent(6, $"{GetDisplayName(type)} ");
                    builder.OpenElement(7, "i");
                    builder.AddAttribute(8, "class", $"fa-solid {iconClass}");
                    builder.CloseElement();

                    builder.CloseElement();
                }

                builder.CloseElement();
            };
        }

        /// <summary>
        /// Delegates to the enum's GetDisplayName extension, which both list builders use for their
        /// labels.
        /// </summary>
        public static string GetDisplayName(enmPoiRouteTransportType type) => type.GetDisplayName();
    }
}
