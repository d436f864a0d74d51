// Stands in for Unity's legacy Input manager and KeyCode: keys hold what a test or the host sets (no device is read).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { int f; return downFrame.TryGetValue(key, out f) && f == Time.frameCount; }

        // Stand-in only: press or release a key. GetKeyDown reports it during the next frame run.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed == held.Contains(key)) return;
            if (pressed) { held.Add(key); downFrame[key] = NextFrame(); }
            else held.Remove(key);
        }

        public static void ResetInputAxes()
        {
            held.Clear(); downFrame.Clear();
        }

        // Between frames the next frame is frameCount + 1 (UnityPlayer.Step counts the frame when it begins).
        private static int NextFrame() { return Time.frameCount + 1; }
    }

    public enum KeyCode
    {
        A = 97, Y = 121,
        LeftShift = 304,
    }
}
