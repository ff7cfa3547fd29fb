/*
 * Carries a new check list group's name and its required check list id.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.DTOs;

public class CheckListGroupInsertDto : BaseDto
{
    /// <summary>
    /// Returns a new empty list; neither property is checked here.
    /// </summary>
    public List<ValidationMessage> ClientValidate()
    {
        List<ValidationMessage> FoundMessages = [];
        return FoundMessages;                
    }

    public string Name { get; set; } = "";

    [Required()]
    public int CheckListId { get; set; }
}
