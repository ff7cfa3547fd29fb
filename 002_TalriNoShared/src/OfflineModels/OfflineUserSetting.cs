/*
 * A per-user local settings row that recalls the last map, trip and day, all optional.
 */
namespace TalriNo.Shared.OfflineModels;

public class OfflineUserSetting : OfflineBaseDbObject
{
	public int? LastMap { get; set; }

	public string LastTrip { get; set; }

	public int? LastDay { get; set; }

	public string ApplicationUserId { get; set; } = "";
}
