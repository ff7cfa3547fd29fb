// Stand-in for the unserved Blazor.Bootstrap package, written from its callers in
// 003_TalriNoSharedUI: only the members they use. Renders Bootstrap 5 tabs and needs no
// Bootstrap JS.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorBootstrap;

/// <summary>Argument of <see cref="Tab.OnClick"/>.</summary>
public class TabEventArgs
{
}

/// <summary>
/// Bootstrap tab headers (<c>ul.nav.nav-tabs</c>) over the panes of the <see cref="Tab"/>s in
/// its child content. The tab marked Active, or else the first, shows first.
/// </summary>
public class Tabs : ComponentBase
{
    private readonly List<Tab> tabs = new();
    private Tab? activeTab;

    [Parameter] public string? Class { get; set; }
    [Parameter] public bool EnableFadeEffect { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>Shows the tab at that position and calls its OnClick; out of range does nothing.</summary>
    public Task ShowTabByIndexAsync(int tabIndex) =>
        InvokeAsync(() => tabIndex >= 0 && tabIndex < tabs.Count ? ShowTabAsync(tabs[tabIndex]) : Task.CompletedTask);

    /// <summary>Shows the tab with that Name and calls its OnClick; an unknown name does nothing.</summary>
    public Task ShowTabByNameAsync(string tabName) =>
        InvokeAsync(() => tabs.Find(t => t.Name == tabName) is { } tab ? ShowTabAsync(tab) : Task.CompletedTask);

    internal bool IsActive(Tab tab) => tab == activeTab;

    internal void AddTab(Tab tab)
    {
        tabs.Add(tab);
        if (activeTab == null || tab.Active)
            activeTab = tab;
        StateHasChanged();
    }

    internal void RemoveTab(Tab tab)
    {
        tabs.Remove(tab);
        if (activeTab == tab)
            activeTab = tabs.FirstOrDefault();
        StateHasChanged();
    }

    private async Task ShowTabAsync(Tab tab)
    {
        activeTab = tab;
        StateHasChanged();
        foreach (var t in tabs)
            t.Refresh();
        await tab.OnClick.InvokeAsync(new TabEventArgs());
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", string.IsNullOrWhiteSpace(Class) ? "nav nav-tabs" : "nav nav-tabs " + Class.Trim());
        builder.AddAttribute(2, "role", "tablist");
        foreach (var tab in tabs)
        {
            builder.OpenElement(3, "li");
            builder.SetKey(tab);
            builder.AddAttribute(4, "class", "nav-item");
            builder.AddAttribute(5, "role", "presentation");
            builder.OpenElement(6, "button");
            builder.AddAttribute(7, "type", "button");
            builder.AddAttribute(8, "class", "nav-link" + (tab == activeTab ? " active" : "") + (string.IsNullOrEmpty(tab.Class) ? "" : " " + tab.Class));
            builder.AddAttribute(9, "role", "tab");
            builder.AddAttribute(10, "aria-selected", tab == activeTab ? "true" : "false");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowTabAsync(tab)));
            builder.AddContent(12, tab.TitleTemplate);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "tab-content");
        builder.OpenComponent<CascadingValue<Tabs>>(15);
        builder.AddComponentParameter(16, "Value", this);
        builder.AddComponentParameter(17, "IsFixed", true);
        builder.AddComponentParameter(18, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
    }
}

/// <summary>
/// One tab of a <see cref="Tabs"/>: its header shows <see cref="TitleTemplate"/>, and it renders
/// its own pane with <see cref="Content"/>, shown while the tab is active.
/// </summary>
public class Tab : ComponentBase, IDisposable
{
    [CascadingParameter] private Tabs? Parent { get; set; }

    [Parameter] public bool Active { get; set; }
    [Parameter] public string? Name { get; set; }
    [Parameter] public string? Class { get; set; }
    [Parameter] public EventCallback<TabEventArgs> OnClick { get; set; }
    [Parameter] public RenderFragment? TitleTemplate { get; set; }
    [Parameter] public RenderFragment? Content { get; set; }

    internal void Refresh() => StateHasChanged();

    protected override void OnInitialized() => Parent?.AddTab(this);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var css = Parent?.EnableFadeEffect == true ? "tab-pane fade" : "tab-pane";
        if (Parent?.IsActive(this) == true)
            css += " show active";
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", css);
        builder.AddAttribute(2, "role", "tabpanel");
        builder.AddContent(3, Content);
        builder.CloseElement();
    }

    void IDisposable.Dispose() => Parent?.RemoveTab(this);
}
