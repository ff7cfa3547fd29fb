/*
 * Declares the two values a parent component passes in, an ICheckListStat object and the IsRowView
 * flag, with no logic of its own.
 */
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using TalriNo.Shared;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Pages.Base;

namespace TalriNo.SharedUI.Pages.CheckLists;

public partial class CheckListStatistics:ComponentBase
{
    [Parameter]
    public ICheckListStat CheckListStat { get; set; }

    [Parameter]
    public bool IsRowView { get; set; }

}
