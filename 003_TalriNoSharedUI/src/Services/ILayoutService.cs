/*
 * Declares a contract for announcing a changed nickname through an event.
 */
using System;

namespace TalriNo.SharedUI.Services;

public interface ILayoutService
{
    event Action<string> NickNameChanged;

    void NickNameHasChanged(string newNickName);
}
