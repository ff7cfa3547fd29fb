/*
 * Renders a Bootstrap nav bar whose entries come from child ResponsiveMenuItem components, not
 * from its own markup. The menu cascades itself to its ChildContent, each item registers through
 * AddMenuItem when initialized and leaves through RemoveMenuItem when disposed, and each of these
 * calls re-renders the menu. On render, items are filtered by permission and visibility. Main-menu
 * items show as inline links from sm width upward, and a trailing ellipsis dropdown lists every
 * filtered item, with main-menu copies hidden from sm upward so narrow screens still reach them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalriNo.SharedUI.Components.ResponsiveMenu
{
    public class ResponsiveMenu : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public bool HasEditPermission { get; set; }
        /// <summary>
        /// Filled only by registering items, in registration order, which is also the render order.
        /// </summary>
        private List<ResponsiveMenuItem> MenuItems { get; set; } = new();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The cascade must wrap ChildContent so each nested item receives this menu as its
            // ParentMenu; the items draw nothing themselves, since ComponentBase's default render
            // tree is empty.
            builder.OpenComponent<CascadingValue<ResponsiveMenu>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddContent(3, ChildContent);
            }));
            builder.CloseComponent();

            // With no item passing the filter, only the cascaded child content is rendered, not
            // even the dropdown toggle.
            if (FilteredMenuItems.Any())
            {
                builder.OpenElement(4, "ul");
                builder.AddAttribute(5, "class", "nav nav-small justify-content-between align-items-center");
                foreach (var item in FilteredMenuItems.Where(i => i.ShowInMainMenu && !i.IsSeparator))
                {
                    builder.OpenElement(6, "li");
                    builder.AddAttribute(7, "class", "nav-item d-none d-sm-block");
                    builder.OpenElement(8, "a");
                    builder.AddAttribute(9, "class", "nav-link");
                    builder.AddAttribute(10, "type", "button");
                    builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, item.OnClick));
                    // A null title makes Blazor leave the attribute out, so the tooltip appears
                    // only when the text is hidden inline.
                    builder.AddAttribute(12, "title", item.HideTextInMainMenu ? item.Text : null);
                    // AddItemContent uses sequence numbers 13 to 18, so the next free number is
                    // 19.
                    AddItemContent(builder, 13, item, !item.HideTextInMainMenu);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(19, "li");
                // The dropdown shows at every width only when some item lives solely there or is a
                // separator; otherwise d-sm-none hides it from sm upward, where the inline links
                // already cover every item. For example, two main-menu items and nothing else give
                // a toggle only on extra-small screens.
                builder.AddAttribute(20, "class", "nav-item dropdown " + (FilteredMenuItems.Any(i => !i.ShowInMainMenu || i.IsSeparator) ? "" : " d-block d-sm-none"));
                builder.AddMarkupContent(21, "<a class=\"nav-link\" role=\"button\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\"><i class=\"fa-solid fa-ellipsis-vertical\"></i></a>\r\n            ");
                builder.OpenElement(22, "ul");
                builder.AddAttribute(23, "class", "dropdown-menu dropdown-menu-end");
                foreach (var item in FilteredMenuItems)
                {
                    if (item.IsSeparator)
                    {
                        builder.AddMarkupContent(24, "<li><hr class=\"dropdown-divider\"></li>");
                    }
                    else if (item.ShowInMainMenu)
                    {
                        builder.OpenElement(25, "li");
                        // This copy of an inline item is hidden exactly where the inline version
                        // shows.
                        builder.AddAttribute(26, "class", "d-sm-none");
                        builder.OpenElement(27, "a");
                        builder.AddAttribute(28, "class", "dropdown-item");
                        builder.AddAttribute(29, "type", "button");
                        builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, item.OnClick));
                        AddItemContent(builder, 31, item, true);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(37, "li");
                        builder.OpenElement(38, "a");
                        builder.AddAttribute(39, "class", "dropdown-item");
                        builder.AddAttribute(40, "type", "button");
                        builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, item.OnClick));
                        AddItemContent(builder, 42, item, true);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
                // Closes, in order, the dropdown list, its li and the outer nav list.
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Takes six consecutive sequence numbers starting at sequence, so callers leave that gap.
        /// A ComplexIcon wins over the Icon class, and the text span follows only when showText is
        /// set and Text is non-empty.
        /// </summary>
        private static void AddItemContent(RenderTreeBuilder builder, int sequence, ResponsiveMenuItem item, bool showText)
        {
            if (item.ComplexIcon != null)
            {
                builder.AddContent(sequence, item.ComplexIcon);
            }
            else if (!string.IsNullOrEmpty(item.Icon))
            {
                builder.OpenElement(sequence + 1, "i");
                builder.AddAttribute(sequence + 2, "class", item.Icon);
                builder.CloseElement();
            }

            if (!string.IsNullOrEmpty(item.Text) && showText)
            {
                builder.OpenElement(sequence + 3, "span");
                builder.AddAttribute(sequence + 4, "class", "ms-1");
                builder.AddContent(sequence + 5, item.Text);
                builder.CloseElement();
            }
        }

        public void AddMenuItem(ResponsiveMenuItem item)
        {
            this.MenuItems.Add(item);
            // The list is not a parameter, so without this call a newly registered item would wait
            // for some other render.
            this.StateHasChanged();
        }

        public void RemoveMenuItem(ResponsiveMenuItem item)
        {
            this.MenuItems.Remove(item);
            this.StateHasChanged();
        }

        public void NotifyStateChanged()
        {
            Console.WriteLine("Notifify");
            this.StateHasChanged();
        }

        /// <summary>
        /// Re-evaluated on every access, so each render applies the current HasEditPermission and
        /// IsVisible. An item passes when it is visible and either needs no edit permission or the
        /// menu has it; because RequiresEditPermission defaults to true, a menu with
        /// HasEditPermission false hides items left at that default.
        /// </summary>
        private IEnumerable<ResponsiveMenuItem> FilteredMenuItems
        {
            get
            {
                return MenuItems
                    .Where(item =>
                        (!item.RequiresEditPermission || (item.RequiresEditPermission && HasEditPermission)) && item.IsVisible);
            }
        }
    }
}
