/*
 * Shows a moving average of the frame rate over the latest 60 frames as an on-screen label while
 * ShowFPS is true, using unscaled delta time so time-scale changes don't skew it; turning ShowFPS
 * off clears the samples, so re-enabling starts a fresh average.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class FpsDisplayController : CustomMonoBehaviour
{
    #region Members
    private const int NUMBER_OF_FPS_INSTANCE = 60;

    private string fpsText;
    private static FpsDisplayController instance;
    private Queue<float> queue = new Queue<float>();

    #endregion

    #region Properties

    public static FpsDisplayController Instance
    {
        get { return instance; }
    }

    public bool ShowFPS { get; set; }

    #endregion

    private void Awake()
    {
        if (!instance)
        {
            instance = this;
            ShowFPS = true;
        }
    }

    private void Update()
    {
        if (ShowFPS == true)
        {
            // A zero delta records 0 instead of dividing by zero; a delta of 0.02 s records 50.
            float currentFps = Time.unscaledDeltaTime > 0 ? (1f / Time.unscaledDeltaTime) : 0f;

            if (queue.Count < NUMBER_OF_FPS_INSTANCE)
            {
                queue.Enqueue(currentFps);
            }
            else
            {
                // When full, the oldest sample makes room for the current one, so the queue holds
                // the 60 latest.
                queue.Dequeue();
                queue.Enqueue(currentFps);
            }

            // Averages however many samples are held, up to 60, shown with one decimal, e.g. 59.94
            // as "59.9".
            fpsText = queue.Average().ToString("F1");
        }
        else if (queue.Count > 0)
        {
            queue.Clear();
        }
    }

    private void OnGUI()
    {
        if (ShowFPS == true)
        {
            // Draws the text computed in the latest Update.
            GUILayout.Label(fpsText);
        }
    }
}
