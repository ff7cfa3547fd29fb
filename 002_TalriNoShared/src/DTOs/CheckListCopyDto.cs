/*
 * Names a check list to copy and an optional trip id; ClientValidate returns an empty list.
 */
namespace TalriNo.Shared.DTOs;
public class CheckListCopyDto : BaseDto
{
    public List<ValidationMessage> ClientValidate()
    {
        List<ValidationMessage> FoundMessages = [];
        
        return FoundMessages;                
    }
    public int CheckListId { get; set; }
    public int? TripId { get; set; }
}
