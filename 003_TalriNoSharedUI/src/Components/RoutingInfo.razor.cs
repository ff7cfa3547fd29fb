/*
 * Builds a one-line route summary from an IRoutingInfo. The formatted length and duration are each
 * left out when empty, joined by ", ", and followed by the comment.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using TalriNo.Shared.Models;
using TalriNo.SharedUI.Pages.Base;

namespace TalriNo.SharedUI.Components;

public partial class RoutingInfo : ComponentBase
{
	[Parameter] public IRoutingInfo routingInfo { get; set; }
	[Parameter] public bool active { get; set; }
	[Parameter] public bool edit { get; set; }

	private string GetFormattedRouteInfo()
	{
		var parts = new List<string>();

		if (!string.IsNullOrEmpty(routingInfo.LengthFormated()))
			parts.Add(routingInfo.LengthFormated());
		if (!string.IsNullOrEmpty(routingInfo.DurationFormated()))
			parts.Add($"{routingInfo.DurationFormated()}");

		var result = string.Join(", ", parts);

		if (!string.IsNullOrEmpty(routingInfo.Comment))
			result = string.IsNullOrEmpty(result) ? routingInfo.Comment : $"{result}, {routingInfo.Comment}";

		return result;
	}
}
