// Stand-in for Rewired's controllers (Rewired input plug-in): keyboard, mouse, joysticks and custom controllers with per-frame element state.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    // One element (key, button or axis) of a controller's layout.
    internal class ElementDef
    {
        public int id;
        public string name;
        public ControllerElementType type;
        public int index;
        public KeyCode key;
    }

    public abstract class Controller
    {
        /// <summary>
        /// One fixed dead zone for every axis in this stub; Rewired sets dead zones per axis
        /// through calibration.
        /// </summary>
        internal const float DeadZone = 0.1f;

        internal readonly List<ElementDef> mElements = new List<ElementDef>();
        internal readonly List<ElementDef> mAxes = new List<ElementDef>();
        internal readonly List<ElementDef> mButtons = new List<ElementDef>();
        readonly Dictionary<int, int> mById = new Dictionary<int, int>();
        internal float[] mCur;
        internal float[] mPrev;
        readonly List<KeyValuePair<int, float>> mEvents = new List<KeyValuePair<int, float>>();
        float mLastActive = -1f;

        public int id { get; internal set; }
        public string name { get; internal set; }
        public string hardwareName { get; internal set; }
        public ControllerType type { get; }
        public bool isConnected { get; internal set; }
        public bool enabled { get; set; } = true;

        internal Controller(ControllerType type, int id, string name)
        {
            this.type = type;
            this.id = id;
            this.name = name;
            hardwareName = name;
            isConnected = true;
        }

        internal void AddElement(int elementId, string elementName, ControllerElementType elementType, KeyCode key = KeyCode.None)
        {
            List<ElementDef> list = elementType == ControllerElementType.Axis ? mAxes : mButtons;
            ElementDef e = new ElementDef { id = elementId, name = elementName, type = elementType, index = list.Count, key = key };
            mById[elementId] = mElements.Count;
            mElements.Add(e);
            list.Add(e);
        }

        internal void EndElements()
        {
            mCur = new float[mElements.Count];
            mPrev = new float[mElements.Count];
        }

        internal ElementDef GetElement(int elementId)
        {
            int k;
            return mById.TryGetValue(elementId, out k) ? mElements[k] : null;
        }

        internal ElementDef GetElement(string elementName)
        {
            return mElements.Find(e => e.name == elementName);
        }

        // Reads the element's live state; joysticks keep theirs from the driver's queued changes.
        internal virtual float Read(ElementDef e) { return mCur[mById[e.id]]; }

        internal void Queue(int elementId, float value)
        {
            if (mById.ContainsKey(elementId)) mEvents.Add(new KeyValuePair<int, float>(mById[elementId], value));
        }

        // Once a frame: keeps last frame's state and takes the new one (a change made and undone between frames lasts one frame).
        internal void Poll()
        {
            Array.Copy(mCur, mPrev, mCur.Length);
            HashSet<int> changed = new HashSet<int>();
            int used = 0;
            foreach (KeyValuePair<int, float> ev in mEvents)
            {
                if (changed.Contains(ev.Key)) break;
                if (mCur[ev.Key] != ev.Value) changed.Add(ev.Key);
                mCur[ev.Key] = ev.Value;
                used++;
            }
            mEvents.RemoveRange(0, used);
            bool active = false;
            for (int k = 0; k < mElements.Count; k++)
            {
                mCur[k] = Read(mElements[k]);
                if (Math.Abs(mCur[k]) > DeadZone) active = true;
            }
            if (active) mLastActive = Time.unscaledTime;
        }

        // The element's value this frame (or last): buttons 0 or 1, axes with the dead zone applied.
        internal float Value(ElementDef e, bool prev = false)
        {
            float v = (prev ? mPrev : mCur)[mById[e.id]];
            return Math.Abs(v) < DeadZone ? 0f : v;
        }

        internal bool Pressed(ElementDef e, bool prev = false)
        {
            return Value(e, prev) != 0f;
        }

        public bool GetButton(int index) { return index >= 0 && index < mButtons.Count && Pressed(mButtons[index]); }

        public bool GetButtonDown(int index) { return GetButton(index) && !Pressed(mButtons[index], true); }

        public bool GetAnyButton()
        {
            foreach (ElementDef e in mButtons) if (Pressed(e)) return true;
            return false;
        }

        public bool GetAnyButtonDown()
        {
            foreach (ElementDef e in mButtons) if (Pressed(e) && !Pressed(e, true)) return true;
            return false;
        }

        public float GetLastTimeActive() { return mLastActive; }
    }

    public abstract class ControllerWithAxes : Controller
    {
        internal ControllerWithAxes(ControllerType type, int id, string name) : base(type, id, name) { }

        public int axisCount { get { return mAxes.Count; } }

        public float GetAxis(int index) { return index >= 0 && index < mAxes.Count ? Value(mAxes[index]) : 0f; }
    }

    // The keyboard: one button per key, element id = the key's KeyCode number; read from UnityEngine.Input.
    public sealed class Keyboard : Controller
    {
        internal Keyboard() : base(ControllerType.Keyboard, 0, "Keyboard")
        {
            foreach (KeyboardKeyCode k in Enum.GetValues(typeof(KeyboardKeyCode)))
            {
                if (k != KeyboardKeyCode.None) AddElement((int)k, KeyName((KeyCode)k), ControllerElementType.Button, (KeyCode)k);
            }
            EndElements();
        }

        internal override float Read(ElementDef e) { return Input.GetKey(e.key) ? 1f : 0f; }

        static readonly Dictionary<KeyCode, string> sNames = new Dictionary<KeyCode, string>
        {
            { KeyCode.Escape, "Esc" }, { KeyCode.Comma, "," }, { KeyCode.Period, "." }, { KeyCode.Minus, "-" },
            { KeyCode.Plus, "+" }, { KeyCode.Hash, "#" }, { KeyCode.Less, "<" }, { KeyCode.Greater, ">" },
            { KeyCode.Colon, ":" }, { KeyCode.Semicolon, ";" }, { KeyCode.Question, "?" }, { KeyCode.Equals, "=" },
            { KeyCode.Quote, "'" }, { KeyCode.DoubleQuote, "\"" }, { KeyCode.Slash, "/" }, { KeyCode.Backslash, "\\" },
            { KeyCode.LeftBracket, "[" }, { KeyCode.RightBracket, "]" }, { KeyCode.BackQuote, "`" },
            { KeyCode.Exclaim, "!" }, { KeyCode.Dollar, "$" }, { KeyCode.Ampersand, "&" }, { KeyCode.Asterisk, "*" },
            { KeyCode.LeftParen, "(" }, { KeyCode.RightParen, ")" }, { KeyCode.At, "@" }, { KeyCode.Caret, "^" },
            { KeyCode.Underscore, "_" }, { KeyCode.KeypadDivide, "Keypad /" }, { KeyCode.KeypadMultiply, "Keypad *" },
            { KeyCode.KeypadMinus, "Keypad -" }, { KeyCode.KeypadPlus, "Keypad +" }, { KeyCode.KeypadPeriod, "Keypad ." },
            { KeyCode.KeypadEquals, "Keypad =" }
        };

        // The element name shown for a key: "W", "1", "Keypad 1", "Up Arrow", "Left Shift", "Esc", ",".
        internal static string KeyName(KeyCode key)
        {
            string n;
            if (sNames.TryGetValue(key, out n)) return n;
            if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9) return ((int)(key - KeyCode.Alpha0)).ToString();
            if (key >= KeyCode.Keypad0 && key <= KeyCode.Keypad9) return "Keypad " + (int)(key - KeyCode.Keypad0);
            string s = key.ToString();
            System.Text.StringBuilder b = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (i > 0 && char.IsUpper(s[i]) && char.IsLower(s[i - 1])) b.Append(' ');
                b.Append(s[i]);
            }
            return b.ToString();
        }
    }

    // The mouse: axes from Input's "Mouse X", "Mouse Y" and "Mouse ScrollWheel", buttons from Input's mouse buttons.
    public sealed class Mouse : ControllerWithAxes
    {
        internal static readonly string[] AxisInputs = { "Mouse X", "Mouse Y", "Mouse ScrollWheel" };

        internal Mouse() : base(ControllerType.Mouse, 0, "Mouse")
        {
            AddElement(0, "Mouse Horizontal", ControllerElementType.Axis);
            AddElement(1, "Mouse Vertical", ControllerElementType.Axis);
            AddElement(2, "Mouse Wheel", ControllerElementType.Axis);
            AddElement(3, "Left Mouse Button", ControllerElementType.Button, KeyCode.Mouse0);
            AddElement(4, "Right Mouse Button", ControllerElementType.Button, KeyCode.Mouse1);
            AddElement(5, "Mouse Button 3", ControllerElementType.Button, KeyCode.Mouse2);
            AddElement(6, "Mouse Button 4", ControllerElementType.Button, KeyCode.Mouse3);
            AddElement(7, "Mouse Button 5", ControllerElementType.Button, KeyCode.Mouse4);
            EndElements();
        }

        internal override float Read(ElementDef e)
        {
            return e.type == ControllerElementType.Axis ? Input.GetAxis(AxisInputs[e.index]) : (Input.GetKey(e.key) ? 1f : 0f);
        }
    }

    // A gamepad with a generic layout: sticks and triggers as axes, face, shoulder, stick, menu and d-pad buttons.
    public sealed class Joystick : ControllerWithAxes
    {
        internal static readonly string[] AxisNames = { "Left Stick X", "Left Stick Y", "Right Stick X", "Right Stick Y", "Left Trigger", "Right Trigger" };
        internal static readonly string[] ButtonNames = { "A", "B", "X", "Y", "Left Shoulder", "Right Shoulder", "Back", "Start",
            "Left Stick Push", "Right Stick Push", "D-Pad Up", "D-Pad Down", "D-Pad Left", "D-Pad Right" };

        readonly float[] mMotors = new float[2];
        readonly float[] mMotorTime = new float[2];

        internal Joystick(int id, string name) : base(ControllerType.Joystick, id, name)
        {
            for (int i = 0; i < AxisNames.Length; i++) AddElement(i, AxisNames[i], ControllerElementType.Axis);
            for (int i = 0; i < ButtonNames.Length; i++) AddElement(AxisNames.Length + i, ButtonNames[i], ControllerElementType.Button);
            EndElements();
            // Here the Guid is a hash of the name, so joysticks with the same name share one;
            // Rewired takes it from the recognized controller definition and gives Guid.Empty for
            // unrecognized hardware.
            hardwareTypeGuid = new Guid(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(name)));
        }

        public Guid hardwareTypeGuid { get; internal set; }
        /// <summary>
        /// Always true in this stub; in Rewired it depends on the device.
        /// </summary>
        public bool supportsVibration { get { return true; } }

        public void SetVibration(int motorIndex, float motorLevel) { SetVibration(motorIndex, motorLevel, 0f); }

        // A duration above 0 stops the motor after that many (unscaled) seconds.
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            // This stub only stores the level and never drives a motor, while Rewired sends it to
            // the device.
            if (motorIndex < 0 || motorIndex >= mMotors.Length) return;
            mMotors[motorIndex] = Mathf.Clamp01(motorLevel);
            mMotorTime[motorIndex] = duration;
        }

        public void StopVibration()
        {
            Array.Clear(mMotors, 0, mMotors.Length);
            Array.Clear(mMotorTime, 0, mMotorTime.Length);
        }

        public float GetVibration(int motorIndex) { return motorIndex >= 0 && motorIndex < mMotors.Length ? mMotors[motorIndex] : 0f; }

        internal void TickVibration(float dt)
        {
            for (int i = 0; i < mMotors.Length; i++)
            {
                if (mMotorTime[i] <= 0f) continue;
                mMotorTime[i] -= dt;
                if (mMotorTime[i] <= 0f) mMotors[i] = 0f;
            }
        }
    }

    // A controller fed by scripts; none is made here (src only reads players' lists of them).
    public sealed class CustomController : ControllerWithAxes
    {
        /// <summary>
        /// It has no elements here, so every button and axis query gives false or 0; Rewired's
        /// custom controllers take their axes and buttons from the input data.
        /// </summary>
        internal CustomController(int id, string name) : base(ControllerType.Custom, id, name) { EndElements(); }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
        {
            this.name = name;
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }

        public string name { get; }
        public int controllerId { get; }
        public ControllerType controllerType { get; }
        public Controller controller { get { return ReInput.controllers.GetController(controllerType, controllerId); } }
    }

    public struct ControllerPollingInfo
    {
        internal ControllerPollingInfo(int playerId, Controller c, ElementDef e, Pole pole)
        {
            success = c != null;
            this.playerId = playerId;
            controller = c;
            controllerId = c != null ? c.id : -1;
            controllerName = c != null ? c.name : string.Empty;
            controllerType = c != null ? c.type : ControllerType.Keyboard;
            elementType = e != null ? e.type : ControllerElementType.Button;
            elementIndex = e != null ? e.index : -1;
            elementIdentifierId = e != null ? e.id : -1;
            elementIdentifierName = e != null ? e.name : string.Empty;
            keyboardKey = c is Keyboard && e != null ? e.key : KeyCode.None;
            axisPole = pole;
        }

        public bool success { get; }
        public int playerId { get; }
        public Controller controller { get; }
        public int controllerId { get; }
        public string controllerName { get; }
        public ControllerType controllerType { get; }
        public ControllerElementType elementType { get; }
        public int elementIndex { get; }
        public int elementIdentifierId { get; }
        public string elementIdentifierName { get; }
        public KeyCode keyboardKey { get; }
        public Pole axisPole { get; }
    }
}
