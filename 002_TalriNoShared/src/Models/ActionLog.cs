/*
 * Log record that adds a log type and a message text to BaseDbObject.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace TalriNo.Shared.Models
{
	public class ActionLog: BaseDbObject
	{
		public enmActionLogType Type { get; set; }

		public string Message { get; set; }
	}
}
