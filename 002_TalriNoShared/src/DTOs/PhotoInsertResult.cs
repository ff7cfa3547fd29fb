/*
 * Reports an inserted photo: its nullable new Id, the Photo model, the [Timestamp] row version and
 * any validation messages.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class PhotoInsertResult
    {
        public int? Id { get; set; }
        public Photo photo { get; set; }

        [Timestamp]
        public byte[] ConcurrencyCheck { get; set; }

        public List<ValidationMessage> validationResults { get; set; }
    }
}
