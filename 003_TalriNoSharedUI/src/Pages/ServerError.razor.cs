using Microsoft.AspNetCore.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Pages
{
    /// <summary>
    /// HttpService (any other failed status) and CustomErrorBoundary navigate here.
    /// </summary>
    [Route("/500")]
    [Layout(typeof(Layout.SystemLayout))]
    public class ServerError : SystemMessagePage
    {
        protected override string Title => UI.ServerError_Title;
        protected override string Text => UI.ServerError_Text;
    }
}
