using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Pages.Base
{
    /// <summary>
    /// Base of the pages that only tell why the app landed there (not found, server error,
    /// refused): a title, a text and the way home.
    /// </summary>
    public abstract class SystemMessagePage : ComponentBase
    {
        protected abstract string Title { get; }
        protected abstract string Text { get; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h2");
            builder.AddContent(1, Title);
            builder.CloseElement();

            builder.OpenElement(2, "p");
            builder.AddContent(3, Text);
            builder.CloseElement();

            builder.OpenElement(4, "a");
            builder.AddAttribute(5, "class", "btn btn-primary");
            builder.AddAttribute(6, "href", "./");
            builder.AddContent(7, UI.Error_GoHome);
            builder.CloseElement();
        }
    }
}
