// Stand-in for Rewired's enums (Rewired input plug-in): controller, element, pole, range and key types.
using System;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20
    }

    public enum ControllerElementType
    {
        Axis = 0,
        Button = 1
    }

    public enum Pole
    {
        Positive = 0,
        Negative = 1
    }

    public enum AxisRange
    {
        Full = 0,
        Positive = 1,
        Negative = 2
    }

    public enum InputActionType
    {
        Axis = 0,
        Button = 1
    }

    [Flags]
    public enum ModifierKeyFlags
    {
        None = 0,
        LeftControl = 1,
        RightControl = 2,
        LeftShift = 4,
        RightShift = 8,
        LeftAlt = 16,
        RightAlt = 32,
        LeftCommand = 64,
        RightCommand = 128,
        Control = 256,
        Shift = 512,
        Alt = 1024,
        Command = 2048
    }

    // The keyboard's keys, numbered as UnityEngine.KeyCode so the two cast into each other.
    public enum KeyboardKeyCode
    {
        None = KeyCode.None,
        Backspace = KeyCode.Backspace,
        Tab = KeyCode.Tab,
        Clear = KeyCode.Clear,
        Return = KeyCode.Return,
        Pause = KeyCode.Pause,
        Escape = KeyCode.Escape,
        Space = KeyCode.Space,
        Exclaim = KeyCode.Exclaim,
        DoubleQuote = KeyCode.DoubleQuote,
        Hash = KeyCode.Hash,
        Dollar = KeyCode.Dollar,
        Ampersand = KeyCode.Ampersand,
        Quote = KeyCode.Quote,
        LeftParen = KeyCode.LeftParen,
        RightParen = KeyCode.RightParen,
        Asterisk = KeyCode.Asterisk,
        Plus = KeyCode.Plus,
        Comma = KeyCode.Comma,
        Minus = KeyCode.Minus,
        Period = KeyCode.Period,
        Slash = KeyCode.Slash,
        Alpha0 = KeyCode.Alpha0,
        Alpha1 = KeyCode.Alpha1,
        Alpha2 = KeyCode.Alpha2,
        Alpha3 = KeyCode.Alpha3,
        Alpha4 = KeyCode.Alpha4,
        Alpha5 = KeyCode.Alpha5,
        Alpha6 = KeyCode.Alpha6,
        Alpha7 = KeyCode.Alpha7,
        Alpha8 = KeyCode.Alpha8,
        Alpha9 = KeyCode.Alpha9,
        Colon = KeyCode.Colon,
        Semicolon = KeyCode.Semicolon,
        Less = KeyCode.Less,
        Equals = KeyCode.Equals,
        Greater = KeyCode.Greater,
        Question = KeyCode.Question,
        At = KeyCode.At,
        LeftBracket = KeyCode.LeftBracket,
        Backslash = KeyCode.Backslash,
        RightBracket = KeyCode.RightBracket,
        Caret = KeyCode.Caret,
        Underscore = KeyCode.Underscore,
        BackQuote = KeyCode.BackQuote,
        A = KeyCode.A,
        B = KeyCode.B,
        C = KeyCode.C,
        D = KeyCode.D,
        E = KeyCode.E,
        F = KeyCode.F,
        G = KeyCode.G,
        H = KeyCode.H,
        I = KeyCode.I,
        J = KeyCode.J,
        K = KeyCode.K,
        L = KeyCode.L,
        M = KeyCode.M,
        N = KeyCode.N,
        O = KeyCode.O,
        P = KeyCode.P,
        Q = KeyCode.Q,
        R = KeyCode.R,
        S = KeyCode.S,
        T = KeyCode.T,
        U = KeyCode.U,
        V = KeyCode.V,
        W = KeyCode.W,
        X = KeyCode.X,
        Y = KeyCode.Y,
        Z = KeyCode.Z,
        Delete = KeyCode.Delete,
        Keypad0 = KeyCode.Keypad0,
        Keypad1 = KeyCode.Keypad1,
        Keypad2 = KeyCode.Keypad2,
        Keypad3 = KeyCode.Keypad3,
        Keypad4 = KeyCode.Keypad4,
        Keypad5 = KeyCode.Keypad5,
        Keypad6 = KeyCode.Keypad6,
        Keypad7 = KeyCode.Keypad7,
        Keypad8 = KeyCode.Keypad8,
        Keypad9 = KeyCode.Keypad9,
        KeypadPeriod = KeyCode.KeypadPeriod,
        KeypadDivide = KeyCode.KeypadDivide,
        KeypadMultiply = KeyCode.KeypadMultiply,
        KeypadMinus = KeyCode.KeypadMinus,
        KeypadPlus = KeyCode.KeypadPlus,
        KeypadEnter = KeyCode.KeypadEnter,
        KeypadEquals = KeyCode.KeypadEquals,
        UpArrow = KeyCode.UpArrow,
        DownArrow = KeyCode.DownArrow,
        RightArrow = KeyCode.RightArrow,
        LeftArrow = KeyCode.LeftArrow,
        Insert = KeyCode.Insert,
        Home = KeyCode.Home,
        End = KeyCode.End,
        PageUp = KeyCode.PageUp,
        PageDown = KeyCode.PageDown,
        F1 = KeyCode.F1,
        F2 = KeyCode.F2,
        F3 = KeyCode.F3,
        F4 = KeyCode.F4,
        F5 = KeyCode.F5,
        F6 = KeyCode.F6,
        F7 = KeyCode.F7,
        F8 = KeyCode.F8,
        F9 = KeyCode.F9,
        F10 = KeyCode.F10,
        F11 = KeyCode.F11,
        F12 = KeyCode.F12,
        F13 = KeyCode.F13,
        F14 = KeyCode.F14,
        F15 = KeyCode.F15,
        Numlock = KeyCode.Numlock,
        CapsLock = KeyCode.CapsLock,
        ScrollLock = KeyCode.ScrollLock,
        RightShift = KeyCode.RightShift,
        LeftShift = KeyCode.LeftShift,
        RightControl = KeyCode.RightControl,
        LeftControl = KeyCode.LeftControl,
        RightAlt = KeyCode.RightAlt,
        LeftAlt = KeyCode.LeftAlt,
        RightCommand = KeyCode.RightCommand,
        LeftCommand = KeyCode.LeftCommand,
        LeftWindows = KeyCode.LeftWindows,
        RightWindows = KeyCode.RightWindows,
        AltGr = KeyCode.AltGr,
        Help = KeyCode.Help,
        Print = KeyCode.Print,
        SysReq = KeyCode.SysReq,
        Break = KeyCode.Break,
        Menu = KeyCode.Menu
    }
}
