/*
 * Collects notification groups and raises a refresh after each one is added.
 */
namespace TalriNo.Shared.Notifications;

public class NotificationService : INotificationService
{
	public List<NotificationGroup> Notifications { get; set; }

	/// <summary>
	/// Slouží k akci Refresh komponenty, na které je notifikace zobrazena
	/// </summary>
	public event Action RefreshRequested { 
		add
		{
			// Before subscribing, this unsubscribes every handler added earlier. A new
			// subscription therefore replaces the previous one instead of stacking.
			foreach (Action a in delegates)
			{
				RefreshRequestedReal -= a;
			}
			delegates.Clear();

			RefreshRequestedReal += value;
			delegates.Add(value);
		}
		remove
		{
			RefreshRequestedReal -= value;
		}
	}

	private event Action RefreshRequestedReal;
	private List<Action> delegates = new List<Action>();

	public NotificationService()
	{
		Notifications = new List<NotificationGroup>();
	}

	public void AddNotificationGroup(NotificationGroup notifications) {
		Notifications.Add(notifications);
		// With no subscriber the group is just stored.
		RefreshRequestedReal?.Invoke();
	}

	public void AddNotification(enmNotificationType type, string title, string message) {
		// Wraps one message in a fresh group, with the title on the group and none on the
		// notification itself.
		var group = new NotificationGroup();
		group.Type = type;
		group.Title = title;
		group.Notifications.Add(new Notification() { Message = message });
		AddNotificationGroup(group);
	}
}
