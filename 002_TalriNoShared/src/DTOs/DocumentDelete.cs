/*
 * Names a document to delete by its FileGuid and its trip's Id.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class DocumentDelete : BaseDto
    {
        public string FileGuid { get; set; } = "";
        public int TripId { get; set; }
    }
}
