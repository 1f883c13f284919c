// Stand-in for UnityEngine.Input (Unity engine): keys, axes and the mouse, fed by the EngineDriver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static HashSet<KeyCode> sHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> sEvents = new List<KeyValuePair<KeyCode, bool>>();
        static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) { return sHeld.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }

        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        /// <summary>
        /// This stub returns the raw value with no smoothing, unlike Unity, which moves the value
        /// gradually by the axis's sensitivity and gravity.
        /// </summary>
        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        public static float GetAxisRaw(string axisName)
        {
            float v;
            if (sAxes.TryGetValue(axisName, out v)) return v;
            if (axisName == "Horizontal") return Keys(KeyCode.RightArrow, KeyCode.D) - Keys(KeyCode.LeftArrow, KeyCode.A);
            if (axisName == "Vertical") return Keys(KeyCode.UpArrow, KeyCode.W) - Keys(KeyCode.DownArrow, KeyCode.S);
            // An axis that is not set gives 0 here, while Unity throws an ArgumentException for an
            // axis that is not set up.
            return 0f;
        }

        static float Keys(KeyCode a, KeyCode b) { return sHeld.Contains(a) || sHeld.Contains(b) ? 1f : 0f; }

        // Driver side

        internal static void Press(KeyCode key) { sEvents.Add(new KeyValuePair<KeyCode, bool>(key, true)); }

        internal static void Release(KeyCode key) { sEvents.Add(new KeyValuePair<KeyCode, bool>(key, false)); }

        internal static void SetAxis(string name, float value) { sAxes[name] = value; }

        // Applies the queued presses and releases; a key pressed and released between two frames is down for one frame.
        internal static void BeginFrame()
        {
            HashSet<KeyCode> held = new HashSet<KeyCode>(sHeld);
            HashSet<KeyCode> pressed = new HashSet<KeyCode>();
            int used = 0;
            foreach (KeyValuePair<KeyCode, bool> e in sEvents)
            {
                if (!e.Value && pressed.Contains(e.Key)) break;
                if (e.Value)
                {
                    held.Add(e.Key);
                    pressed.Add(e.Key);
                }
                else held.Remove(e.Key);
                used++;
            }
            sEvents.RemoveRange(0, used);
            sDown.Clear();
            foreach (KeyCode k in held) if (!sHeld.Contains(k)) sDown.Add(k);
            sHeld = held;
        }

        internal static void Reset()
        {
            sHeld.Clear();
            sDown.Clear();
            sEvents.Clear();
            sAxes.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
