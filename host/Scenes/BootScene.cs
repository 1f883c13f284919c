// Scene 0, the boot scene: the object that loads the intro video scene on start.
using UnityEngine;

public static class BootScene
{
    public static void Build()
    {
        new GameObject("LoadMainMenuOnStart").AddComponent<LoadMainMenuOnStart>();
    }
}
