/*
 * Stored checklist owned by a user and optionally tied to a trip. It holds items directly as well
 * as inside groups. Both collections are OrderingLists, so items inserted through them get Order
 * strings that fall between their neighbours. AllCheckListItems merges both sources for reading,
 * while Role lives only in memory.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TalriNo.Shared.Models;

public class CheckList : BaseDbObject, IOrdering, ICheckListStat
{
	public ApplicationUser User { get; set; }

	[Required]
	public string ApplicationUserId { get; set; } = "";

	public int? TripId { get; set; }

	public Trip Trip { get; set; }

	[Required]
	public string Name { get; set; } = "";

	public string Description { get; set; } = "";

	[Required]
	public enmCheckListType CheckListType { get; set; } = enmCheckListType.cltList;

	[Required]
	public bool UseQuantity { get; set; }

	[Required]
	public bool UseWeight { get; set; }

	public bool IsPublic { get; set; }

	public OrderingList<CheckListGroup> CheckListGroups { get; set; }

	public OrderingList<CheckListItem> CheckListItems { get; set; }

	[JsonIgnore]
	[NotMapped]
	public List<CheckListItem> AllCheckListItems
	{
		get
		{
			// Group items come first, then ungrouped ones. A null item list on any group or on the
			// checklist makes AddRange throw.
			List<CheckListItem> list = new List<CheckListItem>();
			if (CheckListGroups != null )
			{
				foreach (CheckListGroup group in CheckListGroups)
				{
					list.AddRange(group.CheckListItems);
				}
			}
			list.AddRange(CheckListItems);

			return list;
		}
	}

	[NotMapped]
	public enmPermissionRole Role { get; set; }


	[Required]
	public string Order { get; set; } = "";

	/// <summary>
	/// The JsonIgnore back-references on groups and items keep serialization from cycling back to
	/// this checklist.
	/// </summary>
	public string JsonString()
	{
		return JsonSerializer.Serialize(this);
	}
}
