/*
 * A singleton component that captures the process's command-line arguments on Awake, then reports
 * whether a flag is present and what value follows it. Either query fills the list itself if it
 * runs before Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommandLineArguments : GenericSingletonBehaviour<CommandLineArguments> {

    public List<string> Args;

    // ----------------------------------------------------------------------
    public override string GetName() {
        return "CommandLineArguments";
    }

    // ----------------------------------------------------------------------
    protected override void Awake() {
        base.Awake();

        Init();
    }

    // ----------------------------------------------------------------------
    private void Init() {
        // Environment.GetCommandLineArgs puts the program name first, so Args[0] is not a user
        // flag.
        Args = new List<string>(System.Environment.GetCommandLineArgs());
    }

    // ----------------------------------------------------------------------
    public bool ArgumentExists(string arg) {
        if (Args == null)
            Init();

        // The match is exact and case-sensitive on a whole argument.
        return Args.Contains(arg);
    }

    // ----------------------------------------------------------------------
    public string GetFollowupArgument(string startArgument) {
        if (Args == null)
            Init();

        if (Args.Contains(startArgument)) {
            // Only the first occurrence counts. Example: program, -port, 7777 gives "7777" for
            // "-port"; a flag in last place, or one that is absent, gives an empty string.
            int i = Args.IndexOf(startArgument);
            if (i + 1 < Args.Count)
                return Args[i + 1];
        }

        return string.Empty;
    }
}
