using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Pages
{
    /// <summary>
    /// HttpService navigates here when the server answers 404; the Router shows it for an unknown
    /// address (its NotFoundPage).
    /// </summary>
    [Route("/404")]
    [Layout(typeof(Layout.SystemLayout))]
    public class NotFound : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h2");
            builder.AddContent(1, UI.NotFound_Title);
            builder.CloseElement();

            builder.OpenElement(2, "p");
            builder.AddContent(3, UI.NotFound_Text);
            builder.CloseElement();

            builder.OpenElement(4, "a");
            builder.AddAttribute(5, "class", "btn btn-primary");
            builder.AddAttribute(6, "href", "./");
            builder.AddContent(7, UI.Error_GoHome);
            builder.CloseElement();
        }
    }
}
