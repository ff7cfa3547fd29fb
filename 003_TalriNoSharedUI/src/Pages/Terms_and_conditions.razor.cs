/*
 * Renders the terms page inside SystemLayout: a localized title, then the terms text from the UI
 * resources.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TalriNo.SharedUI.Layout;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Pages
{
    [Layout(typeof(SystemLayout))]
    [Route("/terms-and-conditions")]
    public class Terms_and_conditions : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h2");
            builder.AddContent(1, UI.Terms_Title);
            builder.CloseElement();
            // The MarkupString cast makes the resource's HTML render as elements instead of
            // encoded text.
            builder.AddContent(3, (MarkupString)UI.terms);
        }
    }
}
