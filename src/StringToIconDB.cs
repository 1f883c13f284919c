/*
 * Resolves text tokens into sprite names for on-screen button prompts, per input device. A token
 * such as "input_move" is looked up in StringToGameInput to get an Action. The device's Action
 * table then gives the bound element names (by default "W", "A", "S", "D" for the keyboard), and
 * the device's element table turns each name into one sprite name. UpdateDynamicInputs overwrites
 * entries in the public Action tables with names reported by Rewired, so later GetInputIconNames
 * calls show the current bindings; these tables are shared static state with no locking. Steam
 * prompts skip the element tables and go through a Steamworks action origin instead. "icon_"
 * tokens take the simpler GetIconName path, and GetRewiredIconName maps one element name straight
 * to a sprite.
 */
using PlatformPC;
using Rewired;
using Steamworks;
using System.Collections.Generic;
using UnityEngine;

public static class StringToIconDB
{
    /// <summary>
    /// Token delimiters and prefixes; every key of StringToIcon begins with iconString and every
    /// key of StringToGameInput begins with inputIconString.
    /// </summary>
    public const char startChar = '{';
    public const char endChar = '}';
    public const string iconString = "icon_";
    public const string inputIconString = "input_";

    /// <summary>
    /// Logical game actions that key the per-device tables. INVALID is the zero value, so a default
    /// Action is INVALID, and no table here has an entry for it.
    /// </summary>
    public enum Action
    {
        INVALID,

        Move,
        Aim,
        Shoot,
        ActivateFront,
        ActivateRear,
        ActivateTop,
        ActivateBottom,
        PressureTransfer,
        Submit,
        Cancel
    }

    /// <summary>
    /// Maps general "icon_" tokens to sprite names. It is read only through GetIconName, which
    /// returns the stored array itself rather than a copy.
    /// </summary>
    private static readonly Dictionary<string, string[]> StringToIcon = new Dictionary<string, string[]>{
        { "icon_gamepad", new string[]{ "icons_general_5" }},
        { "icon_keyboard", new string[]{ "icons_general_6" }}
    };
    /// <summary>
    /// First lookup for "input_" tokens: GetInputIconNames checks here before anything else, so an
    /// unknown token never reaches a device table. Not every Action has a token here; an Action
    /// without one cannot be reached through GetInputIconNames.
    /// </summary>
    public static readonly Dictionary<string, Action> StringToGameInput = new Dictionary<string, Action>{
        { "input_move", Action.Move},
        { "input_shoot", Action.Aim},
        { "input_activate_rear", Action.ActivateRear},
        { "input_join", Action.Submit},
        { "input_cancel", Action.Cancel},
        { "input_transfer", Action.PressureTransfer},
    };
    /// <summary>
    /// Keyboard bindings per Action, as Rewired element names that must match keys of
    /// PcKeyInputIconString exactly. It is public and not readonly because UpdateDynamicInputs
    /// replaces values. That method never adds a key, so PressureTransfer, absent here, stays
    /// without a keyboard binding.
    /// </summary>
    public static Dictionary<Action, string[]> GameInputToPcKeyInput = new Dictionary<Action, string[]>{
        { Action.Move,              new string[]{ "W", "A", "S", "D" }},
        { Action.Aim,               new string[]{ "MouseMove" }},
        { Action.Shoot,             new string[]{ "Left Mouse Button" }},
        { Action.ActivateRear,      new string[]{ "H" }},
        { Action.ActivateTop,       new string[]{ "H" }},
        { Action.ActivateFront,     new string[]{ "H" }},
        { Action.ActivateBottom,    new string[]{ "H" }},
        { Action.Submit,            new string[]{ "Return" }},
        { Action.Cancel,            new string[]{ "Esc" }},
    };
    /// <summary>
    /// Maps a keyboard element name to a sprite name. Lookups are ordinal and case-sensitive, so
    /// "Scroll Up Mouse " matches only with its trailing space. A name not listed here leaves a
    /// null slot in GetIconNamesForPc, and gives an empty string plus a warning in
    /// GetRewiredIconName.
    /// </summary>
    private static readonly Dictionary<string, string> PcKeyInputIconString = new Dictionary<string, string>{
        { "A", "keysheet_pc_0" },
        { "B", "keysheet_pc_1" },
        { "C", "keysheet_pc_2" },
        { "D", "keysheet_pc_3" },
        { "E", "keysheet_pc_4" },
        { "F", "keysheet_pc_5" },
        { "G", "keysheet_pc_6" },
        { "H", "keysheet_pc_7" },
        { "I", "keysheet_pc_8" },
        { "J", "keysheet_pc_9" },
        { "K", "keysheet_pc_10" },
        { "L", "keysheet_pc_11" },
        { "M", "keysheet_pc_12" },
        { "N", "keysheet_pc_13" },
        { "O", "keysheet_pc_14" },
        { "P", "keysheet_pc_15" },
        { "Q", "keysheet_pc_16" },
        { "R", "keysheet_pc_17" },
        { "S", "keysheet_pc_18" },
        { "T", "keysheet_pc_19" },
        { "U", "keysheet_pc_20" },
        { "V", "keysheet_pc_21" },
        { "W", "keysheet_pc_22" },
        { "X", "keysheet_pc_23" },
        { "Y", "keysheet_pc_24" },
        { "Z", "keysheet_pc_25" },
        { "Ö", "keysheet_pc_26" },
        { "Ä", "keysheet_pc_27" },
        { "Ü", "keysheet_pc_28" },
        { "1", "keysheet_pc_29" },
        { "2", "keysheet_pc_30" },
        { "3", "keysheet_pc_31" },
        { "4", "keysheet_pc_32" },
        { "5", "keysheet_pc_33" },
        { "6", "keysheet_pc_34" },
        { "7", "keysheet_pc_35" },
        { "8", "keysheet_pc_36" },
        { "9", "keysheet_pc_37" },
        { "0", "keysheet_pc_38" },
        { "Up Arrow", "keysheet_pc_39" },
        { "Down Arrow", "keysheet_pc_40" },
        { "Left Arrow", "keysheet_pc_41" },
        { "Right Arrow", "keysheet_pc_42" },
        { "Keypad 1", "keysheet_pc_43" },
        { "Keypad 2", "keysheet_pc_44" },
        { "Keypad 3", "keysheet_pc_45" },
        { "Keypad 4", "keysheet_pc_46" },
        { "Keypad 5", "keysheet_pc_47" },
        { "Keypad 6", "keysheet_pc_48" },
        { "Keypad 7", "keysheet_pc_49" },
        { "Keypad 8", "keysheet_pc_50" },
        { "Keypad 9", "keysheet_pc_51" },
        { "Keypad 0", "keysheet_pc_52" },
        { "Keypad /", "keysheet_pc_53" },
        { "Keypad *", "keysheet_pc_54" },
        { "Keypad -", "keysheet_pc_55" },
        { "Keypad +", "keysheet_pc_56" },
        { "Space", "keysheet_pc_57" },
        { "Left Shift", "keysheet_pc_58" },
        { "Right Shift", "keysheet_pc_59" },
        { "Left Alt", "keysheet_pc_60" },
        { "Right Alt", "keysheet_pc_61" },
        { "Left Control", "keysheet_pc_62" },
        { "Right Control", "keysheet_pc_63" },
        { "Insert", "keysheet_pc_64" },
        { "Delete", "keysheet_pc_65" },
        { "Home", "keysheet_pc_66" },
        { "End", "keysheet_pc_67" },
        { "Page Up", "keysheet_pc_68" },
        { "Page Down", "keysheet_pc_69" },
        { ",", "keysheet_pc_70" },
        { ".", "keysheet_pc_71" },
        { "-", "keysheet_pc_72" },
        { "#", "keysheet_pc_73" },
        { "F1", "keysheet_pc_74" },
        { "F2", "keysheet_pc_75" },
        { "F3", "keysheet_pc_76" },
        { "F4", "keysheet_pc_77" },
        { "F5", "keysheet_pc_78" },
        { "F6", "keysheet_pc_79" },
        { "F7", "keysheet_pc_80" },
        { "F8", "keysheet_pc_81" },
        { "F9", "keysheet_pc_82" },
        { "F10", "keysheet_pc_83" },
        { "F11", "keysheet_pc_84" },
        { "F12", "keysheet_pc_85" },
        { "Esc", "keysheet_pc_86" },
        { ">", "keysheet_pc_88" },
        { "<", "keysheet_pc_89" },
        { "{", "keysheet_pc_90" },
        { "}", "keysheet_pc_91" },
        { ":", "keysheet_pc_92" },
        { "?", "keysheet_pc_93" },
        { "=", "keysheet_pc_94" },
        { "\'", "keysheet_pc_95" },
        { "Backspace", "keysheet_pc_96" },
        { "Return", "keysheet_pc_97" },
        { "Left Mouse Button", "keysheet_pc_98" },
        { "Right Mouse Button", "keysheet_pc_99" },
        { "Mouse Button 3", "keysheet_pc_100" },
        { "Scroll Up Mouse ", "keysheet_pc_101" },
        { "Scroll Down Mouse ", "keysheet_pc_102" },
        { "MouseMove", "keysheet_pc_103" },
        { "MouseMoveUp", "keysheet_pc_104" },
        { "MouseMoveDown", "keysheet_pc_105" },
        { "MouseMoveLeft", "keysheet_pc_106" },
        { "MouseMoveRight", "keysheet_pc_107" },
        { "MouseMoveLeftRight", "keysheet_pc_108" },
        { "MouseMoveUpDown", "keysheet_pc_109" },
    };

    /// <summary>
    /// Xbox bindings per Action; the default values are keys of XboxInputIconString, and the same
    /// update rules as GameInputToPcKeyInput apply.
    /// </summary>
    public static Dictionary<Action, string[]> GameInputToXbox = new Dictionary<Action, string[]>{
        { Action.Move,              new string[]{ "Left Stick" }},
        { Action.Aim,               new string[]{ "Right Stick" }},
        { Action.ActivateRear,      new string[]{ "Left Trigger" }},
        { Action.ActivateTop,       new string[]{ "A" }},
        { Action.ActivateFront,     new string[]{ "A" }},
        { Action.ActivateBottom,    new string[]{ "A" }},
        { Action.Submit,            new string[]{ "A" }},
        { Action.Cancel,            new string[]{ "B" }},
    };
    /// <summary>
    /// Maps an Xbox element name to a sprite name. The "X"/"Y" axis names share sprites with the
    /// "Left Right"/"Up Down" names: for example, "Left Stick X" and "Left Stick Left Right" both
    /// give keysheet_xb1_12, so either naming resolves.
    /// </summary>
    private static readonly Dictionary<string, string> XboxInputIconString = new Dictionary<string, string>{
        { "A", "keysheet_xb1_0" },
        { "B", "keysheet_xb1_1" },
        { "X", "keysheet_xb1_2" },
        { "Y", "keysheet_xb1_3" },
        { "Back", "keysheet_xb1_4" },
        { "Start", "keysheet_xb1_5" },
        { "D-Pad Up", "keysheet_xb1_6" },
        { "D-Pad Down", "keysheet_xb1_7" },
        { "D-Pad Left", "keysheet_xb1_8" },
        { "D-Pad Right", "keysheet_xb1_9" },
        { "Left Stick", "keysheet_xb1_10" },
        { "Right Stick", "keysheet_xb1_11" },
        { "Left Stick Left Right", "keysheet_xb1_12" },
        { "Left Stick Up Down", "keysheet_xb1_13" },
        { "Left Stick Up", "keysheet_xb1_14" },
        { "Left Stick Down", "keysheet_xb1_15" },
        { "Left Stick Left", "keysheet_xb1_16" },
        { "Left Stick Right", "keysheet_xb1_17" },
        { "Right Stick Left Right", "keysheet_xb1_18" },
        { "Right Stick Up Down", "keysheet_xb1_19" },
        { "Right Stick Up", "keysheet_xb1_20" },
        { "Right Stick Down", "keysheet_xb1_21" },
        { "Right Stick Left", "keysheet_xb1_22" },
        { "Right Stick Right", "keysheet_xb1_23" },
        { "Left Stick Push", "keysheet_xb1_24" },
        { "Right Stick Push", "keysheet_xb1_25" },
        { "Left Shoulder", "keysheet_xb1_26" },
        { "Right Shoulder", "keysheet_xb1_27" },
        { "Left Trigger", "keysheet_xb1_28" },
        { "Right Trigger", "keysheet_xb1_29" },
        { "Left Stick X", "keysheet_xb1_12" },
        { "Left Stick Y", "keysheet_xb1_13" },
        { "Right Stick X", "keysheet_xb1_18" },
        { "Right Stick Y", "keysheet_xb1_19" },
    };

    /// <summary>
    /// PlayStation bindings per Action. The default values are short alias names, which
    /// PsInputIconString lists alongside the long names.
    /// </summary>
    public static Dictionary<Action, string[]> GameInputToPs = new Dictionary<Action, string[]>{
        { Action.Move,              new string[]{ "LeftStick" }},
        { Action.Aim,               new string[]{ "RighStick" }},
        { Action.ActivateRear,      new string[]{ "LeftTrigger" }},
        { Action.ActivateTop,       new string[]{ "LeftTrigger" }},
        { Action.ActivateFront,     new string[]{ "LeftTrigger" }},
        { Action.ActivateBottom,    new string[]{ "LeftTrigger" }},
        { Action.Submit,            new string[]{ "Cross" }},
        { Action.Cancel,            new string[]{ "Circle" }},
    };
    /// <summary>
    /// Maps a PlayStation element name to a sprite name. Alias keys reuse the sprites of the long
    /// names: "LeftStick" and "Left Stick" both give keysheet_ps4_10, and "LeftTrigger" gives the
    /// same sprite as "L2".
    /// </summary>
    private static readonly Dictionary<string, string> PsInputIconString = new Dictionary<string, string>{
        { "Cross", "keysheet_ps4_0" },
        { "Circle", "keysheet_ps4_1" },
        { "Triangle", "keysheet_ps4_3" },
        { "Square", "keysheet_ps4_2" },
        { "Share", "keysheet_ps4_4" },
        { "Options", "keysheet_ps4_5" },
        { "D-Pad Up", "keysheet_ps4_6" },
        { "D-Pad Down", "keysheet_ps4_7" },
        { "D-Pad Left", "keysheet_ps4_8" },
        { "D-Pad Right", "keysheet_ps4_9" },
        { "Left Stick", "keysheet_ps4_10" },
        { "Right Stick", "keysheet_ps4_11" },
        { "Left Stick Left Right", "keysheet_ps4_12" },
        { "Left Stick Up Down", "keysheet_ps4_13" },
        { "Left Stick Up", "keysheet_ps4_14" },
        { "Left Stick Down", "keysheet_ps4_15" },
        { "Left Stick Left", "keysheet_ps4_16" },
        { "Left Stick Right", "keysheet_ps4_17" },
        { "Right Stick Left Right", "keysheet_ps4_18" },
        { "Right Stick Up Down", "keysheet_ps4_19" },
        { "Right Stick Up", "keysheet_ps4_20" },
        { "Right Stick Down", "keysheet_ps4_21" },
        { "Right Stick Left", "keysheet_ps4_22" },
        { "Right Stick Right", "keysheet_ps4_23" },
        { "Left Stick Push", "keysheet_ps4_24" },
        { "Right Stick Push", "keysheet_ps4_25" },
        { "L1", "keysheet_ps4_26" },
        { "L2", "keysheet_ps4_27" },
        { "R1", "keysheet_ps4_28" },
        { "R2", "keysheet_ps4_29" },
        { "LeftStick", "keysheet_ps4_10" },
        { "RighStick", "keysheet_ps4_11" },
        { "LeftTrigger", "keysheet_ps4_27" },
        { "Right Stick X", "keysheet_ps4_18" },
        { "Right Stick Y", "keysheet_ps4_19" },
        { "Left Stick X", "keysheet_ps4_12" },
        { "Left Stick Y", "keysheet_ps4_13" }
    };

    /// <summary>
    /// Wii bindings per Action. Only the three alias names are listed in WiiInputIconString; any
    /// other name stored here leaves a null slot in GetIconNamesForWii.
    /// </summary>
    public static Dictionary<Action, string[]> GameInputToWii = new Dictionary<Action, string[]>{
        { Action.Move,              new string[]{ "LeftStick" }},
        { Action.Aim,               new string[]{ "RighStick" }},
        { Action.ActivateRear,      new string[]{ "LeftTrigger" }},
        { Action.ActivateTop,       new string[]{ "LeftTrigger" }},
        { Action.ActivateFront,     new string[]{ "LeftTrigger" }},
        { Action.ActivateBottom,    new string[]{ "LeftTrigger" }},
        { Action.Submit,            new string[]{ "B" }},
        { Action.Cancel,            new string[]{ "A" }},
    };
    /// <summary>
    /// Maps a Wii element name to a sprite name. It has three entries, keyed by the same aliases as
    /// the PlayStation defaults.
    /// </summary>
    private static readonly Dictionary<string, string> WiiInputIconString = new Dictionary<string, string>{
        { "LeftStick", "keysheet_wiiu_10" },
        { "RighStick", "keysheet_wiiu_11" },
        { "LeftTrigger", "keysheet_wiiu_28" }
    };

    /// <summary>
    /// Maps an Action to the Steam action name passed to
    /// InputAdapter.GetSteamKeySpriteIndexForAction. Unlike the other Action tables, it holds one
    /// string per Action and UpdateDynamicInputs never touches it. It is read with the indexer, so
    /// a missing Action throws KeyNotFoundException; every Action reachable from StringToGameInput
    /// has an entry.
    /// </summary>
    public static Dictionary<Action, string> GameInputToSteamKeyInput = new Dictionary<Action, string>{
        { Action.Move,              "Move" },
        { Action.Aim,               "Aim" },
        { Action.Shoot,             "Fire" },
        { Action.ActivateRear,      "Rear Slot" },
        { Action.ActivateTop,       "Top Slot" },
        { Action.ActivateFront,     "Front Slot" },
        { Action.ActivateBottom,    "Bottom Slot" },
        { Action.Submit,            "Submit" },
        { Action.Cancel,            "Cancel" },
        { Action.PressureTransfer,  "Pressure Transfer" },
    };

    /// <summary>
    /// Normalizes the element names Rewired reports for one action and stores them as that action's
    /// binding for the given device category. rewiredInputStrings and each of its elements must be
    /// non-null. The steps run in order: reorder the WASD set, collapse stick axis pairs, then
    /// strip " +". Steam and unlisted categories are ignored, and so is an action with no existing
    /// entry in the category's table.
    /// </summary>
    public static void UpdateDynamicInputs(KeyTipManager.KeyCategory currentCategory, string[] rewiredInputStrings, Action action)
    {
        // The exact sequence A, D, W, S is rewritten in place to W, A, S, D, the order of the
        // default keyboard binding, so the prompt icons keep that order. This writes into the
        // caller's array.
        if (rewiredInputStrings.Length == 4 && rewiredInputStrings[0] == "A" && rewiredInputStrings[1] == "D" && rewiredInputStrings[2] == "W" && rewiredInputStrings[3] == "S")
        {
            rewiredInputStrings[0] = "W";
            rewiredInputStrings[1] = "A";
            rewiredInputStrings[2] = "S";
            rewiredInputStrings[3] = "D";
        }

        // A two-axis left-stick binding, in either naming, becomes the single "Left Stick"
        // element, so the prompt shows one stick sprite instead of two axis sprites. Example:
        // ["Left Stick X", "Left Stick Y"] becomes ["Left Stick"]. A new array is made here, so
        // from then on the caller's array is not the one stored.
        if (rewiredInputStrings.Length == 2 &&
            ((rewiredInputStrings[0] == "Left Stick Left Right" && rewiredInputStrings[1] == "Left Stick Up Down") ||
            (rewiredInputStrings[0] == "Left Stick X" && rewiredInputStrings[1] == "Left Stick Y")))
        {
            rewiredInputStrings = new string[1] { "Left Stick" };
        }

        // Same collapse for the right stick. A left-stick collapse has already reduced the length
        // to 1, so at most one of the two branches applies.
        if (rewiredInputStrings.Length == 2 &&
            ((rewiredInputStrings[0] == "Right Stick Left Right" && rewiredInputStrings[1] == "Right Stick Up Down") ||
            (rewiredInputStrings[0] == "Right Stick X" && rewiredInputStrings[1] == "Right Stick Y")))
        {
            rewiredInputStrings = new string[1] { "Right Stick" };
        }

        // Some inputs are "digital +" inputs which can never release and have leftover buttons when registered from Rewired
        for (int i = 0; i < rewiredInputStrings.Length; i++)
        {
            // Example: "Space +" becomes "Space", which matches a key in PcKeyInputIconString. The
            // edit is made in place on whichever array is current.
            if (rewiredInputStrings[i].Contains(" +"))
            {
                rewiredInputStrings[i] = rewiredInputStrings[i].Replace(" +", string.Empty);
            }
        }

        // The array reference itself is stored, not a copy, so if the caller later changes that
        // array, the stored binding changes too.
        switch (currentCategory)
        {
            case KeyTipManager.KeyCategory.Keyboard:
                if (GameInputToPcKeyInput.ContainsKey(action))
                {
                    GameInputToPcKeyInput[action] = rewiredInputStrings;
                }
                break;

            case KeyTipManager.KeyCategory.XBox:
                if (GameInputToXbox.ContainsKey(action))
                {
                    GameInputToXbox[action] = rewiredInputStrings;
                }
                break;

            case KeyTipManager.KeyCategory.PlayStation:
                if (GameInputToPs.ContainsKey(action))
                {
                    GameInputToPs[action] = rewiredInputStrings;
                }
                break;

            case KeyTipManager.KeyCategory.Wii:
                if (GameInputToWii.ContainsKey(action))
                {
                    GameInputToWii[action] = rewiredInputStrings;
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Returns the sprite names for an "icon_" token, or a one-element array holding "invalid" when
    /// the token is unknown. locaIconString must be non-null, since Dictionary.ContainsKey throws
    /// on a null key. The returned array is the one held in StringToIcon, so writing to it changes
    /// later results.
    /// </summary>
    public static string[] GetIconName(string locaIconString)
    {
        string[] string1 = new string[1] { "invalid" };
        if (StringToIcon.ContainsKey(locaIconString))
        {
            string1 = StringToIcon[locaIconString];
        }
        return string1;
    }

    public static string[] GetInputIconNames(KeyTipManager.KeyCategory inputDevice, string locaInputString)
    {
        // This placeholder is the result when the token is unknown or the device table has no
        // entry for its Action; it is a readable message, not a sprite name. The Steam path writes
        // into this same array's first slot.
        string[] iconNames = new string[1] { "LocaInputString " + locaInputString + " not connected to icon!" };
        if (StringToGameInput.ContainsKey(locaInputString))
        {
            Action input = StringToGameInput[locaInputString];
            // Each helper replaces iconNames through ref only when it finds the Action, so the
            // placeholder survives a miss.
            switch (inputDevice)
            {
                case KeyTipManager.KeyCategory.Keyboard:
                    GetIconNamesForPc(input, ref iconNames);
                    break;

                case KeyTipManager.KeyCategory.XBox:
                    GetIconNamesForXbox(input, ref iconNames);
                    break;

                case KeyTipManager.KeyCategory.PlayStation:
                    GetIconNamesForPs(input, ref iconNames);
                    break;

                case KeyTipManager.KeyCategory.Wii:
                    GetIconNamesForWii(input, ref iconNames);
                    break;

                case KeyTipManager.KeyCategory.Steam:
                    GetIconNamesForSteam(input, ref iconNames);
                    break;

                // Any category without its own case falls back to the Xbox tables after logging a
                // warning.
                default:
                    Debug.LogWarning("StringToIconDB - GetInputIconNames unsupported InputDevice, using Xbox as Failsafe.");
                    GetIconNamesForXbox(input, ref iconNames);
                    break;
            }
        }
        return iconNames;
    }

    /// <summary>
    /// Used only for moveable stick-like inputs to get extra strings (eg: "Left Stick Up Down" instead of iconstring "Left Stick")
    /// </summary>
    public static string GetRewiredIconName(KeyTipManager.KeyCategory activeInputDevice, string rewiredString)
    {
        // The empty string marks a miss; the check after the switch depends on it.
        string iconName = string.Empty;
        switch (activeInputDevice)
        {
            case KeyTipManager.KeyCategory.Keyboard:
                if (PcKeyInputIconString.ContainsKey(rewiredString))
                {
                    iconName = PcKeyInputIconString[rewiredString];
                }
                break;

            case KeyTipManager.KeyCategory.XBox:
                if (XboxInputIconString.ContainsKey(rewiredString))
                {
                    iconName = XboxInputIconString[rewiredString];
                }
                break;

            case KeyTipManager.KeyCategory.PlayStation:
                if (PsInputIconString.ContainsKey(rewiredString))
                {
                    iconName = PsInputIconString[rewiredString];
                }
                break;

            case KeyTipManager.KeyCategory.Wii:
                if (WiiInputIconString.ContainsKey(rewiredString))
                {
                    iconName = WiiInputIconString[rewiredString];
                }
                break;

            // Steam and any other unlisted category resolve against the Xbox table after this
            // warning.
            default:
                Debug.LogWarning(string.Format("StringToIconDB - GetInputIconNames unsupported InputDevice {0}, using Xbox as Failsafe.", activeInputDevice));
                if (XboxInputIconString.ContainsKey(rewiredString))
                {
                    iconName = XboxInputIconString[rewiredString];
                }
                break;
        }

        // A miss on any device logs here. For a category handled by the default case, a name
        // unknown to Xbox therefore produces two warnings.
        if (string.IsNullOrEmpty(iconName))
        {
            Debug.LogWarning(string.Format("LocaInputString \"{0}\" and InputDevice {1} are not connected to icon!", rewiredString, activeInputDevice));
        }

        return iconName;
    }

    /// <summary>
    /// Builds one sprite name per bound element name, in binding order. Example: the default Move
    /// binding W, A, S, D gives keysheet_pc_22, keysheet_pc_0, keysheet_pc_18, keysheet_pc_3. A
    /// name with no sprite leaves null in its slot, so callers may receive nulls; an empty binding
    /// gives an empty array.
    /// </summary>
    private static void GetIconNamesForPc(Action input, ref string[] iconNames)
    {
        if (GameInputToPcKeyInput.ContainsKey(input))
        {
            string[] rewiredNames = GameInputToPcKeyInput[input];
            iconNames = new string[rewiredNames.Length];
            for (int i = 0; i < rewiredNames.Length; i++)
            {
                if (PcKeyInputIconString.ContainsKey(rewiredNames[i]))
                {
                    iconNames[i] = PcKeyInputIconString[rewiredNames[i]];
                }
            }
        }
    }

    /// <summary>
    /// Same pattern as GetIconNamesForPc, over the Xbox tables; the default Move binding yields the
    /// single name keysheet_xb1_10.
    /// </summary>
    private static void GetIconNamesForXbox(Action input, ref string[] iconNames)
    {
        if (GameInputToXbox.ContainsKey(input))
        {
            string[] rewiredNames = GameInputToXbox[input];
            iconNames = new string[rewiredNames.Length];
            for (int i = 0; i < rewiredNames.Length; i++)
            {
                if (XboxInputIconString.ContainsKey(rewiredNames[i]))
                {
                    iconNames[i] = XboxInputIconString[rewiredNames[i]];
                }
            }
        }
    }

    /// <summary>
    /// Same pattern over the PlayStation tables; the default aliases resolve, so Aim's "RighStick"
    /// gives keysheet_ps4_11.
    /// </summary>
    private static void GetIconNamesForPs(Action input, ref string[] iconNames)
    {
        if (GameInputToPs.ContainsKey(input))
        {
            string[] rewiredNames = GameInputToPs[input];
            iconNames = new string[rewiredNames.Length];
            for (int i = 0; i < rewiredNames.Length; i++)
            {
                if (PsInputIconString.ContainsKey(rewiredNames[i]))
                {
                    iconNames[i] = PsInputIconString[rewiredNames[i]];
                }
            }
        }
    }

    /// <summary>
    /// Same pattern over the Wii tables, which list only the three alias names.
    /// </summary>
    private static void GetIconNamesForWii(Action input, ref string[] iconNames)
    {
        if (GameInputToWii.ContainsKey(input))
        {
            string[] rewiredNames = GameInputToWii[input];
            iconNames = new string[rewiredNames.Length];
            for (int i = 0; i < rewiredNames.Length; i++)
            {
                if (WiiInputIconString.ContainsKey(rewiredNames[i]))
                {
                    iconNames[i] = WiiInputIconString[rewiredNames[i]];
                }
            }
        }
    }

    /// <summary>
    /// Resolves through Steam instead of Rewired names. The Action's Steam action name is turned
    /// into an index by InputAdapter.GetSteamKeySpriteIndexForAction, cast to
    /// EControllerActionOrigin, and looked up in InputAdapterSteamController.ActionOriginKeyIcons.
    /// Only iconNames[0] is written, keeping the length-1 array from GetInputIconNames, so the
    /// result is always one name. Reading GameInputToSteamKeyInput with the indexer throws instead
    /// of falling back when the Action is missing.
    /// </summary>
    private static void GetIconNamesForSteam(Action input, ref string[] iconNames)
    {
        string actionStr = GameInputToSteamKeyInput[input];
        EControllerActionOrigin action = (EControllerActionOrigin)InputAdapter.GetSteamKeySpriteIndexForAction(2, actionStr);
        string keyStr = InputAdapterSteamController.ActionOriginKeyIcons[action];
        iconNames[0] = keyStr;
    }
}
