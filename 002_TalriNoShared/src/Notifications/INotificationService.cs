/*
 * Declares a notification service holding grouped notifications and raising RefreshRequested for
 * listeners.
 */
using System;
using System.Collections.Generic;

namespace TalriNo.Shared.Notifications
{
    public interface INotificationService
    {
        List<NotificationGroup>? Notifications { get; set; }

        event Action? RefreshRequested;

        void AddNotificationGroup(NotificationGroup notifications);

        void AddNotification(enmNotificationType type, string title, string message); 
    }

    /// <summary>
    /// Starts at 1, so a zero type names no member.
    /// </summary>
    public enum enmNotificationType
    {
        Success = 1,
        Error = 2,
        Warning = 3,
        Info = 4,
    }
}
