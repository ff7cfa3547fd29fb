/*
 * Shows notification groups from INotificationService in a modal, one group at a time. When the
 * service raises RefreshRequested, Refresh takes the first group off Notifications, removes it,
 * and lists its messages under its title. The OK button only hides the modal.
 */
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TalriNo.Shared.Notifications;
using TalriNo.SharedUI.Pages.Base;
using TalriNo.SharedUI.Resources;
using TalriNo.Shared.Models;

namespace TalriNo.SharedUI.Components
{

    public class ModalMessages : ComponentBase, IDisposable
    {
        [Inject] private INotificationService NotificationService { get; set; } = default!;

        Modal modal = default!;
        /// <summary>
        /// Used only as the initial Title parameter. ShowModal sets the title on the Modal instance
        /// directly.
        /// </summary>
        string title = "abc";
        List<INotification>? messages;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Modal>(0);
            builder.AddComponentParameter(1, "Title", title);
            builder.AddComponentParameter(2, "ModalType", ModalType.Info);
            builder.AddComponentParameter(3, "IsVerticallyCentered", true);
            builder.AddComponentParameter(4, "Size", ModalSize.Large);
            builder.AddAttribute(5, "BodyTemplate", (RenderFragment)(body =>
            {
                body.OpenElement(6, "ul");
                if (messages != null)
                {
                    foreach (var message in messages)
                    {
                        body.OpenElement(7, "li");
                        body.AddContent(8, message.Message);
                        body.CloseElement();
                    }
                }
                body.CloseElement();
            }));
            builder.AddAttribute(9, "FooterTemplate", (RenderFragment)(footer =>
            {
                footer.OpenComponent<Button>(10);
                footer.AddComponentParameter(11, "Color", ButtonColor.Secondary);
                footer.AddComponentParameter(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HideModal));
                footer.AddAttribute(13, "ChildContent", (RenderFragment)(content => content.AddContent(14, Resources.UI._OK)));
                footer.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(15, value => modal = (Modal)value);
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            NotificationService.RefreshRequested += Refresh;
        }

        /// <summary>
        /// Removes the subscription made in OnInitialized.
        /// </summary>
        public void Dispose() => NotificationService.RefreshRequested -= Refresh;

        /// <summary>
        /// An async void event handler. Each event consumes exactly one group from the front of the
        /// list, and index 0 on an empty list throws.
        /// </summary>
        private async void Refresh()
        {
            var item = NotificationService.Notifications[0];
            NotificationService.Notifications.RemoveAt(0);
            await ShowModal(item);
        }

        /// <summary>
        /// messages is set before ShowAsync, and the body template reads the field when it renders,
        /// so the new list appears.
        /// </summary>
        private async Task ShowModal(NotificationGroup notificationGroup)
        {
            messages = notificationGroup.Notifications;
            modal.Title = notificationGroup.Title;
            await modal.ShowAsync();
        }

        private async Task HideModal()
        {
            await modal.HideAsync();
        }


    }

}
