using Microsoft.AspNetCore.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Pages
{
    /// <summary>
    /// HttpService navigates here when the server answers 404; the Router shows it for an unknown
    /// address (its NotFoundPage).
    /// </summary>
    [Route("/404")]
    [Layout(typeof(Layout.SystemLayout))]
    public class NotFound : SystemMessagePage
    {
        protected override string Title => UI.NotFound_Title;
        protected override string Text => UI.NotFound_Text;
    }
}
