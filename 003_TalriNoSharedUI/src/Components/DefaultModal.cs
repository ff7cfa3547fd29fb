/*
 * A Blazor Bootstrap modal preset to open vertically centred, scrollable and regular-sized, full
 * screen on small screens, with a static backdrop and no close on Escape. It tracks whether it is
 * open in IsModalVisible through its own shown and hiding callbacks.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Services;


namespace TalriNo.SharedUI.Components
{
    public class DefaultModal : Modal, IAsyncDisposable
    {
        [Inject]
        private ICurrentTripService CurrentTripService { get; set; }

        [Inject]
        private INotificationService NotificationService { get; set; }

        public bool IsModalVisible { get; set; }

        public DefaultModal()
        {
            IsVerticallyCentered = true;
            Fullscreen = ModalFullscreen.SmallDown;
            UseStaticBackdrop = true;
            CloseOnEscape = false;
            IsScrollable = true;
            Size = ModalSize.Regular;
            // The flag turns false as soon as hiding starts, but true only after the show has
            // finished, so it stays false during the opening animation.
            OnHiding = EventCallback.Factory.Create(this, OnHidingHandler);
            OnShown = EventCallback.Factory.Create(this, OnShownHandler);

        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Resets the flag at initialization, before any show event can set it.
            IsModalVisible = false;
        }

        private Task OnHidingHandler()
        {
            IsModalVisible = false;
            return Task.CompletedTask;
        }

        private Task OnShownHandler()
        {
            IsModalVisible = true;
            return Task.CompletedTask;
        }

    }
}
