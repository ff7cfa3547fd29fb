/*
 * Carries an edited checklist item's name, quantity, weight and consumability, with its Id and
 * ConcurrencyCheck. The copying constructor fills every field from the item, and ClientValidate
 * rejects a blank name before the form sends it.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class CheckListItemUpdateDto : BaseDto
    {
        public CheckListItemUpdateDto()
        {
        }

        public CheckListItemUpdateDto(CheckListItem checkListItem)
        {
            Id = checkListItem.Id;
            // Copied as read, so the edit returns with the token it was based on.
            ConcurrencyCheck = checkListItem.ConcurrencyCheck;
            Name = checkListItem.Name;
            Quantity = checkListItem.Quantity;
            Weight = checkListItem.Weight;
            Consumability = checkListItem.Consumability;
        }

        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        [Required]
        public string Name { get; set; } = "";
        /// <summary>
        /// Quantity and Weight are nullable, so an item can have neither; the constructor copies
        /// null as null.
        /// </summary>
        public int? Quantity { get; set; }
        public int? Weight { get; set; }
        public bool Consumability { get; set; }

        /// <summary>
        /// Name must not be empty.
        /// </summary>
        public List<ValidationMessage> ClientValidate()
        {
            List<ValidationMessage> result = new List<ValidationMessage>();
            // Whitespace counts as empty: "  " gives one message, "Tent" gives none.
            if (string.IsNullOrWhiteSpace(this.Name))
            {
                result.Add(new ValidationMessage("Fill in the Name!"));
            }
            return result;
        }
    }
}
