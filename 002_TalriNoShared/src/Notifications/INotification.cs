using System;

namespace TalriNo.Shared.Notifications
{
    /// <summary>
    /// A single user-facing message. DateOfCreation is read-only to callers.
    /// </summary>
    public interface INotification
    {
        /// <summary>
        /// Title of notification
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Full message
        /// </summary>
        string Message { get; set; }

        DateTime DateOfCreation { get; }
    }
}
