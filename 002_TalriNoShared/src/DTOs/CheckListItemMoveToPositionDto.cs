using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class CheckListItemMoveToPositionDto : BaseDto
    {
        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        /// <summary>
        /// Group the item ends in; null means the ungrouped items.
        /// </summary>
        public int? CheckListGroupId { get; set; }
        public int? CheckListId { get; set; }
        /// <summary>
        /// Index in the target list; past the end appends.
        /// </summary>
        [Required]
        public int Order { get; set; }
    }
}
