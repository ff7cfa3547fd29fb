// Stand-in for the unserved Blazor.Bootstrap package, written from its callers in
// 003_TalriNoSharedUI: only the members they use. Renders Bootstrap 5 markup and needs no
// Bootstrap JS.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorBootstrap;

/// <summary>
/// Bootstrap 5 modal dialog. It renders only while shown: the dialog with the classes
/// <c>modal fade show d-block</c> and a <c>modal-backdrop fade show</c> behind it, so the body's
/// components exist only between <see cref="ShowAsync"/> and <see cref="HideAsync"/>.
/// </summary>
public class Modal : ComponentBase, IHandleEvent, IAsyncDisposable
{
    private bool isVisible;
    private TaskCompletionSource? rendered;
    // Renders and after-render calls are counted, so the shown task waits for the after-render
    // of the render that drew the dialog, not for a late one of an earlier render.
    private int renderCount, afterRenderCount, shownAtRender;

    [Parameter] public string? Title { get; set; }
    [Parameter] public ModalSize Size { get; set; }
    [Parameter] public ModalFullscreen Fullscreen { get; set; }
    [Parameter] public ModalType ModalType { get; set; }
    [Parameter] public bool IsVerticallyCentered { get; set; }
    /// <summary>Scrolls the body inside the dialog instead of the whole dialog.</summary>
    [Parameter] public bool IsScrollable { get; set; }
    /// <summary>When set, a click on the backdrop does not close the dialog.</summary>
    [Parameter] public bool UseStaticBackdrop { get; set; }
    [Parameter] public bool CloseOnEscape { get; set; } = true;
    [Parameter] public RenderFragment? BodyTemplate { get; set; }
    [Parameter] public RenderFragment? FooterTemplate { get; set; }
    /// <summary>Fires once the dialog has rendered after being hidden.</summary>
    [Parameter] public EventCallback OnShown { get; set; }
    /// <summary>Fires when hiding starts, before the dialog leaves the page.</summary>
    [Parameter] public EventCallback OnHiding { get; set; }
    /// <summary>Fires after the dialog has left the page.</summary>
    [Parameter] public EventCallback OnHidden { get; set; }

    /// <summary>
    /// Shows the dialog. The task completes after the body has rendered, so references captured
    /// inside it can be used right after the await.
    /// </summary>
    public Task ShowAsync() => InvokeAsync(async () =>
    {
        var wasVisible = isVisible;
        isVisible = true;
        rendered ??= new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        var wait = rendered.Task;
        StateHasChanged();
        await wait;
        if (!wasVisible && isVisible)
            await OnShown.InvokeAsync();
    });

    /// <summary>Hides the dialog; the header's close button and the backdrop do the same.</summary>
    public Task HideAsync() => InvokeAsync(async () =>
    {
        if (!isVisible)
            return;
        isVisible = false;
        ReleaseShown();
        await OnHiding.InvokeAsync();
        StateHasChanged();
        await OnHidden.InvokeAsync();
    });

    /// <summary>Releases a <see cref="ShowAsync"/> that still waits for a render.</summary>
    public ValueTask DisposeAsync()
    {
        ReleaseShown();
        return ValueTask.CompletedTask;
    }

    protected override void OnAfterRender(bool firstRender)
    {
        afterRenderCount++;
        if (shownAtRender != 0 && afterRenderCount >= shownAtRender)
            ReleaseShown();
    }

    private void ReleaseShown()
    {
        var done = rendered;
        rendered = null;
        shownAtRender = 0;
        done?.TrySetResult();
    }

    /// <summary>
    /// The dialog's own handlers re-render it only where they change it, so a key press in the
    /// body does not re-render the body.
    /// </summary>
    Task IHandleEvent.HandleEventAsync(EventCallbackWorkItem callback, object? arg) => callback.InvokeAsync(arg);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        renderCount++;
        if (!isVisible)
            return;
        if (rendered != null && shownAtRender == 0)
            shownAtRender = renderCount;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal fade show d-block");
        builder.AddAttribute(2, "tabindex", "-1");
        builder.AddAttribute(3, "role", "dialog");
        builder.AddAttribute(4, "aria-modal", "true");
        // Bootstrap lets clicks beside .modal-content fall through .modal-dialog; passing them
        // through .modal too makes them reach the backdrop below.
        if (!UseStaticBackdrop)
            builder.AddAttribute(5, "style", "pointer-events:none");
        if (CloseOnEscape)
            builder.AddAttribute(6, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", DialogClass());
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "modal-content");

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", ModalType == ModalType.Info ? "modal-header text-bg-info" : "modal-header");
        builder.OpenElement(13, "h5");
        builder.AddAttribute(14, "class", "modal-title");
        builder.AddContent(15, Title);
        builder.CloseElement();
        builder.OpenElement(16, "button");
        builder.AddAttribute(17, "type", "button");
        builder.AddAttribute(18, "class", "btn-close");
        builder.AddAttribute(19, "aria-label", "Close");
        builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HideAsync));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "modal-body");
        builder.AddContent(23, BodyTemplate);
        builder.CloseElement();

        if (FooterTemplate != null)
        {
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "modal-footer");
            builder.AddContent(26, FooterTemplate);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "modal-backdrop fade show");
        if (!UseStaticBackdrop)
            builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HideAsync));
        builder.CloseElement();
    }

    private string DialogClass()
    {
        var css = "modal-dialog";
        if (Size == ModalSize.Large)
            css += " modal-lg";
        else if (Size == ModalSize.ExtraLarge)
            css += " modal-xl";
        if (Fullscreen == ModalFullscreen.SmallDown)
            css += " modal-fullscreen-sm-down";
        if (IsVerticallyCentered)
            css += " modal-dialog-centered";
        if (IsScrollable)
            css += " modal-dialog-scrollable";
        return css;
    }

    private Task OnKeyDown(KeyboardEventArgs e) => e.Key == "Escape" ? HideAsync() : Task.CompletedTask;
}
