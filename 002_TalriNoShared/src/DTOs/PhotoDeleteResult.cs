/*
 * Reports a photo deletion: whether it happened, the [Timestamp] row version, and any validation
 * messages.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs
{
    public class PhotoDeleteResult
    {
        public bool IsDeleted { get; set; }

        [Timestamp]
        public byte[] ConcurrencyCheck { get; set; }

        public List<ValidationMessage> validationResults { get; set; }
    }
}
