/*
 * Edits one photo found by file Guid, with its row version, its position (default 0) and its
 * description.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs
{
    public class PhotoUpdateDto
    {
        public string FileGuid { get; set; } = string.Empty;
        public byte[]? ConcurrencyCheck { get; set; }
        public int Order { get; set; } = 0;
        public string? Description { get; set; }
    }
}
