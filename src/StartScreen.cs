/*
 * Runs the start screen. On wake it shows a loading indicator and starts a coroutine that
 * initializes the platform, spawns the localization and key tip managers, and refreshes child
 * localized texts. It then preloads the MainMenu scene with activation held back. When loading
 * reaches 0.9 and the initializer reports ready, pulsing start text appears and input is enabled.
 * A button press plays exit tweens, and the last of them releases scene activation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;
using PlatformSteam;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartScreen : MonoBehaviour
{
    public GameObject Logo;
    public GameObject LoadingIndicator;
    public GameObject StartText;
    public LocalizationManager LocalizationManagerPrefab;
    public KeyTipManager KeytipManagerPrefab;

    CanvasGroup starttextCanvas;
    RectTransform starttextRect;
    AsyncOperation MainMenuLoadOperation;
    bool StartButtonEnabled;

    void Awake()
    {
        starttextCanvas = StartText.GetComponent<CanvasGroup>();
        starttextRect = StartText.GetComponent<RectTransform>();
        LoadingIndicator.SetActive(true);
        StartText.SetActive(false);
        Timing.RunCoroutine(StartupSequence());
    }

    IEnumerator<float> StartupSequence()
    {
        Debug.Log("StartupSequence: starting...");
        Initializer.InitPlatform();

        Debug.Log("Instantiating LocalizationManager");
        Instantiate(LocalizationManagerPrefab);

        Debug.Log("Instantiating KeytipManager");
        Instantiate(KeytipManagerPrefab);

        var allLocalizedTexts = GetComponentsInChildren<LocalizedText>();
        for (var locTextIndex = 0; locTextIndex < allLocalizedTexts.Length; locTextIndex++)
            allLocalizedTexts[locTextIndex].UpdateLocalization();

        // Load rest of assets in the background since the game can work on platform-specific language keys
        MainMenuLoadOperation = SceneManager.LoadSceneAsync("MainMenu");
        // With activation held, Unity's async progress stops at 0.9, so the loop waits for 0.9
        // rather than 1.
        MainMenuLoadOperation.allowSceneActivation = false;
        while (MainMenuLoadOperation.progress < 0.9f || !Initializer.IsInitialized)
            yield return 0f;

        SetLoadedAndReady();
    }

    public void SetLoadedAndReady()
    {
        Debug.Log("SetLoadedAndReady");
        // Did we already load to the menu and got destroyed? Then don't load anything.
        if (StartText == null)
            return;

        Logo.GetComponent<RectTransform>().localScale = Vector3.one;
        Logo.GetComponent<CanvasGroup>().alpha = 1f;
        starttextCanvas.alpha = 1f;
        starttextRect.localScale = Vector3.one;
        // Scale runs 1 to 1.2 and back, 0.6 s each way; the fade starts 0.6 s later, so it is out
        // of phase with the scale.
        starttextRect.DOScale(1.2f, 0.6f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
        starttextCanvas.DOFade(0.6f, 0.6f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetDelay(0.6f);

        StartText.SetActive(true);
        LoadingIndicator.SetActive(false);
        StartButtonEnabled = true;
    }

    public void TriggerLoadMainmenu()
    {
        StartButtonEnabled = false; // Only allow this once
        // DOKill(false) stops the looping tweens without snapping them to their end values, so the
        // exit tweens start from the current scale and alpha.
        starttextRect.DOKill(false);
        starttextCanvas.DOKill(false);
        starttextRect.DOScale(0.25f, 0.4f);
        starttextCanvas.DOFade(0f, 0.4f);

        RectTransform loadingIndicatorRect = LoadingIndicator.GetComponent<RectTransform>();
        loadingIndicatorRect.DOScale(0f, 0.4f).SetEase(Ease.InBack);
        // LoadMainmenu runs only when this 0.4 s scale tween finishes.
        Logo.GetComponent<RectTransform>().DOScale(2f, 0.4f).OnComplete(LoadMainmenu);
        // The 0.2 s delay plus the 0.2 s fade ends together with the 0.4 s logo scale.
        Logo.GetComponent<CanvasGroup>().DOFade(0f, 0.2f).SetDelay(0.2f);
    }

    void Update()
    {
        if (StartButtonEnabled)
            if (PressureInputManager.AnyPlayer.GetAnyButtonDown())
            {
                TriggerLoadMainmenu();
            }
    }
    void LoadMainmenu()
    {
        StartButtonEnabled = false;
        // TriggerLoadMainmenu is public, so this can run before StartupSequence has created the
        // load operation.
        if (MainMenuLoadOperation != null)
        {
            Debug.Log("Activating Mainmenu scene");
            MainMenuLoadOperation.allowSceneActivation = true;
        }
    }
}
