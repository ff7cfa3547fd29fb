using Microsoft.AspNetCore.Components;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Pages
{
    /// <summary>
    /// HttpService navigates here when the server refuses a call with 401 and a reason in the body.
    /// </summary>
    [Route("/unauthorized")]
    [Layout(typeof(Layout.SystemLayout))]
    public class Unauthorized : SystemMessagePage
    {
        protected override string Title => UI.Unauthorized_Title;
        protected override string Text => UI.Unauthorized_Text;
    }
}
