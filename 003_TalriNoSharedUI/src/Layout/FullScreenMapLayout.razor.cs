/*
 * Builds a full-screen layout for map pages: a 71-pixel top bar holding the navigation bar, and
 * below it a flex area split between a map panel and a scrollable content panel. The map panel is
 * filled through a section outlet named "map", so a page supplies its map via matching section
 * content while its regular body goes into the content panel. The styles are emitted inline as
 * markup ahead of the layout, and a modal messages component is appended after it.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace TalriNo.SharedUI.Layout
{
    /// <summary>
    /// GUI pro stránku s plnou mapou
    /// </summary>
    public class FullScreenMapLayout : LayoutComponentBase
    {
        /// <summary>
        /// CSS for the split. Below 800 pixels wide, the panels stack in a column, with the map
        /// taking a third of the height and the content the rest. From 800 pixels up, they sit side
        /// by side at 60% and 40% of the width, and a gradient pseudo-element draws a shadow on the
        /// map's right edge without blocking map input. The content holder's height is the viewport
        /// minus 71 pixels, so it must stay in step with the top-box height.
        /// </summary>
        private const string LayoutStyles =
            "<style>\r\n    :root {\r\n        --map-box-height: 33.33%;\r\n        --content-box-height: 66.67%;\r\n        --map-box-width: 60%;\r\n        --content-box-width: 40%;\r\n    }\r\n    .layout \r\n    {\r\n\r\n    }\r\n    .layout-holder\r\n    {\r\n        height: 100%;\r\n    }\r\n    .top-box\r\n    {\r\n        height: 71px;\r\n        z-index:100;\r\n        position:relative;\r\n    }\r\n    .content-holder\r\n    {\r\n        height:calc(100vh - 71px);\r\n        display:flex;\r\n        flex-direction: column;\r\n    }\r\n    .map-box\r\n    {\r\n        flex: 0 0 var(--map-box-height);\r\n        \r\n    }\r\n    .content-box\r\n    {\r\n        flex: 1 0 var(--content-box-height);\r\n        overflow-y: auto;\r\n       \r\n    }\r\n\r\n    @media screen and (min-width:800px) {\r\n        .content-holder {\r\n            flex-direction: row;\r\n        }\r\n\r\n        .map-box {\r\n            flex: 1 0 var(--map-box-width);\r\n            position: relative; /* Umožní zobrazení stínu nad obsahem */\r\n           \r\n            \r\n        }\r\n\r\n            .map-box::after {\r\n                content: \"\";\r\n                position: absolute;\r\n                top: 0;\r\n                right: 0;\r\n                bottom: 0;\r\n                width: .8rem; /* Šířka pseudo-elementu */\r\n                background: linear-gradient(to right, rgba(0, 0, 0, 0) 0%, rgba(0, 0, 0, .15) 100%);\r\n                pointer-events: none; /* Zajistí, že pseudo-element nebude blokovat interakce s mapou */\r\n            }\r\n\r\n        .content-box {\r\n            flex: 0 0 var(--content-box-width);\r\n            /*box-shadow: 0 .5rem 1rem rgba(0,0,0,.5);\r\n              z-index: 50; */ \r\n        }\r\n    }\r\n    \r\n</style>\r\n\r\n";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(2, Resources.UI.PageTitle_Main);
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");
            // The style block is added as raw markup on every render, so it lives and dies with
            // this layout rather than in a global stylesheet.
            builder.AddMarkupContent(4, LayoutStyles);

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "layout");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "layout-holder");

            // The top box is positioned with a z-index of 100 so the navigation bar and its
            // dropdowns stay above the map below it.
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "top-box");
            builder.OpenComponent<NavBar>(11);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(12, "\r\n        ");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "content-holder");

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "map-box");
            // Renders whatever content a page provides for the section named "map"; the name must
            // match exactly on the page side.
            builder.OpenComponent<SectionOutlet>(17);
            builder.AddComponentParameter(18, "SectionName", "map");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(19, "\r\n            ");

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "content-box");
            // The fixed id gives the scrolling content panel a stable handle in the DOM, separate
            // from its class.
            builder.AddAttribute(22, "id", "content-box");
            builder.AddContent(23, Body);
            builder.CloseElement();

            // These three closes end content-holder, layout-holder and layout, in reverse order of
            // opening.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(24, "\r\n");

            // The modal messages component sits outside the layout container, after all of its
            // panels.
            builder.OpenComponent<TalriNo.SharedUI.Components.ModalMessages>(25);
            builder.CloseComponent();
        }
    }
}
