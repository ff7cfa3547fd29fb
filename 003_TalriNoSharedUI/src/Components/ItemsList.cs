/*
 * Renders a div with the given CSS class that holds one inner div per entry of Items, each filled
 * by ChildContent applied to that entry.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;

namespace TalriNo.SharedUI.Components
{
    public class ItemsList<TItem> : ComponentBase
    {
        [Parameter] public IList<TItem> Items { get; set; }
        [Parameter] public string Class { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Class);
            // Items is enumerated directly, so it must be set before the first render.
            foreach (var item in Items)
            {
                builder.AddContent(2, rowFragment(item));
            }
            builder.CloseElement();
        }

        /// <summary>
        /// A wrapper div is emitted per item even when ChildContent is null, leaving it empty.
        /// </summary>
        protected RenderFragment<TItem> rowFragment => item => builder => {

            builder.OpenElement(0, "div");

            if (ChildContent != null)
            {
                builder.AddContent(1, ChildContent(item));
            }

            builder.CloseElement();
        };
        [Parameter] public RenderFragment<TItem> ChildContent { get; set; }
    }
}
