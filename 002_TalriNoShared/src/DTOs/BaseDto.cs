/*
 * Base for the transfer objects; it records the creating thread's culture name.
 */
using System.Threading;

namespace TalriNo.Shared.DTOs;
public class BaseDto
{
    public BaseDto()
    {
        Culture = Thread.CurrentThread.CurrentCulture.Name;
    }

    public string Culture {get;set;}
}
