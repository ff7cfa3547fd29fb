/*
 * A local row holding raw document bytes, linked by OfflineTripId.
 */
using SQLite;
using System;

namespace TalriNo.Shared.OfflineModels;

public class OfflineDocument : OfflineBaseDbObject
{
	public int OfflineTripId { get; set; }

	public string Guid { get; set; }

	public byte[] Data { get; set; }
}
