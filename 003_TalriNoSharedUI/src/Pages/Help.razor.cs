/*
 * Renders the help page under the system layout: a title from the UI resources, followed by the
 * help body inserted as raw HTML.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Pages
{
    [Route("/help")]
    [Layout(typeof(Layout.SystemLayout))]
    public class Help : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h2");
            builder.AddContent(1, UI.Help_Title);
            builder.CloseElement();

            builder.AddMarkupContent(2, "\r\n");
            // Casting to MarkupString makes Blazor write the resource text as HTML instead of
            // escaping it, so any tags in it render as elements.
            builder.AddContent(3, (MarkupString)UI.help);
        }
    }
}
