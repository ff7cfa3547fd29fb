using Microsoft.AspNetCore.Components;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Pages.Base
{
    /// <summary>
    /// JSComponentBase that also calls the API service directly.
    /// </summary>
    public abstract class JSComponentBaseWithService : JSComponentBase
    {
        [Inject] protected iTalriNoService TalriNoService { get; set; } = default!;
    }
}
