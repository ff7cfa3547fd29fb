// Stand-in for the unserved Blazor.Bootstrap package, written from its callers in
// 003_TalriNoSharedUI: only the members they use.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorBootstrap;

/// <summary>Texts and placement of a <see cref="ConfirmDialog"/>.</summary>
public class ConfirmDialogOptions
{
    public string YesButtonText { get; set; } = "Yes";
    public string NoButtonText { get; set; } = "No";
    public bool IsVerticallyCentered { get; set; }
}

/// <summary>A <see cref="Modal"/> that asks a question and answers whether Yes was chosen.</summary>
public class ConfirmDialog : ComponentBase
{
    private Modal modal = default!;
    private string? title;
    private string? message;
    private ConfirmDialogOptions options = new();
    private TaskCompletionSource<bool>? answer;

    /// <summary>
    /// Shows <paramref name="message1"/> under <paramref name="title"/> and completes with true
    /// for Yes, false for No or when the dialog is closed otherwise.
    /// </summary>
    public async Task<bool> ShowAsync(string title, string message1, ConfirmDialogOptions confirmDialogOptions)
    {
        this.title = title;
        message = message1;
        options = confirmDialogOptions ?? new ConfirmDialogOptions();
        // A question still open when the next one comes is answered No.
        answer?.TrySetResult(false);
        var current = answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        await InvokeAsync(StateHasChanged);
        await modal.ShowAsync();
        return await current.Task;
    }

    private Task AnswerAsync(bool yes)
    {
        answer?.TrySetResult(yes);
        return modal.HideAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Modal>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddComponentParameter(2, "IsVerticallyCentered", options.IsVerticallyCentered);
        builder.AddComponentParameter(3, "OnHidden", EventCallback.Factory.Create(this, () => answer?.TrySetResult(false)));
        builder.AddComponentParameter(4, "BodyTemplate", (RenderFragment)(body => body.AddContent(5, message)));
        builder.AddComponentParameter(6, "FooterTemplate", (RenderFragment)(footer =>
        {
            footer.OpenComponent<Button>(7);
            footer.AddComponentParameter(8, "Color", ButtonColor.Secondary);
            footer.AddComponentParameter(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AnswerAsync(false)));
            footer.AddComponentParameter(10, "ChildContent", (RenderFragment)(text => text.AddContent(11, options.NoButtonText)));
            footer.CloseComponent();
            footer.OpenComponent<Button>(12);
            footer.AddComponentParameter(13, "Color", ButtonColor.Primary);
            footer.AddComponentParameter(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AnswerAsync(true)));
            footer.AddComponentParameter(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, options.YesButtonText)));
            footer.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(17, value => modal = (Modal)value);
        builder.CloseComponent();
    }
}
