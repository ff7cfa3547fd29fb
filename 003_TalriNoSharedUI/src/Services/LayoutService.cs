namespace TalriNo.SharedUI.Services;

public class LayoutService : ILayoutService
{
    /// <summary>
    /// The public event forwards every subscribe and unsubscribe to this private event, and it is
    /// the only one invoked.
    /// </summary>
    private event Action<string>? NickNameChangedReal;

    // Create a custom event with add and remove accessors
    public event Action<string>? NickNameChanged
    {
        add
        {
            // Subscribe to the actual event
            NickNameChangedReal += value;

            // Track the subscribed delegate
            nickNameChangedDelegates.Add(value);
        }

        remove
        {
            // Unsubscribe from the actual event
            NickNameChangedReal -= value;

            // Remove the delegate from the list
            nickNameChangedDelegates.Remove(value);
        }
    }

    // Track the subscribed delegates
    private List<Action<string>> nickNameChangedDelegates = new List<Action<string>>();

    /// <summary>
    /// Does nothing when no one is subscribed.
    /// </summary>
    public void NickNameHasChanged(string newNickName)
    {
        // Invoke the actual event
        NickNameChangedReal?.Invoke(newNickName);
    }
}
