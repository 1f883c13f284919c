/*
 * A player selection screen shown before a Freeplay or Endless game. On enable it loads the
 * profile difficulty, shows the difficulty arrows and mode icon that suit the mode, pulses the
 * player-two join hint, and locks input for half a second. Update sends Cancel back to the mode
 * menu, sends Submit to the mode's scene load, and changes difficulty with the horizontal axis
 * outside Endless mode. PlayerTwoJoinsGame records the co-op state in the profile and in
 * GameManager, then relocks input briefly.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using Rewired;

using DG.Tweening;

public class FreeplayEndlessPlayerSelection : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awakened instance.
	/// </summary>
	public static FreeplayEndlessPlayerSelection instance;

	[SerializeField]
	public SubMenu gamemodeSelectionMenu;

	public GameObject P2JoinText;
	public GameObject P2LeaveText;
	public GameObject P2ReadyText;
	public GameObject P2JoinLeaveInfo;

	public AbstractSetting DifficultySetting;
	public Button DifficultySettingUp;
	public Button DifficultySettingDown;

	public GameObject[] KeyboardIcons;
	public GameObject[] GamepadIcons;
	public Text[] PlayerTextFields;

	public Image ModeIcon;
	public Sprite ModeIcon1;
	public Sprite ModeIcon2;

	/// <summary>
	/// Set while an UnlockInputDelayed wait runs; blocks StartPressed and CancelPressed from
	/// Update.
	/// </summary>
	private bool mLock;

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		// set last difficulty setting
		DifficultySetting.SetCurrentSetting(GenericSingletonBehaviour<ProfileDataManager>.Instance.GetProfileDifficulty());

		if (GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.Freeplay)
		{
			DifficultySettingUp.gameObject.SetActive(true);
			DifficultySettingDown.gameObject.SetActive(true);

			ModeIcon.sprite = ModeIcon1;
		}
		else if (GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.EndlessMode)
		{
			DifficultySettingUp.gameObject.SetActive(false);
			DifficultySettingDown.gameObject.SetActive(false);

			ModeIcon.sprite = ModeIcon2;
		}

		MenuSoundPlayer.instance.PlayDing();

		P2JoinLeaveInfo.GetComponent<CanvasGroup>().alpha = 0;
		// A loop count of -1 repeats forever, fading 0 to 1 and back each second; OnDisable kills
		// it.
		P2JoinLeaveInfo.GetComponent<CanvasGroup>().DOFade(1f, 1f).SetLoops(-1, LoopType.Yoyo);

		UpdatePlayerInputIcon(0, PressureInputManager.GetPlayerInputType(0));

		// Join info setup is deferred by 0.05 s.
		Invoke("SetJoinText", 0.05f);

		StartCoroutine(UnlockInputDelayed(0.5f));

		PressureInputManager.AssignLastActiveControllerToPlayerOne();
	}

	void OnDisable()
	{
		P2JoinLeaveInfo.GetComponent<CanvasGroup>().DOKill();
	}

	void SetJoinText()
	{
		PressureInputManager.InitJoinInfo();
	}

	void Update()
	{
		// && binds tighter than ||, so this reads as (single player and any player cancels) or
		// player one cancels; in multiplayer only player one can back out.
		if (!GenericSingletonBehaviour<GameManager>.Instance.Multiplayer && PressureInputManager.AnyPlayer.GetButtonDown("Cancel") || PressureInputManager.PlayerOne.GetButtonDown("Cancel"))
		{
			if (!mLock)
				CancelPressed();
		}

		// Input from the system player is excluded.
		if (PressureInputManager.AnyPlayer.GetButtonDownExceptSystemPlayer("Submit"))
		{
			if (!mLock)
				StartPressed();
		}

		if (DifficultySetting.gameObject.activeSelf)
		{
			if (GenericSingletonBehaviour<GameManager>.Instance.CurrentMode != GameMode.EndlessMode)
			{
				float val = PressureInputManager.AnyPlayer.GetAxis("Move Horizontal Menu");
				// Values between -0.7 and 0.7 leave the setting unchanged; this is checked every
				// frame while the stick is held past the threshold.
				if (val > 0.7f)
				{
					DifficultySetting.NextSetting();
				}
				else if (val < -0.7f)
				{
					DifficultySetting.PreviousSetting();
				}
			}
		}
	}

	public void StartPressed()
	{
		MenuSoundPlayer.instance.PlayDing();

		if (GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.Freeplay)
		{
			// Freeplay opens preLevel with the Bistro set to start on its Map submenu; Endless
			// loads endlessTrack.
			Bistro.StartBistroWithSubMenueIndex = Bistro.BistroSubMenues.Map;
			ScenePreloader.LoadScene("preLevel", false);
		}
		else if (GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.EndlessMode)
		{
			ScenePreloader.LoadScene("endlessTrack", true);
		}

		// GameStarted is signalled whatever the mode, after the load request.
		GenericSingletonBehaviour<GameManager>.Instance.TriggerSignal(GameManagerSignalsEnum.GameStarted);
	}

	public void CancelPressed()
	{
		MenuSoundPlayer.instance.PlayBack();

		// Player two is dropped out before this screen hides and the mode menu is shown again.
		PressureInputManager.PlayerTwoDropOut();

		gameObject.SetActive(false);
		gamemodeSelectionMenu.gameObject.SetActive(true);
		gamemodeSelectionMenu.ShowMenu();
	}

	/// <summary>
	/// playerID indexes both icon arrays, so it must be within their length; any type other than
	/// keyboard shows the gamepad icon.
	/// </summary>
	public void UpdatePlayerInputIcon(int playerID, ControllerType type)
	{
		if (type == ControllerType.Keyboard)
		{
			KeyboardIcons[playerID].SetActive(true);
			GamepadIcons[playerID].SetActive(false);
		}
		else
		{
			KeyboardIcons[playerID].SetActive(false);
			GamepadIcons[playerID].SetActive(true);
		}
	}

	IEnumerator UnlockInputDelayed(float lockDelay = 0.5f)
	{
		// Each call sets the lock and clears it after its own delay, so when calls overlap,
		// whichever finishes first unlocks.
		mLock = true;

		// Real time, so the unlock still happens when Time.timeScale is 0.
		yield return new WaitForSecondsRealtime(lockDelay);
		mLock = false;
	}

	public void PlayerTwoJoinsGame(bool joining)
	{
		StartCoroutine(UnlockInputDelayed(0.25f));

		GenericSingletonBehaviour<ProfileDataManager>.Instance.SetProfileCoopMode(joining);

		// Joining hides the join prompt and shows the leave and ready texts; leaving reverses
		// this.
		P2JoinText.SetActive(!joining);
		P2LeaveText.SetActive(joining);
		P2ReadyText.SetActive(joining);

		GenericSingletonBehaviour<GameManager>.Instance.Multiplayer = joining;
	}
}
