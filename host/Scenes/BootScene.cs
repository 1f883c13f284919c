// Scene 0, the boot scene: the object that loads the intro video scene on start, and the bootstrapper
// that makes the Rewired input manager (its data store and the game's input hub ride along).
using Rewired.Data;
using UnityEngine;

public static class BootScene
{
    public static void Build()
    {
        GameObject inputManager = new GameObject("RewiredInputManager");
        inputManager.SetActive(false);
        inputManager.AddComponent<Rewired.InputManager>();
        inputManager.AddComponent<UserDataStore_PlayerPrefs>();
        inputManager.AddComponent<PressureInputManager>();
        EngineDriver.MakePrefab(inputManager);

        GameObject bootstrapper = new GameObject("RewiredBootstrapper");
        bootstrapper.SetActive(false);
        RewiredBootstrapper rewired = bootstrapper.AddComponent<RewiredBootstrapper>();
        rewired.RewiredInputManagerPrefab = inputManager;
        // The preloader scene is loaded when a scene change needs it.
        rewired.PreloadPreloaderScene = false;
        bootstrapper.SetActive(true);

        new GameObject("LoadMainMenuOnStart").AddComponent<LoadMainMenuOnStart>();
    }
}
