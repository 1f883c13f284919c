// Stand-in for UnityEngine.Input (Unity engine): keys, buttons, axes and the mouse, fed by the EngineDriver.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public static class Input
    {
        static HashSet<KeyCode> sHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> sUp = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> sEvents = new List<KeyValuePair<KeyCode, bool>>();
        static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();
        static string sInputString = "";

        // Unity's default Input Manager buttons.
        static readonly Dictionary<string, KeyCode[]> sButtons = new Dictionary<string, KeyCode[]>
        {
            { "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0 } },
            { "Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1 } },
            { "Fire3", new[] { KeyCode.LeftShift, KeyCode.Mouse2 } },
            { "Jump", new[] { KeyCode.Space } },
            { "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.JoystickButton0 } },
            { "Cancel", new[] { KeyCode.Escape, KeyCode.JoystickButton1 } },
        };

        public static Vector3 mousePosition { get; internal set; }

        public static string inputString { get { return sInputString; } }

        public static bool anyKey { get { return sHeld.Count > 0; } }

        public static bool anyKeyDown { get { return sDown.Count > 0; } }

        public static bool GetKey(KeyCode key) { return sHeld.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return sUp.Contains(key); }

        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }

        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }

        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        public static bool GetButton(string buttonName) { return AnyOf(buttonName, sHeld); }

        public static bool GetButtonDown(string buttonName) { return AnyOf(buttonName, sDown); }

        public static bool GetButtonUp(string buttonName) { return AnyOf(buttonName, sUp); }

        static bool AnyOf(string buttonName, HashSet<KeyCode> set)
        {
            KeyCode[] keys;
            if (!sButtons.TryGetValue(buttonName, out keys)) return false;
            foreach (KeyCode k in keys) if (set.Contains(k)) return true;
            return false;
        }

        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        public static float GetAxisRaw(string axisName)
        {
            float v;
            if (sAxes.TryGetValue(axisName, out v)) return v;
            if (axisName == "Horizontal") return Keys(KeyCode.RightArrow, KeyCode.D) - Keys(KeyCode.LeftArrow, KeyCode.A);
            if (axisName == "Vertical") return Keys(KeyCode.UpArrow, KeyCode.W) - Keys(KeyCode.DownArrow, KeyCode.S);
            return 0f;
        }

        static float Keys(KeyCode a, KeyCode b) { return sHeld.Contains(a) || sHeld.Contains(b) ? 1f : 0f; }

        static KeyCode KeyFromName(string name)
        {
            string n = name.ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && n[1] >= '0' && n[1] <= '9') return KeyCode.Keypad0 + (n[1] - '0');
            if (n.Length >= 2 && n[0] == 'f' && int.TryParse(n.Substring(1), out int f) && f >= 1 && f <= 15) return KeyCode.F1 + (f - 1);
            if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int m)) return KeyCode.Mouse0 + m;
            if (n.StartsWith("joystick button ") && int.TryParse(n.Substring(16), out int j)) return KeyCode.JoystickButton0 + j;
            switch (n)
            {
                case "space": return KeyCode.Space;
                case "return": return KeyCode.Return;
                case "enter": return KeyCode.KeypadEnter;
                case "escape": return KeyCode.Escape;
                case "tab": return KeyCode.Tab;
                case "backspace": return KeyCode.Backspace;
                case "delete": return KeyCode.Delete;
                case "insert": return KeyCode.Insert;
                case "home": return KeyCode.Home;
                case "end": return KeyCode.End;
                case "page up": return KeyCode.PageUp;
                case "page down": return KeyCode.PageDown;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left alt": return KeyCode.LeftAlt;
                case "right alt": return KeyCode.RightAlt;
                case "`": return KeyCode.BackQuote;
                case "-": return KeyCode.Minus;
                case "=": return KeyCode.Equals;
                case ",": return KeyCode.Comma;
                case ".": return KeyCode.Period;
                case "/": return KeyCode.Slash;
                case "[+]": return KeyCode.KeypadPlus;
                case "[-]": return KeyCode.KeypadMinus;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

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
            sUp.Clear();
            StringBuilder typed = new StringBuilder();
            foreach (KeyCode k in held)
            {
                if (sHeld.Contains(k)) continue;
                sDown.Add(k);
                if (k >= KeyCode.A && k <= KeyCode.Z) typed.Append((char)('a' + (k - KeyCode.A)));
                else if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) typed.Append((char)('0' + (k - KeyCode.Alpha0)));
                else if (k == KeyCode.Space) typed.Append(' ');
                else if (k == KeyCode.Return || k == KeyCode.KeypadEnter) typed.Append('\n');
                else if (k == KeyCode.Backspace) typed.Append('\b');
            }
            foreach (KeyCode k in sHeld) if (!held.Contains(k)) sUp.Add(k);
            sHeld = held;
            sInputString = typed.ToString();
        }

        internal static void Reset()
        {
            sHeld.Clear();
            sDown.Clear();
            sUp.Clear();
            sEvents.Clear();
            sAxes.Clear();
            sInputString = "";
            mousePosition = Vector3.zero;
        }
    }
}
