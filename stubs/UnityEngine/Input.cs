// Stand-in for Unity's UnityEngine.Input: a device the host drives. The host sets the touches, the
// mouse buttons and the keys; ResetInputAxes clears them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Space = 32 }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<int> mouseButtons = new HashSet<int>();

        public static int touchCount { get; private set; }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }

        public static bool GetMouseButton(int button) { return mouseButtons.Contains(button); }

        public static void ResetInputAxes()
        {
            keys.Clear();
            mouseButtons.Clear();
            touchCount = 0;
            Rewired.ReInput.touch.touchCount = 0;
        }

        // The host's side of the device.
        public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }

        public static void SetMouseButton(int button, bool down) { if (down) mouseButtons.Add(button); else mouseButtons.Remove(button); }

        public static void SetTouchCount(int count) { touchCount = count; }
    }
}
