using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class CheckListItemInsertDto : BaseDto
    {
        /// <summary>
        /// Null puts the item among the checklist's ungrouped items.
        /// </summary>
        public int? CheckListGroupId { get; set; }
        [Required]
        public int CheckListId { get; set; }
        [Required]
        public string Name { get; set; } = "";
        public int? Quantity { get; set; }
        public int? Weight { get; set; }
        public bool Consumability { get; set; }
    }
}
