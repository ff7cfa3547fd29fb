/*
 * Groups documents into one container, which keeps them in its Documents ordering list.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.Models
{
    public class DocumentBinder : BaseDbObject
    {
        public OrderingList<Document> Documents { get; set; }

        public DocumentBinder()
        {
        }
    }
}
