/*
 * Shared base for game behaviours that adds coroutine helpers for delays, chained delays and
 * per-frame interpolation, plus a damage hook that subclasses override. The helpers return
 * enumerators that callers pass to StartCoroutine; only RunChainDelayedCoroutine starts nested
 * coroutines itself. Each call chooses between scaled and unscaled delta time.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class CustomMonoBehaviour : MonoBehaviour
{
    #region Public Methods
    public virtual void ApplyDamage(DamageInfo damageInfo)
    {
        Logger.LogError("ApplyDamage", "ApplyDamage method must be overriden!");
    }

    public IEnumerator RunDelayedCoroutine(float delayInSeconds, Action action, bool useRealTime = false, Func<bool> interruptCondition = null)
    {
        yield return WaitForSecondsCoroutine(delayInSeconds, useRealTime, interruptCondition);
        if (action != null)
            action();
    }

    /// <summary>
    /// Each step starts only after the previous one ends, so delays add up: delays of 1 and 2
    /// seconds run the second action about 3 seconds after the start.
    /// </summary>
    public IEnumerator RunChainDelayedCoroutine(params DelayedWork[] delayedWorks)
    {
        foreach (DelayedWork delayedWork in delayedWorks)
        {
            yield return StartCoroutine(RunDelayedCoroutine(delayedWork.DelayInSeconds, delayedWork.Action));
        }
    }

    public IEnumerator LerpCoroutine(Action<float> lerpAction, Action completedAction = null, Func<bool> interruptCondition = null, float durationInSeconds = 1.0f, LerpOperationType operationType = LerpOperationType.Incremental, bool useRealTime = false)
    {
        if (lerpAction == null)
        {
            yield break;
        }

        // With a duration of 1 and frames of 0.25 seconds, the action gets 0, 0.25, 0.5 and 0.75
        // on successive frames, then 1 below. A duration of zero or less skips straight to the end
        // value.
        float value = 0.0f;
        if (durationInSeconds > 0.0f)
        {
            do
            {
                // An interrupt ends the loop early, but the end value is still applied and the
                // completion action still runs.
                if (interruptCondition != null && interruptCondition())
                    break;

                if (operationType == LerpOperationType.Incremental)
                    lerpAction(value);
                else
                    lerpAction(1.0f - value);

                value += useRealTime
                    ? (Time.unscaledDeltaTime / durationInSeconds)
                    : (Time.deltaTime / durationInSeconds);
                yield return null;
            }
            while (value < 1.0f);
        }

        if (operationType == LerpOperationType.Incremental)
            lerpAction(1.0f);
        else
            lerpAction(0.0f);

        if (completedAction != null)
            completedAction();
    }

    public IEnumerator WaitForSecondsCoroutine(float duration, bool useRealTime = false, Func<bool> interruptCondition = null)
    {
        float time = 0.0f;
        // Time is added before the first yield, so even a zero duration waits one frame. With
        // 0.25-second frames, a 1-second wait lasts four frames.
        do
        {
            time += useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;

            if (interruptCondition != null && interruptCondition())
                yield break;

            yield return null;
        }
        while (time < duration);
    }
    #endregion
}
