/*
 * Renders a fixed page telling the user the installed app is out of date, with a heading, an
 * explanatory paragraph and a button-styled link that opens the latest package download in a new
 * tab. It uses the blank layout, and all visible text comes from the UI resource class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Pages
{
    [Route("/badversion")]
    [Layout(typeof(Layout.BlankPage))]
    public class BadVersion : ComponentBase
    {
        /// <summary>
        /// Sequence numbers are constants that Blazor's diffing uses to match frames between
        /// renders, so each one must stay unique and keep its place in this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h3");
            builder.AddContent(1, UI.BadVersion_OutdatedVersion);
            builder.CloseElement();

            builder.AddMarkupContent(2, "\r\n\r\n");
            builder.OpenElement(3, "p");
            builder.AddContent(4, UI.BadVersion_ApplicationOutdated);
            builder.CloseElement();

            builder.AddMarkupContent(5, "\r\n");
            builder.OpenElement(6, "a");
            builder.AddAttribute(7, "class", "btn btn-primary m-2");
            builder.AddAttribute(8, "href", "https://app.example/downloads/app-latest.apk");
            builder.AddAttribute(9, "target", "_blank");
            builder.AddContent(10, UI.BadVersion_DownloadLatestVersion);
            builder.CloseElement();
        }
    }
}
