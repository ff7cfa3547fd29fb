/*
 * Carries a new action log entry's message and type, both marked Required, plus the culture taken
 * from BaseDto.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs;

public class ActionLogInsertDto: BaseDto
{
    [Required()]
    public string Message { get ; set; } = "";
    [Required()]
    public enmActionLogType Type { get; set; }
    /// <summary>
    /// Builds a new list and returns it with no messages, so no client-side check is made.
    /// </summary>
    public List<ValidationMessage> ClientValidate()
    {
        List<ValidationMessage> FoundMessages = [];

  
        return FoundMessages;                
    }
}
