/*
 * Makes sure a Rewired input manager exists, instantiating the prefab when none is in the scene,
 * and logs build and graphics details. Start registers this object as the static current
 * bootstrapper and applies saved audio and video settings. If PreloadPreloaderScene is set, it
 * also begins loading the preloader scene in the background with activation held back.
 * ActivatePreloaderScene later releases that load and reports whether it exists;
 * ScenePreloader.LoadScene loads the scene synchronously when it gets false.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

//Set up input manager prefab before the game store initializes, as game store doesn't have any way to retrieve Rewired.InputManager during its first init

public class RewiredBootstrapper : MonoBehaviour
{
    public bool PreloadPreloaderScene = true;

    public GameObject RewiredInputManagerPrefab;
    public BuildDateContainer BuildDate;
    public TextMeshProUGUI BuildDateText;
    /// <summary>
    /// Static so GetBuildDate works without an instance; until an Awake assigns a container,
    /// GetBuildDate returns "undefined".
    /// </summary>
    private static BuildDateContainer sBuildDate;

    private static AsyncOperation sPreloaderScene;
    private static RewiredBootstrapper sCurrentBootstrapper;

    private void Awake()
    {
        sBuildDate = BuildDate;

        Debug.Log("build date: " + GetBuildDate());
        Debug.Log("graphics device version: " + SystemInfo.graphicsDeviceType.ToString() + " | " + SystemInfo.graphicsDeviceVersion);
        Debug.Log("shader level: " + SystemInfo.graphicsShaderLevel);
        Debug.Log("searching for rewired input manager");
        var rewiredInputManager = FindObjectOfType<Rewired.InputManager>();
        if (rewiredInputManager == null)
        {
            Debug.Log("rewired input manager not found! instantiating prefab");
            Instantiate(RewiredInputManagerPrefab);
        }
        else
        {
            Debug.Log("rewired input manager found.");
        }
    }

    private void Start()
    {
        sCurrentBootstrapper = this;

        SettingsData.ApplyAudioSettings();
        SettingsData.ApplyVideoSettings();

        if (BuildDateText != null && sBuildDate != null)
        {
            // When both the text and the date container are present, the text is emptied rather
            // than filled with the date.
            BuildDateText.text = string.Empty;
        }

        if (PreloadPreloaderScene)
        {
            sPreloaderScene = SceneManager.LoadSceneAsync("preloaderScene");
            // The scene loads in the background but does not activate until ActivatePreloaderScene
            // sets this back to true.
            sPreloaderScene.allowSceneActivation = false;
        }
    }

    public static bool ActivatePreloaderScene()
    {
        // Requires Start to have run, since sCurrentBootstrapper is set there.
        if (sCurrentBootstrapper.PreloadPreloaderScene)
        {
            sPreloaderScene.allowSceneActivation = true;
        }
        else
        {
            Debug.LogWarning("LOADING WARNING: Preloader Scene has not been loaded in an AsyncOperation! Commencing synchronous loading.");
        }

        return sCurrentBootstrapper.PreloadPreloaderScene;
    }

    public static string GetBuildDate()
    {
        if (sBuildDate == null)
        {
            return "undefined";
        }
        else
        {
            return sBuildDate.BuildDateString;
        }
    }
}
