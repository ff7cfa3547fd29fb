/*
 * Renders a navbar item that offers the other language: while the current culture name is exactly
 * "cs" it shows an EN link, and in every other case a CZ link. Clicking assigns a new neutral
 * CultureInfo through the Culture property straight to ClientService.Culture, so whatever follows
 * a change is up to that setter.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Globalization;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Components
{
    public class CultureSelector : ComponentBase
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

            // Exact, case-sensitive comparison: a regional name such as "cs-CZ" falls into the
            // else branch and offers CZ again.
            if (ClientService.Culture.Name.Equals("cs"))
            {
                builder.OpenElement(2, "a");
                builder.AddAttribute(3, "class", "nav-link");
                builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetEn));
                // The anchor has no href, so the role attribute is what presents it as a button.
                builder.AddAttribute(5, "role", "button");
                builder.AddMarkupContent(6, "<i class=\"fa fa-globe\"></i> EN");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(7, "a");
                builder.AddAttribute(8, "class", "nav-link");
                builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetCz));
                builder.AddAttribute(10, "role", "button");
                builder.AddMarkupContent(11, "<i class=\"fa fa-globe\"></i> CZ");
                builder.CloseElement();
            }

            builder.CloseElement();
        }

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
