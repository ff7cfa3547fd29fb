using Blazored.LocalStorage;
using Microsoft.JSInterop;
using System.Threading.Tasks;
using System.Net.Http.Json;
using System.Text.Json;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Authentication;

namespace TalriNo.SharedUI.Services
{
    /// <summary>
    /// Holds one current checklist. The update, delete, group and item methods act on it and take
    /// no checklist id; CopyCheckListGroup names its target checklist explicitly. The move
    /// overloads work differently: the bool form steps one place and may cross into a neighbouring
    /// group, the int form sets an index within the group, and the three-argument item form can
    /// also change the group.
    /// </summary>
    public interface ICurrentCheckListService
    {
        /// <summary>
        /// This is null until SetCheckList or SetOfflineCheckList has loaded a checklist, and again
        /// after UnloadCheckList. Per their docs, LoadedOfflineVersion is null in the same states.
        /// </summary>
        CheckList? CheckList { get; }

        /// <summary>
        /// Set specific check list and load it from server.
        /// </summary>
        /// <param name="id">CheckList id</param>
        Task SetCheckList(int id);

        /// <summary>
        /// Set loaded check list also in offline mode.
        /// </summary>
        /// <param name="checkListJson">Serialized check list to json.</param>
        /// <returns>none</returns>
        Task SetOfflineCheckList(string checkListJson);

        /// <summary>
        /// Return true, if user can edit loaded check list, return false, when user is observer, check list not loaded or doesnt has owner.
        /// </summary>
        /// <returns>Return true, if user can edit loaded check list, return false, when user is observer, check list not loaded or doesnt has owner.</returns>
        bool UserCanEditCheckList();

        /// <summary>
        /// Remove currently loaded checklist.
        /// </summary>
        void UnloadCheckList();

        /// <summary>
        /// Reload currently loaded chckList on server.
        /// </summary>
        Task ReloadCheckList(ReloadCheckListParam param);

        /// <summary>
        /// Carries a ReloadCheckListParam, the type ReloadCheckList takes, so subscribers get the
        /// reload details. TripReloaded carries no argument, so its handlers must read Trip
        /// themselves.
        /// </summary>
        event Action<ReloadCheckListParam>? CheckListReloaded;

        /// <summary>
        /// Update checklist parameters on server.
        /// </summary>
        /// <param name="checkListUpdateDto">CheckList update info.</param>
        /// <returns>True on succes, othervise file.</returns>
        Task<bool> UpdateCheckList(CheckListUpdateDto checkListUpdateDto);

        /// <summary>
        /// Return true if checklist loaded in offline mode, false if loaded in online mode and null if checklist is not loaded.
        /// </summary>
        bool? LoadedOfflineVersion { get; }

        /// <summary>
        /// Delete checklist.
        /// </summary>
        Task<bool> DeleteCheckList();

        /// <summary>
        /// Copy checkList.
        /// </summary>
        /// <param name="tripId">Destination tripId, if null, user select this day.</param>
        Task<bool> CopyCheckList(int? tripId);

        /// <summary>
        /// Add checklist group.
        /// </summary>
        /// <param name="checkListGroupInsertDto">New group info.</param>
        Task AddCheckListGroup(CheckListGroupInsertDto checkListGroupInsertDto);

        /// <summary>
        /// Update checklist group.
        /// </summary>
        /// <param name="checkListGroupUpdateDto">Update info.</param>
        /// <returns>True on success, othervise fals.</returns>
        Task<bool> UpdateCheckListGroup(CheckListGroupUpdateDto checkListGroupUpdateDto);

        /// <summary>
        /// Change position of group.
        /// </summary>
        /// <param name="checkListGroup">Group, that we want to move.</param>
        /// <param name="up">True if we want to move up, false if down.</param>
        /// <returns>None.</returns>
        Task MoveCheckListGroup(CheckListGroup checkListGroup, bool up);

        /// <summary>
        /// Change position of group.
        /// </summary>
        /// <param name="checkListGroup">Group, that we want to move.</param>
        /// <param name="newIndex">New position of group.</param>
        /// <returns>None.</returns>
        Task MoveCheckListGroup(CheckListGroup checkListGroup, int newIndex);

        /// <summary>
        /// Delete group.
        /// </summary>
        /// <param name="checkListGroup">Group to delete.</param>
        Task DeleteCheckListGroup(CheckListGroup checkListGroup);

        /// <summary>
        /// Copy check list group to another checklist.
        /// </summary>
        /// <param name="checkListGroupId">Id of checkListGroup to copy.</param>
        /// <param name="checkListId">Id of checkList where checkListGroup will be copied.</param>       
        /// <returns>True if copy is success, false otherwize.</returns>
        Task<bool> CopyCheckListGroup(int checkListGroupId, int checkListId);

        /// <summary>
        /// Add new item into check list.
        /// </summary>
        /// <param name="checkListItemInsertDto">Item to add.</param>
        Task AddCheckListItem(CheckListItemInsertDto checkListItemInsertDto);

        /// <summary>
        /// Update checkList item on server.
        /// </summary>
        /// <param name="checkListItemUpdateDto">CheckList item to update.</param>
        /// <returns>True on success, false otherwize.</returns>
        Task<bool> UpdateCheckListItem(CheckListItemUpdateDto checkListItemUpdateDto);

        /// <summary>
        /// Update checkList item completed status on server.
        /// </summary>
        /// <param name="checkListItemUpdateCompletedDto">CheckList item to update.</param>
        /// <returns>True on success, false otherwize.</returns>
        Task<bool> UpdateCompletedCheckListItem(CheckListItemUpdateCompletedDto checkListItemUpdateCompletedDto);

        /// <summary>
        /// Change position of item with checklist group.
        /// </summary>
        /// <param name="checkListItem">Item, that we want to move.</param>
        /// <param name="up">True if we want to move up, false if down.</param>
        /// <remarks>If <paramref name="up"/> is set to true and checkListItem is first item in group, checkListItem is moved to previous group (if is posible). If <paramref name="up"/> is false and checkItem is last in group the item is moved to next group (if psiible).</remarks>
        /// <returns>None.</returns>
        Task MoveCheckListItem(CheckListItem checkListItem, bool up);

        /// <summary>
        /// Change position of item with checklist group.
        /// </summary>
        /// <param name="checkListItem">Item, that we want to move.</param>
        /// <param name="newIndex">New position in group.</param>
        /// <returns>None.</returns>
        Task MoveCheckListItem(CheckListItem checkListItem, int newIndex);

        /// <summary>
        /// Change position of item with checklist group.
        /// </summary>
        /// <param name="checkListItem">Item, that we want to move.</param>
        /// <param name="newIndex">New position in group.</param>
        /// <param name="newCheckListGroupId">Id of new group.</param>
        /// <returns>None.</returns>
        Task MoveCheckListItem(CheckListItem checkListItem, int newIndex, int? newCheckListGroupId);

        /// <summary>
        /// Delete item.
        /// </summary>
        /// <param name="checkListItem">Item to delete.</param>
        Task DeleteCheckListItem(CheckListItem checkListItem);

        /// <summary>
        /// Import items from another checklist.
        /// </summary>
        /// <param name="importCheckListItemsDto">Parameters for import.</param>
        Task ImportCheckListItems(ImportCheckListItemsDto importCheckListItemsDto);
    }
}
