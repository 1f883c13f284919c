// Scene 0, the boot scene: the Rewired bootstrapper (input manager with its data store and the game's input
// hub, build date), the lost-controller dialogs (LostControllerCanvas, kept across loads) and the object that
// loads the intro video scene on start.
using TMPro;
using UnityEngine;

public static class BootScene
{
    public static void Build()
    {
        GameObject canvas = UiKit.Root("Canvas", typeof(Canvas));
        TextMeshProUGUI buildDateText = UiKit.Rect("BuildDateText", canvas.transform).AddComponent<TextMeshProUGUI>();

        GameObject boot = UiKit.Root("RewiredBootstrapper");
        RewiredBootstrapper bootstrapper = boot.AddComponent<RewiredBootstrapper>();
        bootstrapper.RewiredInputManagerPrefab = ManagerPrefabs.MakeRewiredInputManager();
        bootstrapper.BuildDate = ManagerPrefabs.BuildDate();
        bootstrapper.BuildDateText = buildDateText;
        // The preloader scene is loaded when a scene change needs it.
        bootstrapper.PreloadPreloaderScene = false;

        GameObject lostController = LostControllerDialogs.Build();
        canvas.SetActive(true);
        boot.SetActive(true);
        lostController.SetActive(true);
        new GameObject("LoadMainMenuOnStart").AddComponent<LoadMainMenuOnStart>();
        // Reports each level's start from here on: it keeps itself across scenes, and a level's own
        // LevelLoaded signal (sent on its awake) comes before a helper in that level would listen.
        new GameObject("AnalyticsHelper").AddComponent<AnalyticsHelper>();
    }
}
