/*
 * Wraps child content. While start is true, an overlay with a spinner and the title text covers
 * the content and blocks pointer input to it. Otherwise the content renders unchanged. Start and
 * Stop only set the flag, so the change appears at the next render.
 */
using System.Diagnostics.Metrics;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.Shared.Models;

namespace TalriNo.SharedUI.Components
{

    public class LoadingBox : ComponentBase
    {
        [Parameter] public bool start { get; set; } = false;
        [Parameter] public RenderFragment ChildContent { get; set; } = default!;

        public void Start() { start = true; }
        public void Stop() { start = false; }

        [Parameter] public string title { get; set; } = Resources.UI.Loadingbox_Loading;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (start)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "style", "position: relative;");

                builder.OpenElement(2, "div");
                // With pointer-events off, clicks pass through the content while loading.
                builder.AddAttribute(3, "style", "pointer-events: none;");
                builder.AddContent(4, ChildContent);
                builder.CloseElement();

                builder.OpenElement(5, "div");
                // The overlay is absolutely positioned over the relative outer div. Its minimum
                // height of 100px leaves room for the spinner over short content.
                builder.AddAttribute(6, "style", "position: absolute;top: 0;left: 0;width: 100%;height: 100%;min-height: 100px;background-color: rgba(0, 0, 0, 0.02);z-index: 3;display: flex;justify-content: center;align-items: center;");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "style", "text-align: center;");

                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "spinner-border text-primary");
                builder.AddAttribute(11, "role", "status");
                builder.OpenElement(12, "span");
                builder.AddAttribute(13, "class", "visually-hidden");
                // This screen-reader text always uses the fixed loading string, while the visible
                // line below uses title.
                builder.AddContent(14, Resources.UI.Loadingbox_Loading);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "style", "margin-top: 10px;font-size: 100%;");
                builder.AddAttribute(17, "class", "text-primary");
                builder.AddContent(18, title);
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // The two branches place ChildContent at different positions in the tree, so
                // toggling start re-creates its components.
                builder.AddContent(19, ChildContent);
            }
        }
    }
}
