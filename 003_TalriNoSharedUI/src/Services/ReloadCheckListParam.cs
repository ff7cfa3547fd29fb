/*
 * Empty parameter type with only a parameterless constructor.
 */
namespace TalriNo.SharedUI.Services;

public class ReloadCheckListParam

{
    public ReloadCheckListParam()
    {
    }
}
