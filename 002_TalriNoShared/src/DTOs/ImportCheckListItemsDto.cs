using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs
{
    public class ImportCheckListItemsDto : BaseDto
    {
        /// <summary>
        /// Checklist the items are imported into.
        /// </summary>
        [Required]
        public int CheckListId { get; set; }
        /// <summary>
        /// Group of that checklist the items go to; null keeps the source's groups.
        /// </summary>
        public int? CheckListGroupId { get; set; }
        /// <summary>
        /// Checklist the items are copied from.
        /// </summary>
        [Required]
        public int SourceCheckListId { get; set; }
    }
}
