/*
 * Renders a layout with no navigation bar. It sets the page title from the UI resources, then
 * places the routed page body in a Bootstrap container, horizontally centered, text-centered and
 * at most 600 pixels wide.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel.DataAnnotations;
using static System.Net.WebRequestMethods;

namespace TalriNo.SharedUI.Layout
{
    /// <summary>
    /// Layout komponenta pro prázdnou stránku bez navigační lišty, s obsahem vystředěným na střed.
    /// </summary>
    public class BlankPage : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(2, Resources.UI.PageTitle_Main);
            }));
            builder.CloseComponent();
            // Sequence numbers are fixed literals, unique per call site, so the renderer can match
            // frames between renders; added calls need unused numbers.
            builder.AddMarkupContent(3, "\r\n");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "container mt-4");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "mx-auto mt-sm-5 text-center");
            builder.AddAttribute(8, "style", "max-width: 600px;");
            // Body is the routed page's content; unlike in the main layout, it is centered and
            // width-limited here.
            builder.AddContent(9, Body);
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
