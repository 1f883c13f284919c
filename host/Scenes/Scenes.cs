// The host's scene list in build order: each scene is a short builder of what its scripts look up.
using System;

public static class Scenes
{
    public static readonly (string name, Action build)[] All =
    {
        ("boot", BootScene.Build),
        ("vidcarrot", null),
        ("startScreen", null),
        ("MainMenu", null),
        ("preloaderScene", null),
        ("preLevel", null),
        ("riverbed1", Riverbed1Scene.Build),
        ("endlessTrack", null),
        ("cutscene_credits", null),
    };
}
