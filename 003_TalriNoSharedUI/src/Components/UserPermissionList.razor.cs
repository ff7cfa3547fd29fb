/*
 * Shows the trip's owner, when the trip is not private, a card listing everyone with a permission
 * on the trip, each with a menu to change role or future role or to remove the user. The list is
 * fetched through TalriNoService at initialization and again after every change. Each change
 * clears permissionToObjects, so a LoadingBox shows, then calls CurrentTripService.SetRole. A
 * SelectRoleForUser modal and a ConfirmDialog are rendered after the card and captured by
 * reference for the invite and remove actions. A TripReloaded subscription re-renders the card
 * when the current trip changes.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.Filters;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;

namespace TalriNo.SharedUI.Components
{
    public class UserPermissionList : JSComponentBaseWithService
    {
        /// <summary>
        /// Set by the reference capture in BuildRenderTree; InviteUser calls into it, so it is
        /// usable only after the first render.
        /// </summary>
        private SelectRoleForUser selectRoleForUser;

        [Parameter]
        public int? TripId { get; set; }

 
        /// <summary>
        /// Null means loading: it starts null and is set back to null before each role change, and
        /// the render shows a LoadingBox for that state.
        /// </summary>
        DataViewResult<PermissionToObjectRow>? permissionToObjects;


        /// <summary>
        /// Assigned by reference capture during render; default! only silences the nullable warning
        /// until then.
        /// </summary>
        ConfirmDialog confirmDialog = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Both conditions are read from CurrentTripService.Trip on every render, which is why
            // TripReloaded triggers a re-render; when either fails, only the two dialogs below are
            // rendered.
            if (CurrentTripService.Trip.Role == enmPermissionRole.prOwner && CurrentTripService.Trip.Publication != enmTripPublication.tpPrivate)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "card mb-3");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "card-header d-flex justify-content-between align-items-center");
                builder.OpenElement(4, "div");
                builder.AddContent(5, UI.UserPermissionList_Title);
                builder.CloseElement();
                builder.AddMarkupContent(6, "\r\n            ");
                builder.OpenElement(7, "div");
                builder.OpenComponent<ResponsiveMenu.ResponsiveMenu>(8);
                // The invite item keeps the default RequiresEditPermission, so it appears only
                // when the current user can edit the trip.
                builder.AddComponentParameter(9, "HasEditPermission", CurrentTripService.UserCanEditTrip());
                builder.AddAttribute(10, "ChildContent", (RenderFragment)(menuBuilder =>
                {
                    menuBuilder.OpenComponent<ResponsiveMenu.ResponsiveMenuItem>(11);
                    menuBuilder.AddComponentParameter(12, "Icon", "fa-solid fa-user-plus");
                    menuBuilder.AddComponentParameter(13, "Text", UI.UserPermissionList_InviteUser);
                    menuBuilder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create(this, InviteUser));
                    menuBuilder.AddComponentParameter(15, "ShowInMainMenu", true);
                    menuBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(16, "\r\n        ");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "card-body");
                builder.OpenElement(19, "div");
                // Three states: loading, a table of rows, or a no-users message when the fetched
                // data is empty.
                if (permissionToObjects is null)
                {
                    builder.OpenComponent<LoadingBox>(20);
                    builder.AddComponentParameter(21, "start", true);
                    builder.CloseComponent();
                }
                else if (permissionToObjects.Data.Any())
                {
                    builder.OpenElement(22, "table");
                    builder.AddAttribute(23, "class", "table table-sm align-middle");
                    builder.OpenElement(24, "tbody");
                    foreach (var row in permissionToObjects.Data)
                    {
                        builder.OpenElement(25, "tr");
                        builder.OpenElement(26, "td");
                        builder.OpenElement(27, "ul");
                        builder.AddAttribute(28, "class", "nav  p-0");
                        builder.OpenElement(29, "li");
                        builder.AddAttribute(30, "class", "nav-item");
                        builder.AddMarkupContent(31, "<i class=\"fa-solid fa-user\"></i> ");
                        builder.AddContent(32, row.PublicUserName);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(33, "\r\n                                        ");
                        builder.OpenElement(34, "td");
                        builder.OpenElement(35, "div");
                        builder.AddAttribute(36, "class", "d-flex align-items-center flex-nowrap");
                        builder.OpenElement(37, "div");
                        builder.AddAttribute(38, "class", "me-2");
                        builder.AddContent(39, string.Format(UI.UserPermissionList_Role, Helper.GetDisplayName(row.Role)));
                        builder.CloseElement();
                        // Only a confirmed passive companion has a future role to show.
                        if (row.Role == enmPermissionRole.Trip_ConfirmedPassiveCompanion)
                        {
                            builder.OpenElement(40, "div");
                            builder.AddAttribute(41, "class", "me-2");
                            builder.OpenElement(42, "span");
                            builder.AddContent(43, string.Format(UI.UserPermissionList_FutureRole, Helper.GetDisplayName(row.FutureRole)));
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        builder.OpenElement(44, "div");
                        builder.OpenComponent<ResponsiveMenu.ResponsiveMenu>(45);
                        // Passing true shows every row action, all of which keep the default
                        // RequiresEditPermission; the card itself is already limited to the trip
                        // owner.
                        builder.AddComponentParameter(46, "HasEditPermission", true);
                        builder.AddAttribute(47, "ChildContent", (RenderFragment)(menuBuilder =>
                        {
                            // Visitors are offered promotion to editor and editors demotion to
                            // visitor; other roles get no role toggle.
                            if (row.Role == enmPermissionRole.prVisitor)
                            {
                                // The lambdas capture this iteration's row, so each click acts on
                                // its own user's id.
                                AddMenuItem(menuBuilder, 48, "fa-solid fa-pen",
                                    string.Format(UI.UserPermissionList_ChangeRoleTo, Helper.GetDisplayName(enmPermissionRole.prEditor)),
                                    () => SetUserRole(row.UserId, enmPermissionRole.prEditor));
                            }
                            if (row.Role == enmPermissionRole.prEditor)
                            {
                                AddMenuItem(menuBuilder, 52, "fa-solid fa-pen",
                                    string.Format(UI.UserPermissionList_ChangeRoleTo, Helper.GetDisplayName(enmPermissionRole.prVisitor)),
                                    () => SetUserRole(row.UserId, enmPermissionRole.prVisitor));
                            }
                            if (row.Role == enmPermissionRole.Trip_ConfirmedPassiveCompanion)
                            {
                                // A null future role compares as the enum's default value, so such
                                // a companion gets a toggle only if that default is prVisitor or
                                // prEditor.
                                if (row.FutureRole.GetValueOrDefault() == enmPermissionRole.prEditor)
                                {
                                    // The future role toggles between editor and visitor, while
                                    // the current role stays confirmed passive companion.
                                    AddMenuItem(menuBuilder, 56, "fa-solid fa-pen",
                                        string.Format(UI.UserPermissionList_ChangeFutureRoleTo, Helper.GetDisplayName(enmPermissionRole.prVisitor)),
                                        () => SetUserFutureRole(row.UserId, enmPermissionRole.prVisitor));
                                }
                                if (row.FutureRole.GetValueOrDefault() == enmPermissionRole.prVisitor)
                                {
                                    AddMenuItem(menuBuilder, 60, "fa-solid fa-pen",
                                        string.Format(UI.UserPermissionList_ChangeFutureRoleTo, Helper.GetDisplayName(enmPermissionRole.prEditor)),
                                        () => SetUserFutureRole(row.UserId, enmPermissionRole.prEditor));
                                }
                            }
                            // Removal is offered on every row, whatever its role.
                            AddMenuItem(menuBuilder, 64, "fa-solid fa-user-xmark",
                                UI.UserPermissionList_RemoveUser,
                                () => SetForbiddenUser(row.UserId, row.UserName));
                        }));
                        builder.CloseComponent();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(68, "div");
                    builder.AddAttribute(69, "class", "nocontent-info");
                    builder.AddContent(70, UI.UserPermissionList_NoUsers);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // Rendered outside the owner check so both references exist whatever the trip's state.
            builder.OpenComponent<SelectRoleForUser>(71);
            builder.AddComponentParameter(72, "InviteUserDone", EventCallback.Factory.Create(this, InviteUserDone));
            // Reference captures run only once the component exists, so selectRoleForUser and
            // confirmDialog stay unset until the first render completes.
            builder.AddComponentReferenceCapture(73, value => selectRoleForUser = (SelectRoleForUser)value);
            builder.CloseComponent();
            builder.AddMarkupContent(74, "\r\n");
            builder.OpenComponent<ConfirmDialog>(75);
            builder.AddComponentReferenceCapture(76, value => confirmDialog = (ConfirmDialog)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses four sequence numbers from sequence, which is why the calls above step by four: 48,
        /// 52, 56, 60, 64. The item keeps the default RequiresEditPermission and relies on the row
        /// menus passing true.
        /// </summary>
        private void AddMenuItem(RenderTreeBuilder builder, int sequence, string icon, string text, Func<Task> onClick)
        {
            builder.OpenComponent<ResponsiveMenu.ResponsiveMenuItem>(sequence);
            builder.AddComponentParameter(sequence + 1, "Icon", icon);
            builder.AddComponentParameter(sequence + 2, "Text", text);
            builder.AddComponentParameter(sequence + 3, "OnClick", EventCallback.Factory.Create(this, onClick));
            builder.CloseComponent();
        }

        /// <summary>
        /// Until the load finishes, the first render shows a LoadingBox because the list is still
        /// null.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadUserPermissionListsOnline();
            await base.OnInitializedAsync();
        }
        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Blazor calls OnInitialized before OnInitializedAsync, so the subscription is in
            // place before the first load; DisposeAsyncCore removes it so the service stops
            // calling into a disposed component.
            CurrentTripService.TripReloaded += OnReloadTrip;

        }
        private void OnReloadTrip()
        {
            StateHasChanged();
        }

        protected override async ValueTask DisposeAsyncCore(bool disposing)
        {
            if (disposing)
            {
                CurrentTripService.TripReloaded -= OnReloadTrip;
            }

            await base.DisposeAsyncCore(disposing);
        }

        /// <summary>
        /// Requests this trip's permissions as one page of up to 1000 rows sorted ascending by
        /// public user name, so rows beyond that are not fetched. TripId must be set, since Value
        /// throws when it is null.
        /// </summary>
        private async Task LoadUserPermissionListsOnline()
        {

            var req = new DataViewRequestFilter<PermissionToObjectFilter>();
            var filter = new PermissionToObjectFilter();
            filter.ObjectType = enmObjectType.otTrip;
            filter.Id = [TripId.Value];
            
            req.Filter = filter;
            req.PageIndex = 1;
            req.PageSize = 1000;
            req.SortName = "publicusername";
            req.SortAsc = true;
            permissionToObjects = await TalriNoService.GetPermissionToObjects(req);

        }
        private async Task SetForbiddenUser(string userId, string userName)
        {


            var options = new ConfirmDialogOptions { YesButtonText = UI.UserPermissionList_RemoveUser, NoButtonText = UI._Cancel, IsVerticallyCentered = true };
            // Only an explicit confirm (true) proceeds; cancelling leaves the list untouched.
            if (await confirmDialog.ShowAsync(
               title: UI.UserPermissionList_ConfirmDelete_Title,
               message1: string.Format(UI.UserPermissionList_ConfirmDelete_Message, userName),
               confirmDialogOptions: options) == true)
            {
                // Removal is recorded as the prForbidden role, not as a deletion.
                var model = new PermissionToObjectSetRoleDto()
                {
                    ObjectId = TripId.Value,
                    ObjectType = enmObjectType.otTrip,
                    Role = enmPermissionRole.prForbidden,
                    UserId = userId
                };

                // Clearing the list before the awaits lets the handler's render show the
                // LoadingBox while saving and reloading.
                permissionToObjects = null;

                await CurrentTripService.SetRole(model);
                await LoadUserPermissionListsOnline();
            }

        }

        private async Task InviteUser()
        {
            // The modal reports completion through InviteUserDone, which reloads the list.
            await selectRoleForUser.ShowModal();
        }
        private async Task InviteUserDone()
        {
            await LoadUserPermissionListsOnline();
        }


        /// <summary>
        /// Sets the user's current role; the row menus pass prEditor or prVisitor.
        /// </summary>
        private async Task SetUserRole(string userId, enmPermissionRole role)
        {                        
            var model = new PermissionToObjectSetRoleDto()
            {
                ObjectId = TripId.Value,
                ObjectType = enmObjectType.otTrip,
                Role = role,
                UserId = userId
            };

            permissionToObjects = null;

            await CurrentTripService.SetRole(model);
            await LoadUserPermissionListsOnline();
            
        }
        /// <summary>
        /// Keeps the role as confirmed passive companion and changes only FutureRole; both go in
        /// one SetRole call.
        /// </summary>
        private async Task SetUserFutureRole(string userId, enmPermissionRole role)
        {
            var model = new PermissionToObjectSetRoleDto()
            {
                ObjectId = TripId.Value,
                ObjectType = enmObjectType.otTrip,
                Role = enmPermissionRole.Trip_ConfirmedPassiveCompanion,
                FutureRole = role,
                UserId = userId
            };

            permissionToObjects = null;

            await CurrentTripService.SetRole(model);
            await LoadUserPermissionListsOnline();
        }

        /// <summary>
        /// False both while loading and when the fetched list is empty.
        /// </summary>
        private bool HasAnyUsers
        {
            get
            {
                if (permissionToObjects is null) return false;

                return permissionToObjects.Data.Any();
            }
        }
    }
}
