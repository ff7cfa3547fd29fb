/*
 * Names a check list group to copy and its check list id; ClientValidate returns an empty list.
 */
namespace TalriNo.Shared.DTOs;
public class CheckListGroupCopyDto : BaseDto
{
    public List<ValidationMessage> ClientValidate()
    {
        List<ValidationMessage> FoundMessages = [];
        return FoundMessages;                
    }

    public int CheckListGroupId { get; set; }
    public int CheckListId { get; set; }
}
