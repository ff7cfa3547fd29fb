using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace TalriNo.Shared.Models
{
    /// <summary>
    /// Common part of every stored object: key, row version and creation time. BlazorKey is new for
    /// each loaded instance, so a reloaded object renders as a new element.
    /// </summary>
    public abstract class BaseDbObject
    {
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// [Timestamp] marks this as a row-version concurrency token.
        /// </summary>
        [Timestamp]
        public byte[]? ConcurrencyCheck { get; set; }

        public DateTime DateOfCreation { get; set; } = DateTime.Now;

        [NotMapped]
        [JsonIgnore]
        public Guid BlazorKey { get; } = Guid.NewGuid();

        /// <summary>
        /// Checks that run on the client before a save; the base has none.
        /// </summary>
        public virtual List<ValidationMessage> ClientValidate()
        {
            return new List<ValidationMessage>();
        }
    }
}
