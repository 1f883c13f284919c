/*
 * Shows the modal overlays kept on one persistent canvas: a lost-controller notice, a sign-in or
 * signed-out prompt, and connection-failed, age-rating-failed and completed messages. Each Show
 * method fills in localized text, wires the dialog's buttons to the caller's actions and switches
 * off the "Default" input maps. HideOverlayDialogue closes every dialog at once and puts back the
 * time scale, cursor visibility and input maps. The lost-controller and sign-in dialogs also
 * freeze the game by setting Time.timeScale to 0, saving the earlier value in timescaleBefore so
 * that the one hide call can restore it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;

public class LostControllerCanvas : GenericSingletonBehaviour<LostControllerCanvas>
{
    public TextMeshProUGUI ConnectControllerText;
    public RectTransform   LostControllerDialogue;
    public RectTransform   SignInDialogue;
    public RectTransform   ConnectionFailedDialogue;
    public RectTransform   AgeRatingFailedDialogue;
    public RectTransform   CompletedDialogue;

    public TextMeshProUGUI SignInText;
    public Button          SignInButton;
    public Button          ContinueButton;
    public Button          ConnectionFailedBackButton;
    public Button          AgeRatingBackButton;
    public Button          CompletedBackButton;
    public TextMeshProUGUI CompletedText;

    /// <summary>
    /// Cursor visibility read just before a sign-in, connection-failed, age-rating or completed
    /// dialog forces the cursor on; HideOverlayDialogue hands this value back to KeyTipManager.
    /// </summary>
    bool _cursorVisibilityOnShow;

    override public string GetName()
    {
        return "LostControllerCanvas";
    }

    override protected void Awake()
    {
        Debug.Log("LostControllerCanvas Awakes!!");
        // Keeps the canvas object alive across scene loads, so its dialogs can be raised from any
        // scene.
        DontDestroyOnLoad(this.gameObject);
        base.Awake();
    }


    /// <summary>
    /// Turns the "Default" map category on or off for both game players and the Rewired system
    /// player together, so no gameplay input gets through while a dialog is up; every Show method
    /// passes false and HideOverlayDialogue passes true.
    /// </summary>
    void SetDefaultInputEnabled(bool enabled)
    {
        PressureInputManager.PlayerOne.controllers.maps.SetMapsEnabled(enabled, "Default");
        PressureInputManager.PlayerTwo.controllers.maps.SetMapsEnabled(enabled, "Default");
        ReInput.players.SystemPlayer.controllers.maps.SetMapsEnabled(enabled, "Default");
    }


    /// <summary>
    /// Time scale saved when a dialog opens and put back on hide. Opening a second pausing dialog
    /// before hiding the first keeps the value saved by the first.
    /// </summary>
    float timescaleBefore = 1.0f;
    public void ShowLostControllerMessage(int playerNumber)
    {
        // Example: the game runs at 1 and a controller is lost, so 1 is saved and time stops; a
        // sign-in prompt then opens on top and skips the save, so the later hide restores 1 rather
        // than 0.
        if (!LostControllerDialogue.gameObject.activeSelf && !SignInDialogue.gameObject.activeSelf)
            timescaleBefore = Time.timeScale;
        Time.timeScale = 0; // to stop the game
        LostControllerDialogue.gameObject.SetActive(true);
        // The |CTRL| and |PN| tokens are replaced before icon tags are translated, so icon tags
        // inside the inserted controller name are translated too; for player 2, |PN| becomes "2".
        string t = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.UI_ControllerDisconnect);

        string CurrentController = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.UI_GenericController);
        t = t.Replace("|CTRL|", CurrentController);
        t = t.Replace("|PN|", playerNumber.ToString());
        GenericSingletonBehaviour<StringToIconManager>.Instance.TranslateIconTags(ref t);
        ConnectControllerText.text = t;
        SetDefaultInputEnabled(false);
    }

    /// <summary>
    /// Hide
    /// </summary>
    public void HideOverlayDialogue()
    {
        // Every dialog is closed whichever one was open, so one call ends any overlay; this method
        // is also the listener added to the back buttons below.
        LostControllerDialogue.gameObject.SetActive(false);
        SignInDialogue.gameObject.SetActive(false);
        ConnectionFailedDialogue.gameObject.SetActive(false);
        AgeRatingFailedDialogue.gameObject.SetActive(false);
        CompletedDialogue.gameObject.SetActive(false);
        Time.timeScale = timescaleBefore;
        KeyTipManager.SetCursorVisibility(_cursorVisibilityOnShow, true);
        SetDefaultInputEnabled(true);
    }

    public void ShowSignInMessage(UnityEngine.Events.UnityAction signInButtonAction, UnityEngine.Events.UnityAction continueButtonAction)
    {
        SignInText.text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.UI_SignInMessage);
        // ContinueButton needs a legacy UI Text among its children. The label is set on every show
        // because ShowSignedOutMessage puts a different label on the same button.
        Text t = ContinueButton.GetComponentInChildren<Text>();

        t.text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.LoadingScene_Continue);
        ShowSignInDialogueBox(signInButtonAction, continueButtonAction);
    }

    public void ShowSignedOutMessage(string gamertag, UnityEngine.Events.UnityAction signInButtonAction, UnityEngine.Events.UnityAction continueButtonAction)
    {
        // translating |GT| with user ID
        string t = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.UI_SignedOutMessage);
        // The gamertag replaces |GT| in the localized template, and the continue button is then
        // labelled with the main menu title instead of the continue label used by
        // ShowSignInMessage.
        t = t.Replace("|GT|", gamertag);
        SignInText.text = t;

        Text continueButtonText = ContinueButton.GetComponentInChildren<Text>();
        continueButtonText.text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.MainMenu_Title);
        ShowSignInDialogueBox(signInButtonAction, continueButtonAction);
    }

    private void ShowSignInDialogueBox(UnityEngine.Events.UnityAction signInButtonAction, UnityEngine.Events.UnityAction continueButtonAction)
    {
        if (!LostControllerDialogue.gameObject.activeSelf && !SignInDialogue.gameObject.activeSelf)
            timescaleBefore = Time.timeScale;
        Time.timeScale = 0; // to stop the game

        // Runtime listeners are cleared before adding, so showing the prompt again replaces the
        // earlier actions instead of stacking them; no hide listener is added here, so closing the
        // sign-in prompt is left to the given actions.
        SignInButton.onClick.RemoveAllListeners();
        SignInButton.onClick.AddListener(signInButtonAction);

        ContinueButton.onClick.RemoveAllListeners();
        ContinueButton.onClick.AddListener(continueButtonAction);
        SignInDialogue.gameObject.SetActive(true);
        SetDefaultInputEnabled(false);
        _cursorVisibilityOnShow = KeyTipManager.Instance.CursorVisible;
        KeyTipManager.SetCursorVisibility(true, true);
    }

    public void ShowConnectionFailedMessage(UnityEngine.Events.UnityAction backButtonAction)
    {
        ConnectionFailedBackButton.onClick.RemoveAllListeners();
        ConnectionFailedBackButton.onClick.AddListener(backButtonAction);
        // HideOverlayDialogue is added after the caller's action, so a press runs that action and
        // then closes all overlays and re-enables input.
        ConnectionFailedBackButton.onClick.AddListener(HideOverlayDialogue);

        ConnectionFailedDialogue.gameObject.SetActive(true);
        SetDefaultInputEnabled(false);
        _cursorVisibilityOnShow = KeyTipManager.Instance.CursorVisible;
        KeyTipManager.SetCursorVisibility(true, true);
    }

    public void ShowAgeRatingFailedMessage(UnityEngine.Events.UnityAction backButtonAction)
    {
        AgeRatingBackButton.onClick.RemoveAllListeners();
        AgeRatingBackButton.onClick.AddListener(backButtonAction);
        AgeRatingBackButton.onClick.AddListener(HideOverlayDialogue);
        AgeRatingFailedDialogue.gameObject.SetActive(true);
        SetDefaultInputEnabled(false);
        _cursorVisibilityOnShow = KeyTipManager.Instance.CursorVisible;
        KeyTipManager.SetCursorVisibility(true, true);
    }

    public void ShowCompletedMessage(UnityEngine.Events.UnityAction backButtonAction, int score)
    {
        CompletedBackButton.onClick.RemoveAllListeners();
        CompletedBackButton.onClick.AddListener(backButtonAction);
        CompletedBackButton.onClick.AddListener(HideOverlayDialogue);
        string t = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.Playthrough_Message);
        // The |sc| token becomes the score wrapped in a rich-text colour tag; for example, a score
        // of 250 is shown as 250 in that colour.
        t = t.Replace("|sc|", "<color=#FFFF00>" + score.ToString() + "</color>");
        CompletedText.text = t;
        CompletedDialogue.gameObject.SetActive(true);
        SetDefaultInputEnabled(false);
        _cursorVisibilityOnShow = KeyTipManager.Instance.CursorVisible;
        KeyTipManager.SetCursorVisibility(true, true);

    }

}
