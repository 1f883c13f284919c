/*
 * Drives the main menu from controller input and from UI button callbacks. Start registers this
 * component as the static instance, subscribes to the profile-loaded event and then loads the
 * global profile, so that Continue is enabled only when a last-played profile exists; it also
 * reads the menu axis inversion setting. While Active is true, Update moves the selector with the
 * vertical axis and sends Submit to ActivateMenuPoint, which picks a callback from the current
 * menu point's name. The callbacks clear Active, and most of them hide the panel;
 * SetTitleTextAndMenuVisibility with visible true shows it again, refreshes Continue and sets
 * Active back to true.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MainMenuInput : MonoBehaviour
{
    public static bool inputLocked;
    public static MainMenuInput instance;
    public bool Active;
    public MainMenu mainMenu;
    public LocalizedText TitleText;
    public CanvasGroup MainMenuPanel;
    public SubMenu SettingsUI;
    public SubMenu GamemodeSelectionUI;
    public SubMenu CreditsUI;
    public SubMenu QuitPrompt;
    public GameObject highscorePanel;

    /// <summary>
    /// Multiplies the vertical menu axis. It becomes -1 when the menu axes are set to V-inverted or
    /// both-inverted, so a push up then counts as down.
    /// </summary>
    private float mVerticalMenuAxisFactor = 1.0f;
    /// <summary>
    /// The selector ignores movement until Time.unscaledTime passes this value. Because unscaled
    /// time is used, the delay still runs when the time scale is changed.
    /// </summary>
    private float MovementInputBlockedUntil = 0.0f; //Time.unscaledTime seconds

    void Start()
    {
        MainMenuInput.instance = this;
        PressureInputManager.PlayerTwoActive = false;

        Time.timeScale = 1f;

        // Continue starts disabled and is enabled only by the profile-loaded handler below.
        mainMenu.SetContinueEnabledState(false, false);

        // please subscribe before you do something that invokes OnGlobalProfileLoaded
        GenericSingletonBehaviour<ProfileDataManager>.Instance.OnGlobalProfileLoaded += () => { mainMenu.SetContinueEnabledStateWithOnEnable(GenericSingletonBehaviour<ProfileDataManager>.Instance.LastPlayedProfile >= 0); };
        // This must come after the subscription above. If loading raises the event during this
        // call, a handler attached afterwards would miss it and Continue would stay disabled.
        GenericSingletonBehaviour<ProfileDataManager>.Instance.LoadGlobalProfileData();

        PlatformPC.InputAdapter.SetActionSetForAllControllers(PlatformPC.InputAdapterSteamController.ActionSets.MenuControls, true);

        if (SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.VInverted || SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.BothInverted)
        {
            mVerticalMenuAxisFactor = -1f;
        }
    }

    void Update()
    {
        if (Active)
        {
            // After the inversion factor, a negative value means down and a positive value means
            // up.
            float moveUD = PressureInputManager.AnyPlayer.GetAxis("Move Vertical Menu") * mVerticalMenuAxisFactor;
            bool submit = PressureInputManager.AnyPlayer.GetButtonDown("Submit");
            // Submit is read every active frame and does not wait for the movement delay.
            if (submit)
                ActivateMenuPoint();

            // Gives a repeat delay: a held stick moves at most once every 0.2 s. For example, a
            // move at t=1.0 blocks until 1.2, and the next move happens on the first frame after
            // 1.2.
            if (MovementInputBlockedUntil < Time.unscaledTime)
            {
                // Values within ±0.7 count as no movement.
                if (moveUD < -0.7f)
                {
                    // The delay and the sound apply only when the selector actually moved. At the
                    // end of the list, a held stick retries every frame without any sound.
                    if (mainMenu.MoveSelectorDown())
                    {
                        if (MenuSoundPlayer.instance != null)
                            MenuSoundPlayer.instance.PlaySelect();
                        MovementInputBlockedUntil = Time.unscaledTime + 0.2f;
                    }
                }
                else if (moveUD > 0.7f)
                {
                    if (mainMenu.MoveSelectorUp())
                    {
                        if (MenuSoundPlayer.instance != null)
                            MenuSoundPlayer.instance.PlaySelect();
                        MovementInputBlockedUntil = Time.unscaledTime + 0.2f;
                    }
                }
            }
        }
    }

    private void ActivateMenuPoint()
    {
        string currentMenuPoint = mainMenu.CurrentMenuPoint;
        // When nothing is selected the value is null and nothing happens; a name that matches no
        // case is also ignored.
        if (currentMenuPoint != null)
        {
            switch (currentMenuPoint)
            {
                case "01_Continue":
                    ContinueFunction();
                    break;
                case "02_NewGame":
                    SinglePlayerFunction();
                    break;
                case "03_Settings":
                    SettingsFunction();
                    break;
                case "04_Credits":
                    CreditsFunction();
                    break;
                case "05_Highscores":
                    HighscoresFunction();
                    break;
                case "06_Exit":
                    ExitFunction();
                    break;
            }
        }
    }

    // UI button callback
    public void ContinueFunction()
    {
        // A negative profile index means there is no last-played profile, so Continue does
        // nothing.
        if (GenericSingletonBehaviour<ProfileDataManager>.Instance.LastPlayedProfile >= 0)
        {
            if (MenuSoundPlayer.instance != null)
                MenuSoundPlayer.instance.PlayDing();

            // When every level is completed, the score message is shown and the method returns
            // early. Active and the panel are left as they were, so the main menu stays usable.
            if (GenericSingletonBehaviour<ProfileDataManager>.Instance.GetAllLevelsCompletedLastPlayed())
            {
                GenericSingletonBehaviour<LostControllerCanvas>.Instance.ShowCompletedMessage(() => { }, GenericSingletonBehaviour<ProfileDataManager>.Instance.GetScoreLastPlayed());
                return;
            }

            Active = false;

            // Goes straight to the campaign with the last profile instead of opening the mode
            // selection menu.
            GamemodeSelectionUI.GetComponent<GameModeSelection>().SelectCamaignAndShowPlayerPanelWithLastProfile();

            SetTitleTextAndMenuVisibility(StringIdentifier.MainMenu_PlayGame, false);
        }
    }

    // UI button callback
    public void SinglePlayerFunction()
    {
        if (MenuSoundPlayer.instance != null)
            MenuSoundPlayer.instance.PlayDing();

        Active = false;
        GamemodeSelectionUI.gameObject.SetActive(true);
        GamemodeSelectionUI.ShowMenu();

        SetTitleTextAndMenuVisibility(StringIdentifier.MainMenu_PlayGame, false);
    }

    // UI button callback
    public void SettingsFunction()
    {
        if (MenuSoundPlayer.instance != null)
            MenuSoundPlayer.instance.PlayDing();

        Active = false;
        SettingsUI.gameObject.SetActive(true);
        SettingsUI.ShowMenu();
        SetTitleTextAndMenuVisibility(StringIdentifier.Options_Options, false);
    }

    // UI button callback
    public void CreditsFunction()
    {
        Active = false;

        if (MenuSoundPlayer.instance != null)
            MenuSoundPlayer.instance.PlayDing();

        CreditsUI.gameObject.SetActive(true);

        // The credits switch to the alternative music track.
        MusicManager.instance.SwitchBetweenAlternativeMusic(true);

        SetTitleTextAndMenuVisibility(StringIdentifier.Credits_Credits, false);
    }

    // UI button callback
    public void HighscoresFunction()
    {
        if (MenuSoundPlayer.instance != null)
            MenuSoundPlayer.instance.PlayDing();

        Active = false;

        highscorePanel.SetActive(true);

        SetTitleTextAndMenuVisibility(StringIdentifier.MainMenu_Highscore, false);
    }

    // UI button callback
    public void ExitFunction()
    {
        if (MenuSoundPlayer.instance != null)
            MenuSoundPlayer.instance.PlayDing();

        Active = false;

        // Only input is turned off here. The panel stays visible behind the quit prompt, and the
        // title is not changed.
        QuitPrompt.gameObject.SetActive(true);
    }

    // QuitPrompt UI button callback
    public void QuitGame()
    {
        // The flag is set before quitting starts; the coroutine below delays the quit until the
        // end of the frame.
        GameManager.applicationQuit = true;
        StartCoroutine(QuitGame_CR());
    }

    private System.Collections.IEnumerator QuitGame_CR()
    {
        // Waiting for the end of the frame lets the applicationQuit flag be seen before the
        // application quits.
        yield return new WaitForEndOfFrame();
        Application.Quit();
        yield break;
    }

    public void SetTitleTextAndMenuVisibility(StringIdentifier title, bool visible)
    {
        // Selects the title through its enum identifier and then refreshes the localized text.
        TitleText.stringIDEnum = title;
        TitleText.UpdateLocalization();
        MainMenuPanel.alpha = visible ? 1f : 0f;
        MainMenuPanel.blocksRaycasts = visible;
        MainMenuPanel.interactable = visible;
        // if the menu gets visible, reactivate input too
        if (visible)
        {
            // Continue is checked again when the menu comes back, because the last-played profile
            // may have changed while a submenu was open.
            mainMenu.SetContinueEnabledState(GenericSingletonBehaviour<ProfileDataManager>.Instance.LastPlayedProfile >= 0, false);
            Active = true;
        }
    }

    /// <summary>
    /// Uses a string key for the title. The enum ID is reset to INVALID so that SearchStringID is
    /// used instead. Unlike the enum overload, showing the panel this way does not set Active or
    /// refresh Continue.
    /// </summary>
    public void SetTitleTextAndMenuVisibility(string title, bool visible)
    {
        TitleText.stringIDEnum = StringIdentifier.INVALID;
        TitleText.SearchStringID = title;
        TitleText.UpdateLocalization();
        MainMenuPanel.alpha = visible ? 1f : 0f;
        MainMenuPanel.blocksRaycasts = visible;
        MainMenuPanel.interactable = visible;
    }

    public void SetContinueEnabledState(bool enabled)
    {
        // The second argument is always false here; only the first value is passed through.
        mainMenu.SetContinueEnabledState(enabled, false);
    }
}
