/*
 * A local SQLite row for a copied checklist. It keeps a few plain columns beside the whole
 * checklist serialized in CheckListJson. Its own Id is separate from ServerId.
 */
using SQLite;
using System;

namespace TalriNo.Shared.OfflineModels;

public class OfflineCheckList : OfflineBaseDbObject
{
	public int ServerId { get; set; }

	public byte[] ConcurrencyCheck { get; set; }


	public DateTime DateOfCopy { get; set; }

	public string UserId { get; set; }

	public string UserName { get; set; }

	public string SavedByUserId { get; set; } = "";

	public string Name { get; set; } = "";

	public string Description { get; set; } = "";

	public string TripGuid { get; set; } = "";

	public string CheckListJson { get; set; } = "";

	public string Order { get; set; } = "";
}
