using System;
using System.Collections.Generic;

/// <summary>
/// A bool that each reason can lock to false on its own: it turns true again only when every
/// reason that set it false has set it true, or when it is set true with CallReason.None, which
/// clears all locks. For example the input stays off while a level-up ends during the salute.
/// </summary>
public class LockableBool
{
    private readonly HashSet<CallReason> locks = new HashSet<CallReason>();
    private readonly Action<bool> valueChanged;
    private readonly Action<bool, CallReason> stateChanged;
    private bool value;

    /// <summary>
    /// Both callbacks run only when the value changes; either may be null.
    /// </summary>
    public LockableBool(bool initialValue, Action<bool> valueChanged, Action<bool, CallReason> stateChanged)
    {
        value = initialValue;
        this.valueChanged = valueChanged;
        this.stateChanged = stateChanged;
    }

    public void SetState(bool state, CallReason reason = CallReason.None)
    {
        if (!state)
        {
            locks.Add(reason);
        }
        else if (reason == CallReason.None)
        {
            locks.Clear();
        }
        else
        {
            locks.Remove(reason);
        }

        if (value != (locks.Count == 0))
        {
            value = locks.Count == 0;
            valueChanged?.Invoke(value);
            stateChanged?.Invoke(value, reason);
        }
    }
}
