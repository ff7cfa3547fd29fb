/*
 * A named, ordered group of items inside one checklist, with the parent reference left out of
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TalriNo.Shared.Models;

public class CheckListGroup : BaseDbObject, IOrdering, ICheckListStat
{
	public int CheckListId { get; set; }

	[JsonIgnore]
	public CheckList CheckList { get; set; }

	[Required]
	public string Name { get; set; } = "";

	[Required]
	public string Order { get; set; } = "";

	public int? OrderIndex()
	{
		// Finds this group's position by Id in the parent's group list. The result is null when
		// the parent or its list isn't loaded, and -1 when no group matches.
		return CheckList?.CheckListGroups?.IndexOf(CheckList.CheckListGroups.FirstOrDefault(d => d.Id == this.Id));
	}

	public OrderingList<CheckListItem> CheckListItems { get; set; }

	[JsonIgnore]
	[NotMapped]
	public List<CheckListItem> AllCheckListItems
	{
		get
		{
			return CheckListItems;
		}
	}
}
