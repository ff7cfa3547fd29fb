/*
 * Changes a permission role on the trip held by CurrentTripService, from a modal. ShowModal
 * prepares the request for that trip and opens the modal. Update sends the request, and on success
 * it closes the modal and raises InviteUserDone. BeforeExitHandler stops the user leaving the page
 * while the modal is open.
 */
using Microsoft.AspNetCore.Components;
using BlazorBootstrap;
using TalriNo.Shared.Models;
using TalriNo.Shared.DTOs;
using TalriNo.SharedUI.Resources;



namespace TalriNo.SharedUI.Components
{
    public partial class SelectRoleForUser : TalriNo.SharedUI.Pages.Base.ProtectCloseComponentBase
    {

        private DefaultModal modal = default!;
        private LoadingBox loadingBox = default!;


        private PermissionToObjectSetRoleDto ptosrDto { get; set; }


        [Parameter]
        public EventCallback InviteUserDone { get; set; }


        public async Task ShowModal()
        {
            // A new DTO is built each time the modal opens, so values from an earlier opening are
            // dropped.
            ptosrDto = new PermissionToObjectSetRoleDto();
            ptosrDto.ObjectId = CurrentTripService.Trip.Id;
            ptosrDto.ObjectType = enmObjectType.otTrip;
            ptosrDto.Role = enmPermissionRole.prOwner;
            ptosrDto.FutureRole = enmPermissionRole.prEditor;
              
            
            await modal!.ShowAsync();

        }



        private async Task Cancel()
        {
            await modal!.HideAsync();
        }


        private async Task Update()
        {

            loadingBox.Start();

            bool results = await CurrentTripService.SetRole(ptosrDto);
            // On a false result the modal stays open so the user can try again; the loading box is
            // stopped in both cases.
            if (results)
            {
                await modal!.HideAsync();
                await this.InviteUserDone.InvokeAsync();
            }

            loadingBox.Stop();

        }






        protected override async Task<bool> BeforeExitHandler()
        {
            // Returning false keeps the user on the page and shows the default exit notice;
            // returning true lets navigation go ahead.
            if (modal.IsModalVisible)
            {
                ShowDefaultExitNotification();
                return false;
            }
            return true;
        }



    }
}
