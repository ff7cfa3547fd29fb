/*
 * Backs the display of one checklist item and its actions. Editing only toggles a flag, which
 * EditCheckListItemClose clears again. Move, delete and completion changes all go through the
 * shared current-checklist service. Delete waits for a confirm dialog and calls the service only
 * when the dialog returns true.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Services;
using BlazorBootstrap;
using TalriNo.Shared;
using TalriNo.SharedUI.Components.ResponsiveMenu;

namespace TalriNo.SharedUI.Pages.CheckLists
{
    public partial class CheckListItem_Item : ComponentBase
    {
        [Inject] protected ICurrentCheckListService CurrentCheckListService { get; set; }

        [Parameter] public CheckListItem CheckListItem { get; set; }

        private CheckListItem_Edit checkListItemEdit { get; set; }
        private ConfirmDialog confirmDialog;
        /// <summary>
        /// Changes made by the handlers below take effect on the re-render Blazor performs after an
        /// event handler completes.
        /// </summary>
        private bool edit = false;

        /// <summary>
        /// The checkListItem argument is ignored; only the flag changes.
        /// </summary>
        async Task EditCheckListItem(CheckListItem checkListItem)
        {
            edit = true;
        }

        async Task EditCheckListItemClose()
        {
            edit = false;
        }

        async Task MoveCheckListItem(CheckListItem checkListItem, bool up)
        {
            // The up flag selects the direction, and the reordering itself happens in the service.
            await CurrentCheckListService.MoveCheckListItem(checkListItem, up);
        }

        async Task DeleteCheckListItem(CheckListItem item)
        {
            var options = new ConfirmDialogOptions { YesButtonText = Resources.UI._Delete, NoButtonText = Resources.UI._Cancel, IsVerticallyCentered = true };
            // ShowAsync returns true only for the Yes button, so any other answer leaves the item
            // untouched.
            if (await confirmDialog.ShowAsync(
                title: "mazani item",
                message1: @$"chces smazat {item.Name}",
                confirmDialogOptions: options))
            {
                await CurrentCheckListService.DeleteCheckListItem(item);
            }
        }
        async Task UpdateCompleted()
        {
            // The DTO is built from the CheckListItem parameter at call time, not from an
            // argument, so it carries the item's current values.
            var cliDto = new CheckListItemUpdateCompletedDto(CheckListItem);
            await CurrentCheckListService.UpdateCompletedCheckListItem(cliDto);
        }
    }
}
