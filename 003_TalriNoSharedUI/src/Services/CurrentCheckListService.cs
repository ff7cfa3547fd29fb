/*
 * Holds the one checklist the UI is working on, plus edit and owner flags derived from its role,
 * and sends checklist, group and item changes to iTalriNoService. A list is loaded with
 * SetCheckList (online, by id) or SetOfflineCheckList (from JSON). Methods that need the loaded
 * list return early when none is set. After a successful change the list is fetched again by id
 * through ReloadCheckList, which recomputes the flags and raises CheckListReloaded. DTOs with
 * ClientValidate are checked before the server call, and validation and server errors are reported
 * as notifications rather than returned.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Newtonsoft.Json;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Models;
using TalriNo.Shared.Notifications;
using TalriNo.Shared;
using System.Security.Cryptography.X509Certificates;

namespace TalriNo.SharedUI.Services
{
    public class CurrentCheckListService : ICurrentCheckListService
    {
        /// <summary>
        /// Null until SetCheckList or SetOfflineCheckList runs, and again after UnloadCheckList.
        /// </summary>
        private CheckList? _checkList = null;
        /// <summary>
        /// True only for a list loaded online whose role is owner or editor.
        /// </summary>
        private bool _userCanEditCheckList = false;
        /// <summary>
        /// Follows the owner role alone, for online and offline lists alike.
        /// </summary>
        private bool _userOwnCheckList = false;
        /// <summary>
        /// Null before the first load, false after SetCheckList and true after SetOfflineCheckList.
        /// UnloadCheckList leaves it at its last value.
        /// </summary>
        private bool? _loadedOfflineVersion = null;
        
        private iTalriNoService TalriNoService { get; set; }
        private INotificationService NotificationService { get; set; }
        private AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        /// <summary>
        /// Mirrors the handlers attached through CheckListReloaded's accessors.
        /// </summary>
        List<Action<ReloadCheckListParam>> checkListReloadedDelegates = new List<Action<ReloadCheckListParam>>();

        public CurrentCheckListService(iTalriNoService talriNoService, INotificationService notificationService, AuthenticationStateProvider authenticationStateProvider)
        {
            this.TalriNoService = talriNoService;
            this.NotificationService = notificationService;
            this.AuthenticationStateProvider = authenticationStateProvider;
        }

        public CheckList? CheckList
        {
            get
            {
                return _checkList;
            }
        }
        
        /// <summary>
        /// Each handler goes to the private backing event and into the list. Removing a handler
        /// that was never added changes neither.
        /// </summary>
        public event Action<ReloadCheckListParam> CheckListReloaded
        {
            add
            {
                CheckListReloadedReal += value;
                checkListReloadedDelegates.Add(value);
            }
            remove
            {
                CheckListReloadedReal -= value;
                checkListReloadedDelegates.Remove(value);
            }
        }

        private event Action<ReloadCheckListParam>? CheckListReloadedReal;

        public bool? LoadedOfflineVersion => _loadedOfflineVersion;


        /// <summary>
        /// Marks the list as online before recomputing the flags, so the role can grant editing.
        /// </summary>
        public async Task SetCheckList(int id)
        {
            _checkList = await TalriNoService.GetCheckList(id);
            _loadedOfflineVersion = false;
            await LoadUserCanEditCheckList();
        }
        
        /// <summary>
        /// Marks the list as offline, so UserCanEditCheckList stays false whatever the role. The
        /// owner flag still follows the role.
        /// </summary>
        public async Task SetOfflineCheckList(string checkListJson)
        {
            _checkList = TalriNoService.GetCheckListFromJson(checkListJson);
            _loadedOfflineVersion = true;
            await LoadUserCanEditCheckList();
        }
        

        public void UnloadCheckList()
        {
            // Clears only the list and the edit flag. The owner and offline flags keep their
            // values until the next load.
            _checkList = null;
            _userCanEditCheckList = false;
        }

        /// <summary>
        /// Fetches the list again by its current Id and recomputes the flags before raising the
        /// event, so handlers see the new list and the new edit flag. The param is passed to
        /// handlers unchanged; every call in this class passes null.
        /// </summary>
        public async Task ReloadCheckList(ReloadCheckListParam? param)
        {
            if (_checkList != null)
            {
                _checkList = await TalriNoService.GetCheckList(_checkList.Id);
                await LoadUserCanEditCheckList();
                
                CheckListReloadedReal?.Invoke(param);
            }
            else
            {
                // Every update, add, move and delete that succeeds on the server ends here. Update
                // calls that run while no list is loaded therefore throw after their save
                // succeeds.
                throw new Exception("CheckList not set.");
            }
        }

        /// <summary>
        /// Example: an online list with role prEditor gives edit true and own false. An offline
        /// list with prOwner gives edit false and own true.
        /// </summary>
        private async Task LoadUserCanEditCheckList()
        {
            _userCanEditCheckList = false;
            // A null _loadedOfflineVersion means neither load method has run yet, so editing stays
            // off.
            if (_checkList != null && _loadedOfflineVersion != null)
            {
                if(_loadedOfflineVersion == false)
                {
                    if (_checkList.Role == enmPermissionRole.prOwner || _checkList.Role == enmPermissionRole.prEditor)
                    {
                        _userCanEditCheckList = true;
                    }
                }
            }
            
            _userOwnCheckList = false;
            if (_checkList != null)
            {
                if (_checkList.Role == enmPermissionRole.prOwner)
                {
                    _userOwnCheckList = true;
                }
            }
        }

        public bool UserCanEditCheckList()
        {
            return _userCanEditCheckList;
        }

        //CheckList

        public async Task<bool> UpdateCheckList(CheckListUpdateDto checkListUpdateDto)
        {
            // Any client-side message stops the method before the server call. All messages are
            // shown as one error group and the method returns false.
            List<ValidationMessage> validationMessages = checkListUpdateDto.ClientValidate();
            if (validationMessages.Count > 0)
            {
                NotificationGroup notificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, validationMessages.Cast<INotification>().ToList());
                NotificationService.AddNotificationGroup(notificationGroup);

                return false;
            }

            // Success is judged by a non-null saveResult.Object. On success the list is reloaded
            // and the method returns true; otherwise the server's validation results are shown as
            // an error group.
            SaveResultWithValidation<CheckList> saveResult = await TalriNoService.CheckListUpdateAsync(checkListUpdateDto);

            if (saveResult.Object != null)
            {
                await ReloadCheckList(null);
                return true;
            }

            NotificationGroup saveResultNotificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, saveResult.validationResults.Cast<INotification>().ToList());
            NotificationService.AddNotificationGroup(saveResultNotificationGroup);

            return false;
        }

        public async Task<bool> DeleteCheckList()
        {
            // Returns false when no list is loaded.
            if(_checkList != null)
            {
                try
                {
                    // An exception from the delete call is reported as a notification, and the
                    // caller gets false.
                    DeleteResultWithValidation deleteResultWithValidation = await TalriNoService.CheckListDeleteAsync(_checkList.Id);
                    // On success the method returns true without reloading or clearing _checkList,
                    // so the deleted list stays loaded until the caller unloads or replaces it.
                    if (deleteResultWithValidation.IsDeleted)
                    {
                        return true;
                    }
                    else
                    {
                        NotificationGroup notificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, deleteResultWithValidation.validationResults.Cast<INotification>().ToList());
                        NotificationService.AddNotificationGroup(notificationGroup);
                    }
                }
                catch(Exception ex)
                {
                    NotificationService.AddNotification(enmNotificationType.Error, "Errors", ex.Message);
                }
                
            }
            return false;
        }

        public async Task<bool> CopyCheckList(int? tripId)
        {
            // The null-forgiving access throws NullReferenceException when no list is loaded.
            return await CopyCheckListShared(this.CheckList!.Id, tripId, NotificationService, TalriNoService);
        }

        /// <summary>
        /// Static and independent of the loaded list: it copies checklist fromCheckListId, passing
        /// tripId through to the DTO. It reports failures to the given notification service and
        /// never reloads the current list.
        /// </summary>
        public static async Task<bool> CopyCheckListShared(int fromCheckListId, int? tripId, INotificationService notificationService, iTalriNoService talriNoService)
        {
            CheckListCopyDto checkListCopyDto = new CheckListCopyDto();
            checkListCopyDto.CheckListId = fromCheckListId;
            checkListCopyDto.TripId = tripId;
            List<ValidationMessage> validationMessages = checkListCopyDto.ClientValidate();
            if (validationMessages.Count > 0)
            {
                NotificationGroup notificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, validationMessages.Cast<INotification>().ToList());
                notificationService.AddNotificationGroup(notificationGroup);

                return false;
            }

            SaveResultWithValidation<CheckList> saveResult = await talriNoService.CheckListCopyAsync(checkListCopyDto);

            if (saveResult.Object != null)
            {
                return true;
            }

            NotificationGroup saveResultNotificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, saveResult.validationResults.Cast<INotification>().ToList());
            notificationService.AddNotificationGroup(saveResultNotificationGroup);

            return false;
        }

        //Group

        public async Task AddCheckListGroup(CheckListGroupInsertDto checkListGroupInsertDto)
        {
            if (_checkList != null)
            {
                // Overwrites any CheckListId already in the DTO with the loaded list's id.
                checkListGroupInsertDto.CheckListId = _checkList.Id;

                // Unlike the update path, the DTO is not validated first and a failed save is not
                // reported; the method just skips the reload.
                SaveResultWithValidation<CheckListGroup> saveResult = await TalriNoService.CheckListGroupInsertAsync(checkListGroupInsertDto);
                if (saveResult.Object != null)
                {
                    await ReloadCheckList(null);
                }
            }
        }

        public async Task<bool> UpdateCheckListGroup(CheckListGroupUpdateDto checkListGroupUpdateDto)
        {
            // Same validate, save, reload pattern as UpdateCheckList, returning false on client or
            // server errors.
            List<ValidationMessage> validationMessages = checkListGroupUpdateDto.ClientValidate();
            if (validationMessages.Count > 0)
            {
                NotificationGroup notificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, validationMessages.Cast<INotification>().ToList());
                NotificationService.AddNotificationGroup(notificationGroup);

                return false;
            }

            SaveResultWithValidation<CheckListGroup> saveResult = await TalriNoService.CheckListGroupUpdateAsync(checkListGroupUpdateDto);

            if (saveResult.Object != null)
            {
                await ReloadCheckList(null);
                return true;
            }

            NotificationGroup saveResultNotificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, saveResult.validationResults.Cast<INotification>().ToList());
            NotificationService.AddNotificationGroup(saveResultNotificationGroup);

            return false;
        }


        /// <summary>
        /// Mověj polozku v seznnamu o jedno nahoru nebo dulů
        /// </summary>
        public async Task MoveCheckListGroup(CheckListGroup checkListGroup, bool up)
        {
            // A group without an order index is left where it is, with no notification.
            if (checkListGroup.OrderIndex().HasValue == false)
                return;

            // Example: index 3 gives 2 for up and 4 for down. Moving up from 0 gives -1, which the
            // internal method rejects. No upper bound is checked here; a move past the end goes to
            // the server.
            var newIndex = up ? checkListGroup.OrderIndex()!.Value - 1 : checkListGroup.OrderIndex()!.Value + 1;

            await MoveCheckListGroupInternalAsync(checkListGroup, newIndex);
        }

        /// <summary>
        /// Metoda MoveGroup přesune skupinu na novou pozici.
        /// </summary>
        public async Task MoveCheckListGroup(CheckListGroup checkListGroup, int newIndex)
        {
            // No index check here; a missing order index surfaces as an exception that the
            // internal method reports.
            await MoveCheckListGroupInternalAsync(checkListGroup, newIndex);
        }

        private async Task MoveCheckListGroupInternalAsync(CheckListGroup checkListGroup, int newIndex)
        {
            if (_checkList == null)
                return;

            try
            {
                // Throws when the group has no order index; the catch below reports it and the
                // move is dropped.
                var oldIndex = checkListGroup.OrderIndex()!.Value;

                // Negative targets and moves to the current position return without a server call
                // or notification.
                if (newIndex < 0 || newIndex == oldIndex)
                    return;

                CheckListGroupMoveToPositionDto checkListGroupMoveToPositionDto = new CheckListGroupMoveToPositionDto();
                // The client's ConcurrencyCheck value for the group is sent along with the move.
                checkListGroupMoveToPositionDto.ConcurrencyCheck = checkListGroup.ConcurrencyCheck;
                checkListGroupMoveToPositionDto.Id = checkListGroup.Id;
                checkListGroupMoveToPositionDto.CheckListGroupId = checkListGroup.CheckListId;
                checkListGroupMoveToPositionDto.Order = newIndex;

                SaveResultWithValidation<CheckListGroup> saveResult = await TalriNoService.CheckListGroupMoveToPositionAsync(checkListGroupMoveToPositionDto);
                // The list is reloaded only on success. A rejected move shows the server's
                // messages and leaves the local list as it was.
                if (saveResult.Object != null)
                {
                    await ReloadCheckList(null);
                }
                else
                {
                    NotificationGroup notificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, saveResult.validationResults.Cast<INotification>().ToList());
                    NotificationService.AddNotificationGroup(notificationGroup);
                }
            }
            catch(Exception ex)
            {
                NotificationService.AddNotification(enmNotificationType.Error, "Errors", ex.Message);
            }
        }

        public async Task DeleteCheckListGroup(CheckListGroup checkListGroup)
        {
            // Nothing happens when no list is loaded. A deleted group triggers a reload; a refusal
            // or an exception becomes a notification.
            if (_checkList != null)
            {
                try
                {
                    DeleteResultWithValidation deleteResultWithValidation = await TalriNoService.CheckListGroupDeleteAsync(checkListGroup.Id);
                    if (deleteResultWithValidation.IsDeleted)
                    {
                        await ReloadCheckList(null);
                    }
                    else
                    {
                        NotificationGroup notificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, deleteResultWithValidation.validationResults.Cast<INotification>().ToList());
                        NotificationService.AddNotificationGroup(notificationGroup);
                    }
                }
                catch(Exception ex)
                {
                    NotificationService.AddNotification(enmNotificationType.Error, "Errors", ex.Message);
                }
            }
        }

        public async Task<bool> CopyCheckListGroup(int checkListGroupId, int checkListId)
        {
            // Delegates to the static version, which needs no loaded list and does not reload it.
            return await CopyCheckListGroupShared(checkListGroupId, checkListId, NotificationService, TalriNoService);
        }
        /// <summary>
        /// Copies group checkListGroupId into checklist checkListId, with the same validate, save
        /// and report pattern as CopyCheckListShared. It returns true on success without reloading.
        /// </summary>
        public static async Task<bool> CopyCheckListGroupShared(int checkListGroupId, int checkListId, INotificationService notificationService, iTalriNoService talriNoService)
        {
            CheckListGroupCopyDto checkListGroupCopyDto = new CheckListGroupCopyDto();
            checkListGroupCopyDto.CheckListGroupId = checkListGroupId;
            checkListGroupCopyDto.CheckListId = checkListId;

            List<ValidationMessage> validationMessages = checkListGroupCopyDto.ClientValidate();
            if (validationMessages.Count > 0)
            {
                NotificationGroup notificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, validationMessages.Cast<INotification>().ToList());
                notificationService.AddNotificationGroup(notificationGroup);

                return false;
            }

            SaveResultWithValidation<CheckListGroup> saveResult = await talriNoService.CheckListGroupCopyAsync(checkListGroupCopyDto);

            if (saveResult.Object != null)
            {
                return true;
            }

            NotificationGroup saveResultNotificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, saveResult.validationResults.Cast<INotification>().ToList());
            notificationService.AddNotificationGroup(saveResultNotificationGroup);

            return false;
        }


        //Item
        
        public async Task AddCheckListItem(CheckListItemInsertDto checkListItemInsertDto)
        {
            if (_checkList != null)
            {
                // Overwrites the DTO's CheckListId with the loaded list's id. As with
                // AddCheckListGroup, there is no client validation and a failed save is not
                // reported.
                checkListItemInsertDto.CheckListId = _checkList.Id;
                
                SaveResultWithValidation<CheckListItem> saveResult = await TalriNoService.CheckListItemInsertAsync(checkListItemInsertDto);
                if (saveResult.Object != null)
                {
                    await ReloadCheckList(null);
                }
            }
        }

        public async Task<bool> UpdateCheckListItem(CheckListItemUpdateDto checkListItemUpdateDto)
        {
            // Same validate, save, reload pattern as UpdateCheckList, returning false on client or
            // server errors.
            List<ValidationMessage> validationMessages = checkListItemUpdateDto.ClientValidate();
            if (validationMessages.Count > 0)
            {
                NotificationGroup notificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, validationMessages.Cast<INotification>().ToList());
                NotificationService.AddNotificationGroup(notificationGroup);

                return false;
            }

            SaveResultWithValidation<CheckListItem> saveResult = await TalriNoService.CheckListItemUpdateAsync(checkListItemUpdateDto);

            if (saveResult.Object != null)
            {
                await ReloadCheckList(null);
                return true;
            }

            NotificationGroup saveResultNotificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, saveResult.validationResults.Cast<INotification>().ToList());
            NotificationService.AddNotificationGroup(saveResultNotificationGroup);

            return false;
        }

        public async Task<bool> UpdateCompletedCheckListItem(CheckListItemUpdateCompletedDto checkListItemUpdateCompletedDto)
        {
            // Changes only the item's completed state through its own server call, with the same
            // validate, save, reload and notify steps.
            List<ValidationMessage> validationMessages = checkListItemUpdateCompletedDto.ClientValidate();
            if (validationMessages.Count > 0)
            {
                NotificationGroup notificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, validationMessages.Cast<INotification>().ToList());
                NotificationService.AddNotificationGroup(notificationGroup);

                return false;
            }

            SaveResultWithValidation<CheckListItem> saveResult = await TalriNoService.CheckListItemUpdateCompletedAsync(checkListItemUpdateCompletedDto);

            if (saveResult.Object != null)
            {
                await ReloadCheckList(null);
                return true;
            }

            NotificationGroup saveResultNotificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, saveResult.validationResults.Cast<INotification>().ToList());
            NotificationService.AddNotificationGroup(saveResultNotificationGroup);

            return false;
        }

        /// <summary>
        /// Mověj polozku v seznnamu o jedno nahoru nebo dulů
        /// </summary>
        public async Task MoveCheckListItem(CheckListItem checkListItem, bool up)
        {
            // An item without an order index is left where it is. Otherwise the index moves by
            // one, as in MoveCheckListGroup.
            if (checkListItem.OrderIndex().HasValue == false)
                return;

            var newIndex = up ? checkListItem.OrderIndex()!.Value - 1 : checkListItem.OrderIndex()!.Value + 1;

            // Passes the item's current group, so the item stays in its group.
            await MoveCheckListItemInternalAsync(checkListItem, newIndex, checkListItem.CheckListGroupId);
        }

        /// <summary>
        /// Metoda MoveItem přesune položku na novou pozici v rámci aktuální skupiny.
        /// </summary>
        public async Task MoveCheckListItem(CheckListItem checkListItem, int newIndex)
        {
            // Keeps the item in its current group and moves it to newIndex.
            await MoveCheckListItemInternalAsync(checkListItem, newIndex, checkListItem.CheckListGroupId);
        }

        /// <summary>
        /// Metoda MoveItem přesune položku na novou pozici v rámci specifické skupiny.
        /// </summary>
        public async Task MoveCheckListItem(CheckListItem checkListItem, int newIndex, int? newCheckListGroupId)
        {
            // newCheckListGroupId goes into the DTO as given, including null.
            await MoveCheckListItemInternalAsync(checkListItem, newIndex, newCheckListGroupId);
        }

        private async Task MoveCheckListItemInternalAsync(CheckListItem checkListItem, int newIndex, int? newCheckListGroupId)
        {
            if (_checkList == null)
                return;

            try
            {
                // Throws when the item has no order index; the exception is reported and the move
                // is dropped.
                var oldIndex = checkListItem.OrderIndex()!.Value;

                // Only negative targets are rejected. Unlike groups, a move to the same index
                // still reaches the server, so a move to another group at the same position goes
                // through.
                if (newIndex < 0)
                    return;

                CheckListItemMoveToPositionDto checkListItemMoveToPositionDto = new CheckListItemMoveToPositionDto();
                checkListItemMoveToPositionDto.ConcurrencyCheck = checkListItem.ConcurrencyCheck;
                checkListItemMoveToPositionDto.Id = checkListItem.Id;
                // The target group comes from the caller, while CheckListId stays the item's own
                // list.
                checkListItemMoveToPositionDto.CheckListGroupId = newCheckListGroupId;
                checkListItemMoveToPositionDto.CheckListId = checkListItem.CheckListId;
                checkListItemMoveToPositionDto.Order = newIndex;

                SaveResultWithValidation<CheckListItem> saveResult = await TalriNoService.CheckListItemMoveToPositionAsync(checkListItemMoveToPositionDto);
                // The list is reloaded on success. A rejected move shows the server's validation
                // messages instead.
                if (saveResult.Object != null)
                {
                    await ReloadCheckList(null);
                }
                else
                {
                    NotificationGroup notificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, saveResult.validationResults.Cast<INotification>().ToList());
                    NotificationService.AddNotificationGroup(notificationGroup);
                }
            }
            catch(Exception ex)
            {
                NotificationService.AddNotification(enmNotificationType.Error, "Errors", ex.Message);
            }
        }

        public async Task DeleteCheckListItem(CheckListItem checkListItem)
        {
            // Same flow as DeleteCheckListGroup: a reload on success, and notifications for a
            // refusal or an exception.
            if (_checkList != null)
            {
                try
                {
                    DeleteResultWithValidation deleteResultWithValidation = await TalriNoService.CheckListItemDeleteAsync(checkListItem.Id);
                    if (deleteResultWithValidation.IsDeleted)
                    {
                        await ReloadCheckList(null);
                    }
                    else
                    {
                        NotificationGroup notificationGroup = new NotificationGroup("Errors", enmNotificationType.Error, deleteResultWithValidation.validationResults.Cast<INotification>().ToList());
                        NotificationService.AddNotificationGroup(notificationGroup);
                    }
                }
                catch(Exception ex)
                {
                    NotificationService.AddNotification(enmNotificationType.Error, "Errors", ex.Message);
                }
            }
        }

        public async Task ImportCheckListItems(ImportCheckListItemsDto importCheckListItemsDto)
        {
            if (_checkList != null)
            {
                // The imported items are sent for the loaded list, whatever CheckListId the DTO
                // held.
                importCheckListItemsDto.CheckListId = _checkList.Id;

                SaveResultWithValidation<CheckList> saveResult = await TalriNoService.ImportCheckListItemsAsync(importCheckListItemsDto);
                // A failed import is neither reported nor reloaded; the loaded list stays as it
                // was.
                if (saveResult.Object != null)
                {
                    await ReloadCheckList(null);
                }
            }
        }


    }
}
