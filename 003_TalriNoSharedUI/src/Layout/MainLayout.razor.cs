/*
 * Renders the standard page layout. In order, it emits the page title, Open Graph title,
 * description and image meta tags for the document head, the navigation bar, and the routed page
 * body inside a Bootstrap container. A modal messages component closes the layout.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TalriNo.SharedUI.Layout
{
    /// <summary>
    /// Layout komponenta pro základní stránku aplikace s navigační lištou a modálním oknem pro zprávy.
    /// </summary>
    public class MainLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(2, Resources.UI.PageTitle_Main);
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");

            // HeadContent places its children into the document head rather than the body, so
            // these tags apply to every page using this layout.
            builder.OpenComponent<HeadContent>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(headBuilder =>
            {
                headBuilder.OpenElement(6, "meta");
                headBuilder.AddAttribute(7, "name", "og:title");
                // Title and description come from the localized UI resources, so they follow the
                // current culture.
                headBuilder.AddAttribute(8, "content", Resources.UI.ogTitle);
                headBuilder.CloseElement();
                headBuilder.AddMarkupContent(9, "\r\n    ");

                headBuilder.OpenElement(10, "meta");
                headBuilder.AddAttribute(11, "name", "og:description");
                headBuilder.AddAttribute(12, "content", Resources.UI.ogDescription);
                headBuilder.CloseElement();
                // The image tag is written as raw markup with a fixed path into this library's
                // static _content folder.
                headBuilder.AddMarkupContent(13, "\r\n    <meta name=\"og:image\" content=\"_content/TalriNo.SharedUI/img/OGImage.jpg\">");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(14, "\r\n");

            builder.OpenComponent<NavBar>(15);
            builder.CloseComponent();
            builder.AddMarkupContent(16, "\r\n");

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "container mt-4");
            // Here the body is only inside a container with top margin, not centered or
            // width-limited as in the blank layout.
            builder.AddContent(19, Body);
            builder.CloseElement();
            builder.AddMarkupContent(20, "\r\n");

            builder.OpenComponent<TalriNo.SharedUI.Components.ModalMessages>(21);
            builder.CloseComponent();
        }
    }
    
}
