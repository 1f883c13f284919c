/*
 * Runs the game-mode selection panel: a click on the Campaign, Freeplay or Endless button sets
 * GameManager's mode, opens the matching profile or player-selection panel and hides this one.
 * Freeplay counts as unlocked only when level 0 has a bronze, silver or gold global rank; OnEnable
 * dims and disables the button otherwise, and the click handler checks the rank again. Back
 * cancels through the SubMenu, Start clicks the selected button, and ShowGamemodeSelection returns
 * here from either sub-panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameModeSelection : MonoBehaviour
{
    public PlayerProfileGUI CampaignUI;
    public FreeplayEndlessPlayerSelection FreeplayEndlessUI;

    public ProgrammableButton CampaignButton;
    public ProgrammableButton FreeplayButton;
    public ProgrammableButton EndlessModeButton;

    public Button BackButton;
    public Button StartButton;

    private ProgrammableButtonsGroup buttonsGroup;
    private SubMenu submenu;

    private void Start()
    {
        BackButton.onClick.AddListener(BackButtonPressed);
        StartButton.onClick.AddListener(StartButtonPressed);

        ProgrammableButtonsGroup buttonsGroup = GetComponent<ProgrammableButtonsGroup>();
        buttonsGroup.OnButtonClicked += ButtonPressed;

        submenu = GetComponent<SubMenu>();

        this.buttonsGroup = GetComponent<ProgrammableButtonsGroup>();
    }

    /// <summary>
    /// Checked on every enable, so the button reflects progress made since the panel was last
    /// shown; locked means half-transparent and ignored by pointer raycasts.
    /// </summary>
    private void OnEnable()
    {
        bool unlocked = true;

        if(ProgressData.GetGlobalLevelRank(0) != LevelCompleteRank.bronze &&
           ProgressData.GetGlobalLevelRank(0) != LevelCompleteRank.silver &&
           ProgressData.GetGlobalLevelRank(0) != LevelCompleteRank.gold)
        {
            unlocked = false;
        }

        Text buttonText = FreeplayButton.GetComponent<Text>();
        buttonText.color = new Color(1f, 1f, 1f, unlocked == false ? 0.5f : 1.0f);
        buttonText.raycastTarget = unlocked;

        FreeplayButton.Enabled = unlocked;
    }

    private void ButtonPressed(int buttonIndex, ProgrammableButton button)
    {
        if (button == CampaignButton)
        {
            GameManager.Instance.CurrentMode = GameMode.Campaign;
            CampaignUI.ShowProfileSelection();
        }
        else if (button == FreeplayButton)
        {
            if (ProgressData.GetGlobalLevelRank(0) != LevelCompleteRank.bronze &&
                ProgressData.GetGlobalLevelRank(0) != LevelCompleteRank.silver &&
                ProgressData.GetGlobalLevelRank(0) != LevelCompleteRank.gold)
            {
                // A locked Freeplay click returns before the last line, so this panel stays
                // visible; any other click hides it.
                return;
            }

            GameManager.Instance.CurrentMode = GameMode.Freeplay;
            ProfileDataManager.Instance.StartFreeplayMode();
            FreeplayEndlessUI.gameObject.SetActive(true);

        }
        else if (button == EndlessModeButton)
        {
            // Endless uses the same freeplay profile setup and player-selection panel as Freeplay,
            // with no unlock check.
            GameManager.Instance.CurrentMode = GameMode.EndlessMode;
            ProfileDataManager.Instance.StartFreeplayMode();
            FreeplayEndlessUI.gameObject.SetActive(true);
        }

        gameObject.SetActive(false);
    }

    private void BackButtonPressed()
    {
        submenu.CancelMenu();
    }

    private void StartButtonPressed()
    {
        buttonsGroup.ClickCurrentButton();
    }

    public void SelectCamaignAndShowPlayerPanelWithLastProfile()
    {
        GameManager.Instance.CurrentMode = GameMode.Campaign;
        CampaignUI.ShowPlayerPanelWithLastProfile();
    }

    public void ShowGamemodeSelection()
    {
        // The back sound plays only when a sub-panel was actually open.
        if (CampaignUI.gameObject.activeSelf || FreeplayEndlessUI.gameObject.activeSelf)
        {
            MenuSoundPlayer.instance.PlayBack();
        }
        CampaignUI.gameObject.SetActive(false);
        FreeplayEndlessUI.gameObject.SetActive(false);

        gameObject.SetActive(true);

        submenu.ShowMenu();
    }
}
