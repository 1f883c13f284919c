// "startScreen": StartScreen starts the platform, makes the localization and key-tip managers, preloads
// "MainMenu" and shows the "press any button" text.
using UnityEngine;

public static class StartScreenScene
{
    public static void Build()
    {
        GameObject camera = UiKit.Root("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";

        GameObject canvas = UiKit.Root("StartScreenCanvas", typeof(RectTransform), typeof(Canvas));
        Transform t = canvas.transform;
        StartScreen start = canvas.AddComponent<StartScreen>();
        start.Logo = UiKit.Picture("Logo", t).gameObject;
        start.Logo.AddComponent<CanvasGroup>();
        start.LoadingIndicator = UiKit.Picture("LoadingIndicator", t).gameObject;
        start.StartText = UiKit.Label("StartText", t, "PRESS ANY BUTTON").gameObject;
        start.StartText.AddComponent<CanvasGroup>();
        start.LocalizationManagerPrefab = ManagerPrefabs.MakeLocalizationManager();
        start.KeytipManagerPrefab = ManagerPrefabs.MakeKeyTipManager();

        camera.SetActive(true);
        canvas.SetActive(true);
    }
}
