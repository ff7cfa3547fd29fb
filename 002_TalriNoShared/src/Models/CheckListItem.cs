/*
 * A single checklist entry that sits either in a group or directly on a checklist, with completion
 * state, optional quantity and weight, and a consumability flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Text.Json.Serialization;

namespace TalriNo.Shared.Models;

public class CheckListItem : BaseDbObject, IOrdering
{
	public int? CheckListId { get; set; }

	[JsonIgnore]
	public CheckList CheckList { get; set; }

	public int? CheckListGroupId { get; set; }

	[JsonIgnore]
	public CheckListGroup CheckListGroup { get; set; }

	[Required]
	public string Name { get; set; } = "";

	public bool Completed { get; set; }

	[Required]
	public string Order { get; set; } = "";

	public int? OrderIndex()
	{
		// A loaded group takes precedence, so a grouped item is indexed among its group's items.
		// Otherwise it is indexed among the checklist's own items, giving null when no parent list
		// is loaded.
		if (CheckListGroup != null)
		{
			return CheckListGroup?.CheckListItems?.IndexOf(CheckListGroup.CheckListItems.FirstOrDefault(d => d.Id == this.Id));
		}
		else
		{
			return CheckList?.CheckListItems?.IndexOf(CheckList.CheckListItems.FirstOrDefault(d => d.Id == this.Id));
		}
	}

	public int? Quantity { get; set; }

	public int? Weight { get; set; }

	public bool Consumability { get; set; }
}
