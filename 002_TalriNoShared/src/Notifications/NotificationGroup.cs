/*
 * A titled, typed bundle of notifications, stamped with the local time on creation.
 */
namespace TalriNo.Shared.Notifications;

public class NotificationGroup
{
	public string Title { get; set; } = "";

	public List<INotification> Notifications { get; set; } 

	public enmNotificationType Type { get; set; }

	public DateTime DateOfCreation { get; private set; } = DateTime.Now;

	public NotificationGroup()
	{
		Notifications = new List<INotification>();
	}

	public NotificationGroup(string title, enmNotificationType type, List<INotification> notifications)
	{
		Title = title;
		Type = type;
		// The given list is stored by reference, so a null argument leaves Notifications null.
		Notifications = notifications;
	}
}
