using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

///
/// Script to manage loading scenes
/// 
/// # Notes
/// This script is an all static class to allow for loading
/// scenes to be requested from any script
/// 
/// When a scene is requested, this class handles its creation
/// and loading, and fade
///
public class ScenePreloader : MonoBehaviour
{
    #region Inspector variables

    /// <summary>
    /// A name is used only when the index is negative; the two LoadScene overloads set one and
    /// clear the other.
    /// </summary>
    public static int sNextSceneIndex;
    public static string sNextSceneName = string.Empty;
    public static bool sLoadingScreenVisible;

    public static ScenePreloader instance;

    [SerializeField]
    private UnityEngine.Audio.AudioMixer AudioMixer;

    #endregion

    #region Public variables
    public float MuteVolume = -80f;

    public GameObject Loading;
    public GameObject Continue;
    public GameObject Hint;
    public GameObject HintText;
    public GameObject Camera;

    private static bool isGameLoadingScreen;
    #endregion


    #region Private variables

    //Reference to the scene loader
    static AsyncOperation sAsync;
    bool loadingDone;

    #endregion

    #region initialisation / Setup

    /// <summary>
    /// Kept alive across the load so the loading screen stays up until the new scene is activated.
    /// </summary>
    void Start()
    {
        DontDestroyOnLoad(gameObject);
        sLoadingScreenVisible = true;

        instance = this;
        Time.timeScale = 1;

        //initialisation
        loadingDone = false;

        //Hide "Press A" for start
        Loading.SetActive(true);
        Continue.SetActive(false);
        sAsync = null;

        // In-game effects are muted during loading and restored in ActivateScene.
        if(AudioMixer != null)
        {
            AudioMixer.SetFloat("InGameFXVolume", MuteVolume);
        }

        //Have to call the proper StartLoading to start async otherwise we start the async before the scene setup i.e. score board is still active
        if (sNextSceneIndex >= 0)
        {
            StartCoroutine(StartLoadingByIndex_cr());
        }
        else if (sNextSceneName.Length > 0)
        {
            StartCoroutine(StartLoadingByName_cr());
        }

        PlatformPC.InputAdapter.SetActionSetForAllControllers(PlatformPC.InputAdapterSteamController.ActionSets.MenuControls, false);

        Hint.SetActive(isGameLoadingScreen);
        HintText.SetActive(isGameLoadingScreen);

        // sAsync is set inside the coroutines after their first line, so this only takes effect if
        // it is already set when Start runs.
        if(sAsync!=null)
        {
            sAsync.allowSceneActivation = true;
        }
    }


    void Update()
    {
        // Only the in-game loading screen waits for Submit; other loads activate on their own once
        // loaded.
        if (isGameLoadingScreen)
        {
            if ((sAsync!=null) && (sAsync).progress >= 1f && !loadingDone)
            {
                //show press A to proceed
                loadingDone = true;
                Loading.SetActive(false);
                Continue.SetActive(true);
            }

            //Wait for input before moving to next screen
            if (PressureInputManager.AnyPlayer.GetButtonDown("Submit") && loadingDone)
            {
                Invoke("ActivateScene", 0.01f);
            }
        }
    }

    #endregion

    #region Next Scene Info

    /// <summary>
    /// Stops rumble and kills every tween before leaving, since they belong to the scene being
    /// unloaded.
    /// </summary>
    public static void LoadScene(int index, bool isGameLoadingScreen = false)
    {
        Debug.Log("ScenePreloader.LoadScene " + index);

        PressureInputManager.StopShakeController(0);
        PressureInputManager.StopShakeController(1);

        DOTween.Clear();

        sNextSceneIndex = index;
        sNextSceneName = string.Empty;

        ScenePreloader.isGameLoadingScreen = isGameLoadingScreen;

        // If the preloader was not loaded in the background it is loaded synchronously instead.
        if (!RewiredBootstrapper.ActivatePreloaderScene())
        {
            SceneManager.LoadScene("preloaderScene");
        }
    }

    public static void LoadScene(string name, bool isGameLoadingScreen = false)
    {
        Debug.Log("ScenePreloader.LoadScene " + name);

        PressureInputManager.StopShakeController(0);
        PressureInputManager.StopShakeController(1);

        DOTween.Clear();

        sNextSceneName = name;
        sNextSceneIndex = -1;

        ScenePreloader.isGameLoadingScreen = isGameLoadingScreen;

        if (!RewiredBootstrapper.ActivatePreloaderScene())
        {
            SceneManager.LoadScene("preloaderScene");
        }
    }

    #endregion

    #region Load the requested scene

    public void StartLoadingByIndex()
    {
        StartCoroutine(StartLoadingByIndex_cr());
    }

    public void StartLoadingByName()
    {
        StartCoroutine(StartLoadingByName_cr());
    }

    IEnumerator StartLoadingByIndex_cr()
    {
        Debug.Log("StartLoadingByIndex_cr");
        sAsync = SceneManager.LoadSceneAsync(sNextSceneIndex);

        if (sAsync != null)
        {
            // Activation is allowed, so the scene switches as soon as it finishes loading.
            sAsync.allowSceneActivation = true;   //yield until scene is loaded
            yield return sAsync;

            //** Specific to your game
            Destroy(Camera);//Camera gameobject may not fade it out so will have to destroy it manually
            //**

            if (!isGameLoadingScreen)
            {
                ActivateScene();
            }
        }
        else//new scene not found!!!
        {
            Debug.LogError("SceneIndex " + sNextSceneIndex + " not found!!!!");
        }
    }

    IEnumerator StartLoadingByName_cr()
    {
        Debug.Log("StartLoadingByName_cr");
        sAsync = SceneManager.LoadSceneAsync(sNextSceneName);

        if (sAsync != null)
        {
            sAsync.allowSceneActivation = true;   //yield until scene is loaded
            yield return sAsync;

            //** Specific to your game
            Destroy(Camera);//Camera gameobject may not fade it out so will have to destroy it manually
            //**

            if (!isGameLoadingScreen)
            {
                ActivateScene();
            }
        }
        else//new scene not found!!!
        {
            Debug.LogError("Scene " + sNextSceneName + " not found!!!!");
        }
    }

    /// <summary>
    /// Restores effects volume, hides the loading screen and destroys this object; the steps after
    /// Destroy still run this frame.
    /// </summary>
    public void ActivateScene()
    {
        if(MenuSoundPlayer.instance != null)
        {
            MenuSoundPlayer.instance.PlayDing();
        }

        if(AudioMixer != null)
        {
            AudioMixer.SetFloat("InGameFXVolume", VolumeSetting.GetVolumeSettingsDB("InGameFXVolume"));
        }

        sLoadingScreenVisible = false;
        Destroy(this.gameObject);


        //if in-game, hide recenterer
        if (LevelInfo.Instance != null)
        {
            KeyTipManager.SetCursorState(true, true);
        }

        //init menu navigation on the new screen
        PlatformPC.InputAdapter.SetActionSetForAllControllers(PlatformPC.InputAdapterSteamController.ActionSets.InGameControls, true);
    }
    #endregion
}
