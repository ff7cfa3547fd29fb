/*
 * A local SQLite row for a copied trip. Plain columns such as dates, status and owner sit beside
 * the full trip serialized in TripJson, together with the copy time and a concurrency byte array.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.OfflineModels;

public class OfflineTrip : OfflineBaseDbObject
{

	public string Guid { get; set; }

	public byte[] ConcurrencyCheck { get; set; }

	public DateTime DateOfCopy { get; set; }

	public DateTime DateOfStart { get; set; }

	public DateTime DateOfEnd { get; set; }

	public string UserId { get; set; }

	public string UserName { get; set; }

	public string SavedByUserId { get; set; } = "";

	public enmTripStatus Status { get; set; }

	public string Name { get; set; } = "";

	public string Description { get; set; } = "";

	public string TripJson { get; set; } = "";
}
