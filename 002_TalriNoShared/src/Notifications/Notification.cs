/*
 * A titled message, stamped with the local time at construction.
 */
namespace TalriNo.Shared.Notifications;

public class Notification:INotification
{
	public string Title { get; set; } = "";

	public string Message { get; set; } = "";

	public DateTime DateOfCreation { get; private set; } = DateTime.Now;
}
