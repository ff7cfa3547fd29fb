using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class DocumentInsert : BaseDto
    {
        [Required]
        public int TripId { get; set; }
        public byte[] Data { get; set; }
        [Required]
        public string FileName { get; set; } = "";
        public string ContentType { get; set; } = "";
        /// <summary>
        /// Index among the trip's documents; the count appends.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Always returns an empty list; the server checks the fields.
        /// </summary>
        public List<ValidationMessage> ClientValidate()
        {
            return new List<ValidationMessage>();
        }
    }
}
