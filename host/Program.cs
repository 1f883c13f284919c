// The start: plays the Unity player's part. Loads scene 0, runs the frame loop at 60 frames a second
// and takes typed commands from standard input (README lists them).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Threading;
using Rewired;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Filled by the reader thread and drained by the frame loop, so it has to be a concurrent
    /// queue.
    /// </summary>
    private static readonly ConcurrentQueue<string> sCommands = new ConcurrentQueue<string>();
    /// <summary>
    /// Set only after the last line is queued, so once it reads true an empty queue means no
    /// command is still coming.
    /// </summary>
    private static volatile bool sInputEnded;

    public static int Main(string[] args)
    {
        EngineDriver.RegisterScenes(Scenes.All);
        EngineDriver.LoadFirstScene();

        // Standard input is read on its own thread so a blocking ReadLine never stalls the frames.
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                sCommands.Enqueue(line);
            }
            sInputEnded = true;
        });
        // A background thread does not keep the process alive once Main returns while it still
        // waits for input.
        reader.IsBackground = true;
        reader.Start();

        var clock = System.Diagnostics.Stopwatch.StartNew();
        long frame = 0;
        int waitFrames = 0;
        KeyCode tappedKey = KeyCode.None;
        while (!EngineDriver.QuitRequested)
        {
            // A key from "key" was pressed before the previous frame, so it stays down for exactly
            // one frame.
            if (tappedKey != KeyCode.None)
            {
                EngineDriver.ReleaseKey(tappedKey);
                tappedKey = KeyCode.None;
            }
            // A pending wait stops the draining; commands queued behind it run once its frames
            // have passed.
            while (waitFrames == 0 && sCommands.TryDequeue(out string command))
            {
                // "quit" returns at once, without running another frame.
                if (!Run(command.Trim(), ref waitFrames, ref tappedKey))
                {
                    return 0;
                }
            }
            // Ends when input has closed, the queue is empty and no wait is left, so a trailing
            // wait still gets its frames.
            if (waitFrames == 0 && sInputEnded && sCommands.IsEmpty)
            {
                break;
            }
            EngineDriver.RunFrame();
            if (waitFrames > 0)
            {
                waitFrames--;
            }
            frame++;
            // Each frame is due at a fixed offset from the start, not from the previous frame:
            // frame 1 at 16 ms, frame 2 at 33, frame 60 at 1000. When the loop falls behind, due
            // is negative and frames run back to back until it catches up.
            long due = frame * 1000 / 60 - clock.ElapsedMilliseconds;
            if (due > 0)
            {
                Thread.Sleep((int)due);
            }
        }
        return 0;
    }

    // Runs one typed command; false ends the program.
    private static bool Run(string command, ref int waitFrames, ref KeyCode tappedKey)
    {
        // Blank lines and lines starting with # are skipped; every other line yields at least one
        // word after the Trim.
        if (command.Length == 0 || command.StartsWith("#"))
        {
            return true;
        }
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = words[0].ToLowerInvariant();
        // Missing words, unparseable numbers and unknown pads all land in the catch below; the
        // command is reported and the loop goes on.
        try
        {
            switch (verb)
            {
                case "quit":
                    return false;
                case "wait":
                    // Seconds become frames, rounded up and never below one: "wait 0.5" gives 30
                    // frames, "wait 0.01" and "wait 0" give 1.
                    waitFrames = Math.Max(1, (int)Math.Ceiling(float.Parse(words[1], CultureInfo.InvariantCulture) * 60f));
                    break;
                case "key":
                    tappedKey = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                    EngineDriver.PressKey(tappedKey);
                    break;
                case "press":
                case "hold":
                case "release":
                {
                    // A trailing integer after at least one action word is always read as the
                    // player: "press Move Left 1" is action "Move Left" for player 1.
                    int player = TakePlayer(ref words, 1);
                    string action = string.Join(" ", words, 1, words.Length - 1);
                    if (verb == "press") ReInputDriver.PressAction(action, player);
                    else if (verb == "hold") ReInputDriver.HoldAction(action, player);
                    else ReInputDriver.ReleaseAction(action, player);
                    break;
                }
                case "axis":
                {
                    // axis ACTION VALUE [PLAYER]: the last number is the value, unless two follow the action.
                    int player = 0;
                    // Only with two numbers at the end is the last one a player: "axis Move 0.5 1"
                    // sets Move to 0.5 for player 1, "axis Move 0.5" sets it for player 0.
                    if (words.Length > 3 && IsNumber(words[words.Length - 2]))
                    {
                        player = TakePlayer(ref words, 2);
                    }
                    float value = float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture);
                    ReInputDriver.SetActionAxis(string.Join(" ", words, 1, words.Length - 2), value, player);
                    break;
                }
                case "plug":
                    // The printed id is the number that unplug and the pad commands take.
                    Console.WriteLine("gamepad " + ReInputDriver.ConnectJoystick("XInput Gamepad").id + " plugged in");
                    break;
                case "unplug":
                    ReInputDriver.DisconnectJoystick(Pad(words[1]));
                    break;
                case "padpress":
                case "padhold":
                case "padrelease":
                {
                    // padpress ACTION PAD: through the gamepad's default binding, whoever holds it.
                    Joystick pad = Pad(words[words.Length - 1]);
                    string action = string.Join(" ", words, 1, words.Length - 2);
                    if (verb == "padpress") ReInputDriver.PressAction(action, pad);
                    else if (verb == "padhold") ReInputDriver.HoldAction(action, pad);
                    else ReInputDriver.ReleaseAction(action, pad);
                    break;
                }
                case "padaxis":
                {
                    Joystick pad = Pad(words[words.Length - 1]);
                    float value = float.Parse(words[words.Length - 2], CultureInfo.InvariantCulture);
                    ReInputDriver.SetActionAxis(string.Join(" ", words, 1, words.Length - 3), value, pad);
                    break;
                }
                case "mouse":
                    EngineDriver.SetMousePosition(new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0f));
                    break;
                case "screen":
                    Console.Write(Screen());
                    break;
                default:
                    Console.WriteLine("unknown command: " + command);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("command failed: " + command + ": " + e.Message);
        }
        return true;
    }

    // Takes a trailing player number off the words (when more than minWords stay), or 0.
    private static int TakePlayer(ref string[] words, int minWords)
    {
        // The +1 counts the verb: with minWords 1, "press Jump 2" gives player 2, while "press 2"
        // keeps "2" as the action.
        if (words.Length > minWords + 1 && int.TryParse(words[words.Length - 1], out int player))
        {
            Array.Resize(ref words, words.Length - 1);
            return player;
        }
        return 0;
    }

    // A plugged-in gamepad by its number.
    private static Joystick Pad(string number)
    {
        Joystick pad = ReInput.controllers.GetJoystick(int.Parse(number));
        if (pad == null)
        {
            throw new ArgumentException("no gamepad " + number + " is plugged in");
        }
        return pad;
    }

    private static bool IsNumber(string word)
    {
        // Invariant culture, so "0.5" counts as a number whatever the machine's locale.
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
    }

    /// <summary>
    /// The renderer's stand-in: every active object that shows something, in hierarchy order,
    /// with the text of each visible Text and TextMeshPro.
    /// </summary>
    public static string Screen()
    {
        var text = new StringBuilder();
        text.AppendLine("--- screen: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Only root objects start a walk; their children are reached through Describe, so each
        // object is listed once under its full path.
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null)
            {
                Describe(t, "", text);
            }
        }
        return text.ToString();
    }

    private static void Describe(Transform t, string path, StringBuilder text)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        var group = t.GetComponent<CanvasGroup>();
        // A fully transparent CanvasGroup hides its whole subtree, as an inactive object does
        // above.
        if (group != null && group.alpha <= 0f)
        {
            return;
        }
        path = path.Length == 0 ? t.name : path + "/" + t.name;
        var label = t.GetComponent<UnityEngine.UI.Text>();
        var tmp = t.GetComponent<TMPro.TMP_Text>();
        // A Text wins over a TMP_Text on the same object; a disabled or fully transparent one
        // falls through to the plain graphic check.
        if (label != null && label.enabled && label.color.a > 0f)
        {
            text.AppendLine(path + ": \"" + label.text + "\"");
        }
        else if (tmp != null && tmp.enabled && tmp.color.a > 0f)
        {
            text.AppendLine(path + ": \"" + tmp.text + "\"");
        }
        else
        {
            var graphic = t.GetComponent<UnityEngine.UI.Graphic>();
            var renderer = t.GetComponent<Renderer>();
            // Objects that draw without text are listed by path alone; objects that draw nothing
            // are left out, but their children are still walked.
            if ((graphic != null && graphic.enabled && graphic.color.a > 0f) || (renderer != null && renderer.enabled))
            {
                text.AppendLine(path);
            }
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Describe(t.GetChild(i), path, text);
        }
    }
}
