/*
 * Backs an edit form for one checklist item. On initialization it copies the item passed in into
 * an update DTO, and that copy is what gets saved. Saving sends the DTO through the
 * current-checklist service while the loading box runs, and raises OnClose only on success. Cancel
 * raises OnClose without contacting the service.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using BlazorBootstrap;
using TalriNo.SharedUI.Pages.Base;

namespace TalriNo.SharedUI.Pages.CheckLists
{ 
    public partial class CheckListItem_Edit : JSComponentBase
    {
        private Components.LoadingBox loadingBox;
        private CheckListItemUpdateDto cliDto;

        [Parameter] public CheckListItem CheckListItem { get; set; }
        [Parameter] public EventCallback OnClose { get; set; }
        [Inject] private Services.ICurrentCheckListService CurrentCheckListService { get; set; }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // OnInitialized runs once per component instance, so later changes to the
            // CheckListItem parameter do not reach this DTO.
            cliDto = new CheckListItemUpdateDto(CheckListItem);
        }

        async Task UpdateCheckListItemPrivate()
        {
            loadingBox.Start();
            var res = await CurrentCheckListService.UpdateCheckListItem(cliDto);
            loadingBox.Stop();

            // On a false result OnClose is not raised, so the component stays open with the
            // unsaved DTO.
            if (res)
            {
                await OnClose.InvokeAsync();
            }

        }

        async Task Cancel()
        {
            // Closes without sending cliDto, so any edits held in it are dropped.
            await OnClose.InvokeAsync();
        }

    }
}
