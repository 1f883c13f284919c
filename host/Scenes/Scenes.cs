// The host's scene list in build order: each scene is a short builder of what its scripts look up.
using System;

public static class Scenes
{
    public static readonly (string name, Action build)[] All =
    {
        ("boot", BootScene.Build),
        ("vidcarrot", VidcarrotScene.Build),
        ("startScreen", StartScreenScene.Build),
        ("MainMenu", MainMenuScene.Build),
        ("preloaderScene", PreloaderScene.Build),
        ("preLevel", PreLevelScene.Build),
        ("riverbed1", Riverbed1Scene.Build),
        ("endlessTrack", EndlessTrackScene.Build),
        ("cutscene_credits", CreditsScene.Build),
    };
}
