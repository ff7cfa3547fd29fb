/*
 * Describes an uploaded file kept in a document binder. It stores the original file name, MIME
 * type, a relative file name, an optional display name and a GUID created for each new instance.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace TalriNo.Shared.Models
{
    public class Document : BaseDbObject, IOrdering
    {
        public int DocumentBinderId { get; set; }
        [JsonIgnore]
        public DocumentBinder? DocumentBinder { get; set; }

        public string? Description { get; set; }

        public bool IsPublic { get; set; }

        public string FileGuid { get; set; } = Guid.NewGuid().ToString();
        public string FileName { get; set; } = "";
        public string MimeType { get; set; } = "";
        /// <summary>
        /// Prefers Name and falls back to FileName when Name is empty, e.g. Name "" with FileName
        /// "a.pdf" gives "a.pdf".
        /// </summary>
        public string FinalName
        {
            get
            {
                if (!string.IsNullOrEmpty(Name)) return Name;
                else return FileName;
            }
        }
        [Required]
        public string Order { get; set; } = "";
        public string RelativeFileName { get; set; } = "";

        public string Name { get; set; } = "";

        public Document()
        {
        }
    }
}
