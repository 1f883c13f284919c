// "preloaderScene": the loading screen's scene; its bootstrap instantiates the loading screen, which then
// loads the scene ScenePreloader was asked for.
using UnityEngine;

public static class PreloaderScene
{
    public static void Build()
    {
        GameObject bootstrap = UiKit.Root("LoadingScreenBootstrap");
        bootstrap.AddComponent<LoadingScreenBootstrap>().LoadingScreenPrefab = MenuPrefabs.MakeLoadingScreen();
        bootstrap.SetActive(true);
    }
}
