/*
 * Asks to move the check list group with Id to Order, with an optional concurrency byte array.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs;

public class CheckListGroupMoveToPositionDto : BaseDto
{
    [Required()]
    public int Id { get; set; }

    public byte[]? ConcurrencyCheck { get; set; }
    [Required()]
    public int Order { get; set; }

    public int CheckListGroupId { get; set; }
}
