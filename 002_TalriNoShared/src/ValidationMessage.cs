/*
 * Wraps text as a Notification, storing it in the inherited Message.
 */
using TalriNo.Shared.Notifications;

namespace TalriNo.Shared;

public class ValidationMessage : Notification
{
    public ValidationMessage(string message)
    {
        Message = message;
    }
}
