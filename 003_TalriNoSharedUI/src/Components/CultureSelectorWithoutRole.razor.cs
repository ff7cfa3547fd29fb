/*
 * Same language switch as CultureSelector, a navbar item with a globe icon and the other
 * language's code, except that its links carry no role attribute. Only the exact culture name "cs"
 * shows EN; any other culture, regional variants included, shows CZ.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Globalization;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Components
{
    public class CultureSelectorWithoutRole : ComponentBase
    {
        [Inject]
        NavigationManager Navigation { get; set; }

        [Inject]
        IJSRuntime JS { get; set; }

        [Inject]
        iClientService ClientService { get; set; }

        CultureInfo Culture
        {
            get => ClientService.Culture;
            set => ClientService.Culture = value;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "nav-item");

            // Each branch uses its own sequence numbers, so the diff treats the EN and CZ links as
            // separate elements rather than patching one into the other.
            if (ClientService.Culture.Name.Equals("cs"))
            {
                builder.OpenElement(2, "a");
                builder.AddAttribute(3, "class", "nav-link");
                builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetEn));
                builder.AddMarkupContent(5, "<i class=\"fa fa-globe\"></i> EN");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(6, "a");
                builder.AddAttribute(7, "class", "nav-link");
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetCz));
                builder.AddMarkupContent(9, "<i class=\"fa fa-globe\"></i> CZ");
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// The property writes straight through to the client service; this component keeps no
        /// culture of its own.
        /// </summary>
        void SetCz()
        {
            Culture = new CultureInfo("cs");
        }

        void SetEn()
        {
            Culture = new CultureInfo("en");
        }
    }
}
