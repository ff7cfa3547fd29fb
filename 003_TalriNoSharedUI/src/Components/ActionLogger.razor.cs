using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Components;

public class ActionLogger : ComponentBase
{
    [Inject]
    private ActionTimerService TimerService { get; set; } = null!;

    private List<ActionLog> actionLogs = [];
    private Modal modal = null!;

    private long totalTime;

#if DEBUG
    private bool DebugMode = true;
#else
    private bool DebugMode = false;
#endif

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (DebugMode)
        {
            builder.OpenComponent<CollapsibleSection>(0);
            builder.AddComponentParameter(1, "Title", "Action logs");
            builder.AddComponentParameter(2, "IsCollapsed", true);
            builder.AddAttribute(3, "ChildContent", new RenderFragment(RenderSectionContent));
            builder.CloseComponent();
        }
    }

    private void RenderSectionContent(RenderTreeBuilder builder)
    {
        string title = totalTime > 0
            ? "Action log- " + FormatMilliseconds(totalTime) + " ms"
            : "Action log";

        builder.OpenComponent<DefaultModal>(4);
        builder.AddComponentParameter(5, "Title", title);
        builder.AddAttribute(6, "BodyTemplate", new RenderFragment(RenderLogTable));
        builder.AddAttribute(22, "FooterTemplate", new RenderFragment(RenderModalFooter));
        builder.AddComponentReferenceCapture(28, value => modal = (DefaultModal)value);
        builder.CloseComponent();

        builder.AddMarkupContent(29, "\r\n\r\n            ");

        builder.OpenComponent<Button>(30);
        builder.AddComponentParameter(31, "Color", ButtonColor.Primary);
        builder.AddComponentParameter(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenModal));
        builder.AddAttribute(33, "ChildContent", new RenderFragment(content => content.AddContent(34, "Action Logs")));
        builder.CloseComponent();
    }

    private void RenderLogTable(RenderTreeBuilder builder)
    {
        builder.OpenElement(7, "table");
        builder.AddAttribute(8, "class", "table table-striped");
        builder.AddMarkupContent(9,
            "<thead><tr><th>Akce</th>\r\n" +
            "                                <th>Čas od začátku (ms)</th>\r\n" +
            "                                <th>Čas od poslední akce (ms)</th></tr></thead>\r\n" +
            "                        ");

        builder.OpenElement(10, "tbody");
        foreach (ActionLog log in actionLogs)
        {
            builder.OpenElement(11, "tr");

            builder.OpenElement(12, "td");
            builder.AddContent(13, log.Message);
            builder.CloseElement();

            builder.AddMarkupContent(14, "\r\n                                    ");

            builder.OpenElement(15, "td");
            builder.AddAttribute(16, "class", "text-end");
            builder.AddContent(17, FormatMilliseconds(log.TimeSinceStart));
            builder.CloseElement();

            builder.AddMarkupContent(18, "\r\n                                    ");

            builder.OpenElement(19, "td");
            builder.AddAttribute(20, "class", "text-end");
            builder.AddContent(21, FormatMilliseconds(log.TimeSinceLast));
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderModalFooter(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Button>(23);
        builder.AddComponentParameter(24, "Color", ButtonColor.Secondary);
        builder.AddComponentParameter(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HideModal));
        builder.AddAttribute(26, "ChildContent", new RenderFragment(content => content.AddMarkupContent(27, "Zavřít")));
        builder.CloseComponent();
    }

    private string FormatMilliseconds(long milliseconds)
    {
        return milliseconds.ToString("N0").Replace(",", " ");
    }

    private async Task OpenModal()
    {
        actionLogs = [.. TimerService.ActionLogs];
        if (actionLogs.Count > 0)
        {
            totalTime = actionLogs[^1].TimeSinceStart;
        }
        else
        {
            totalTime = 0;
        }
        await modal.ShowAsync();
    }

    private async Task HideModal()
    {
        await modal.HideAsync();
    }
}
