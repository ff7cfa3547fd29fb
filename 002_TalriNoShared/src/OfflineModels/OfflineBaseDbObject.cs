/*
 * Base for local SQLite rows, giving each row an auto-incremented integer key.
 */
using SQLite;

namespace TalriNo.Shared.OfflineModels;

public abstract class OfflineBaseDbObject
{
	[SQLite.PrimaryKey, SQLite.AutoIncrement]
	public int Id { get; set; }
}
