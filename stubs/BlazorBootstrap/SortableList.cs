// Stand-in for the unserved Blazor.Bootstrap package, written from its callers in
// 003_TalriNoSharedUI: only the members they use. The dragging is SortableJS's (npm sortablejs,
// loaded by the host page as the global Sortable), driven by wwwroot/sortablelist.js.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace BlazorBootstrap;

/// <summary>Positions of an item that was dragged to another place.</summary>
public class SortableListEventArgs
{
    public SortableListEventArgs(int oldIndex, int newIndex, string fromListName, string toListName)
    {
        OldIndex = oldIndex;
        NewIndex = newIndex;
        FromListName = fromListName;
        ToListName = toListName;
    }

    /// <summary>Index of the item in its list before the drag.</summary>
    public int OldIndex { get; }
    /// <summary>Index where it was dropped, in the list it was dropped into.</summary>
    public int NewIndex { get; }
    /// <summary>Name of the list it came from ("" for a list without a name).</summary>
    public string FromListName { get; }
    /// <summary>Name of the list it went to; within one list the same as FromListName.</summary>
    public string ToListName { get; }
}

/// <summary>
/// Renders <see cref="ItemTemplate"/> for each item of <see cref="Data"/> (or
/// <see cref="EmptyDataTemplate"/> when there is none) and lets the items be dragged by the
/// <see cref="Handle"/> element. The list does not reorder <see cref="Data"/> itself: after a drop
/// the script puts the dragged element back and <see cref="OnUpdate"/> (within the list) or
/// <see cref="OnRemove"/> (to another list of the same <see cref="Group"/>, raised by the list it
/// left) tells the caller, which reorders its data and renders again.
/// </summary>
public class SortableList<TItem> : ComponentBase, IAsyncDisposable
{
    private ElementReference element;
    private DotNetObjectReference<SortableList<TItem>>? selfReference;

    [Inject] private IJSRuntime JS { get; set; } = default!;

    [Parameter] public List<TItem>? Data { get; set; }
    /// <summary>Selector of the element inside an item that starts a drag.</summary>
    [Parameter] public string? Handle { get; set; }
    /// <summary>Lists with the same group name can pass items to each other.</summary>
    [Parameter] public string? Group { get; set; }
    [Parameter] public string? Name { get; set; }
    [Parameter] public string? Class { get; set; }
    [Parameter] public EventCallback<SortableListEventArgs> OnUpdate { get; set; }
    [Parameter] public EventCallback<SortableListEventArgs> OnRemove { get; set; }
    [Parameter] public RenderFragment<TItem>? ItemTemplate { get; set; }
    [Parameter] public RenderFragment? EmptyDataTemplate { get; set; }

    /// <summary>Called by the script after a drop within this list.</summary>
    [JSInvokable]
    public Task OnUpdateJS(int oldIndex, int newIndex) =>
        InvokeAsync(() => OnUpdate.InvokeAsync(new SortableListEventArgs(oldIndex, newIndex, Name ?? "", Name ?? "")));

    /// <summary>Called by the script after an item of this list was dropped into another.</summary>
    [JSInvokable]
    public Task OnRemoveJS(int oldIndex, int newIndex, string? fromListName, string? toListName) =>
        InvokeAsync(() => OnRemove.InvokeAsync(new SortableListEventArgs(oldIndex, newIndex, fromListName ?? "", toListName ?? "")));

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", Class);
        builder.AddElementReferenceCapture(2, value => element = value);
        if (Data == null || Data.Count == 0)
        {
            builder.AddContent(3, EmptyDataTemplate);
        }
        else if (ItemTemplate != null)
        {
            foreach (var item in Data)
            {
                // Only elements with this class can be dragged; the script counts indexes among them.
                builder.OpenElement(4, "div");
                builder.SetKey(item);
                builder.AddAttribute(5, "class", "bb-sortable-list-item");
                builder.AddContent(6, ItemTemplate(item));
                builder.CloseElement();
            }
        }
        builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
            return;
        selfReference = DotNetObjectReference.Create(this);
        await JS.InvokeVoidAsync("blazorBootstrapStub.sortable.init", element, selfReference,
            new { group = Group, handle = Handle, name = Name });
    }

    async ValueTask IAsyncDisposable.DisposeAsync()
    {
        if (selfReference == null)
            return;
        try
        {
            await JS.InvokeVoidAsync("blazorBootstrapStub.sortable.dispose", element);
        }
        catch (JSDisconnectedException)
        {
            // The page is gone, and SortableJS with it.
        }
        selfReference.Dispose();
    }
}
