/*
 * Holds one menu entry's settings and registers itself with the ResponsiveMenu cascaded from an
 * enclosing menu, which does the drawing; the item renders nothing of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace TalriNo.SharedUI.Components.ResponsiveMenu
{
    public class ResponsiveMenuItem : ComponentBase, IDisposable
    {
        [CascadingParameter] public ResponsiveMenu? ParentMenu { get; set; }


        [Parameter] public string? Icon { get; set; }
        [Parameter] public string? Text { get; set; }
        [Parameter] public EventCallback OnClick { get; set; }
        [Parameter] public bool ShowInMainMenu { get; set; }
        [Parameter] public bool HideTextInMainMenu { get; set; }
        [Parameter] public bool IsSeparator { get; set; }
        [Parameter] public RenderFragment? ComplexIcon { get; set; }
        /// <summary>
        /// Defaults to true, so an item shows only under a menu with HasEditPermission unless it
        /// opts out.
        /// </summary>
        [Parameter] public bool RequiresEditPermission { get; set; } = true;
        [Parameter] public bool IsVisible { get; set; } = true;
        protected override void OnInitialized()
        {
            // Without an enclosing menu ParentMenu is null and the item is never listed.
            ParentMenu?.AddMenuItem(this);
        }

        // An item taken off the page leaves the menu, so shown again it is listed once.
        public void Dispose() => ParentMenu?.RemoveMenuItem(this);
    }
}
