/*
 * An immutable pair of a delay in seconds and an action, run in order by RunChainDelayedCoroutine.
 */
using UnityEngine;

public class DelayedWork
{
    public DelayedWork(float delayInSeconds, System.Action action)
    {
        DelayInSeconds = delayInSeconds;
        Action = action;
    }

    public float DelayInSeconds
    { get; private set; }
    public System.Action Action
    { get; private set; }
}
