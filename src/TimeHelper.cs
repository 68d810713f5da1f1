using System.Collections;
using UnityEngine;

/// <summary>
/// Additional methods for manipulating time.
/// </summary>
public static class TimeHelper
{
    public static float TimeScale
    {
        get
        {
            return Time.timeScale;
        }
        set
        {
            Time.timeScale = value;
        }
    }

    /// <summary>
    /// Steps once every 0.1 s of scaled time, each step easing over those 0.1 s, until within 0.01
    /// of the target, then snaps to it exactly.
    /// </summary>
    public static IEnumerator SetTimeScale(float timeScale, float smoothTime)
    {
        float currentVelocity = 0.0f;
        while (Mathf.Abs(timeScale - TimeScale) > 0.01f)
        {
            TimeScale = Mathf.SmoothDamp(TimeScale, timeScale, ref currentVelocity, smoothTime, Mathf.Infinity, 0.1f);
            // WaitForSeconds uses scaled time, so a target near 0 stretches each real-time step
            // and slows convergence.
            yield return new WaitForSeconds(0.1f);
        }
        TimeScale = timeScale;
    }
}
