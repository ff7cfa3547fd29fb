using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class DayUpdate : BaseDto
    {
        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        public string? Title { get; set; }
        public string? Description { get; set; }
        public bool RouteToPreviousDay { get; set; }

        /// <summary>
        /// Always returns an empty list; the server checks the fields.
        /// </summary>
        public List<ValidationMessage> ClientValidate()
        {
            return new List<ValidationMessage>();
        }
    }
}
