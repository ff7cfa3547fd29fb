/*
 * Test page that passes a .NET reference to itself to a JavaScript upload zone after the first
 * render, so the script can call back into it. The reference is created during initialization,
 * sent to window.sharedui.uploadzone.initialize with a key, a zero and a base URL, and disposed
 * when the component is disposed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using TalriNo.Shared;
using TalriNo.SharedUI.Pages.Base;

namespace TalriNo.SharedUI.Pages.Tests;

[Route("/tests/upload")]
public partial class UploadTest : JSComponentBase
{
    private DotNetObjectReference<UploadTest> objRef = null!;

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }

    protected override async Task OnInitializedAsync()
    {
        if (objRef == null)
        {
            objRef = DotNetObjectReference.Create(this);
        }

        await base.OnInitializedAsync();
    }

    protected override async ValueTask DisposeAsyncCore(bool disposing)
    {
        if (disposing)
        {
            objRef?.Dispose();
        }

        await base.DisposeAsyncCore(disposing);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Built once per instance from the hash of one fixed string followed by a second fixed
            // string.
            var baseUrl = TextHelper.GetDeterministicHashCode("UPLOAD_KEY_PLACEHOLDER0") +
                          "UPLOAD_SECRET_PLACEHOLDER";

            await JSRuntime.InvokeVoidAsync(
                "window.sharedui.uploadzone.initialize",
                objRef,
                "UPLOAD_KEY_PLACEHOLDER",
                0,
                baseUrl);
        }

        await base.OnAfterRenderAsync(firstRender);
    }
}
