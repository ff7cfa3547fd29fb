/*
 * Sends only an item's Completed flag with its Id and ConcurrencyCheck, so ticking an item needs
 * none of its other fields; the constructor copies all three from the item.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class CheckListItemUpdateCompletedDto : BaseDto
    {
        public CheckListItemUpdateCompletedDto()
        {
        }

        public CheckListItemUpdateCompletedDto(CheckListItem checkListItem)
        {
            Id = checkListItem.Id;
            // Passed back as read, alongside the Id it belongs to.
            ConcurrencyCheck = checkListItem.ConcurrencyCheck;
            Completed = checkListItem.Completed;
        }

        [Required]
        public int Id { get; set; }
        public byte[]? ConcurrencyCheck { get; set; }
        public bool Completed { get; set; }

        /// <summary>
        /// Always returns an empty list; the server checks the fields.
        /// </summary>
        public List<ValidationMessage> ClientValidate()
        {
            return new List<ValidationMessage>();
        }
    }
}
