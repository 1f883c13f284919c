/*
 * Drives a two-player slot-machine screen where each active player moves a selector across the
 * windows, stops the spinning windows, rerolls for gold, skips, or confirms a window. Outcomes are
 * reported through the OnSlotSelected, OnReroll and OnCloseSlotMachine delegates. Init wires the
 * child windows, descriptions, incentives and buttons to the shared SelectorPositions, and Reset
 * starts every window spinning. When the windows report MachineFinished, the result indices are
 * stored and selectors reappear; one second later AllowSelection marks players ready. Update polls
 * Rewired input for each eligible player, and the *Click methods route on-screen button presses
 * through the same paths.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;

public class SlotMachineUI : MonoBehaviour
{
	public SlotMachineSelector SelectorP1;
	public SlotMachineSelector SelectorP2;
	public GameObject SelectionMixed;
	public SlotMachineButtons ButtonsP1;
	public SlotMachineButtons ButtonsP2;
	public SlotMachineBanner BannerPlayer1;
	public SlotMachineBanner BannerPlayer2;
	public SlotMachineIncentives Incentives;
	public ConfirmationScript ConfirmationScript;

	public float[] SelectorPositions;
	
	public RectTransform LeverP1; 		public RectTransform LeverP2;
	public GameObject CogP1; 			public GameObject CogP2;
	public AudioSource RerollSound; 	public AudioSource ShowIncentivesSound;

	public delegate void RerollDelegate();
	public delegate void RerollSingelSlotDelegate(int index);
	public delegate void SlotSelectedDelegate(Rewired.Player player, int windowIndex, int slotIndex);
	public delegate void OnCloseSlotMachineDelegate();

	private Rewired.Player inputPlayer1;
	private Rewired.Player inputPlayer2;

	private bool isReadyToSelectSlotP1 = false;
	private bool isReadyToSelectSlotP2 = false;

	private int rerollPrice;

	public RerollDelegate OnReroll;
	public RerollSingelSlotDelegate OnRerollSingelSlot;
	public SlotSelectedDelegate OnSlotSelected;
	public OnCloseSlotMachineDelegate OnCloseSlotMachine;

	private int[] ResultIndices;
	private SlotMachineManager.RandomSlot[][] slotData;

	private SlotMachineWindows slotWindows;
	private SlotMachineDescriptions slotDescriptions;

	public bool Player1_isSkipping = false;
	public bool Player2_isSkipping = false;

	public bool PlayerOneSelected = false;
	public bool PlayerTwoSelected = false;

	private bool InputLockedP1 = false, InputLockedP2 = false;
	private bool resultIndicesSet = false;


	private void Awake()
	{
		// Deactivates itself on load, so Update runs only after something sets the object active
		// again.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Must run before Reset and SetData, because it finds the child SlotMachineWindows and
	/// SlotMachineDescriptions those methods use and subscribes MachineFinished to the windows'
	/// finish event. Player 1's selector starts at index 0 and player 2's at the last position,
	/// e.g. index 2 with three positions.
	/// </summary>
	public void Init(int rerollPrice)
	{
		this.rerollPrice = rerollPrice;

		inputPlayer1 = PressureInputManager.PlayerOne;
		inputPlayer2 = PressureInputManager.PlayerTwo;

		Player1_isSkipping = false;
		Player2_isSkipping = false;

		SelectorP1.Init(0, SelectorPositions);
		SelectorP2.Init(SelectorPositions.Length - 1, SelectorPositions);

		slotWindows = GetComponentInChildren<SlotMachineWindows>(true);
		slotWindows.OnMachineFinished += MachineFinished;

		slotDescriptions = GetComponentInChildren<SlotMachineDescriptions>(true);

		slotWindows.Init(SelectorPositions);
		slotDescriptions.Init(SelectorPositions);
		Incentives.Init(SelectorPositions);

		ButtonsP1.Init(rerollPrice);
		ButtonsP2.Init(rerollPrice);
	}

	/// <summary>
	/// Refreshes which players are shown, hides both selectors until results exist, and clears
	/// every description with -1 before starting all windows. Readiness is cleared here, which also
	/// disables both reroll buttons.
	/// </summary>
	public void Reset()
	{

		ActivatePlayer(1, SlotMachineManager.IsPlayerActive(1), SelectorP1, ButtonsP1, BannerPlayer1, LeverP1, CogP1);
		ActivatePlayer(2, SlotMachineManager.IsPlayerActive(2), SelectorP2, ButtonsP2, BannerPlayer2, LeverP2, CogP2);

		Player1_isSkipping = false;
		Player2_isSkipping = false;


		SelectorP1.Reset(0);
		SelectorP2.Reset(SelectorPositions.Length - 1);

		SelectorP1.HideSelector(true);
		SelectorP2.HideSelector(true);

		BannerPlayer1.Init();
		BannerPlayer2.Init();

		ButtonsP1.Show();
		ButtonsP2.Show();

		SetReadyToSelectSlot(1, false);
		SetReadyToSelectSlot(2, false);

		slotDescriptions.ClearDescription(-1);

		StartSlotMachine();
	}

	/// <summary>
	/// Both reroll buttons are re-evaluated because affordability depends on the new price.
	/// </summary>
	public void SetNewRerollPrice(int rerollPrice)
	{
		this.rerollPrice = rerollPrice;
		ButtonsP1.SetRerollPrice(rerollPrice);
		ButtonsP2.SetRerollPrice(rerollPrice);
		CheckBuyButtonsActivationState(1);
		CheckBuyButtonsActivationState(2);
	}

	/// <summary>
	/// Sets the player's input lock to the inverse of activity. Selector, buttons, lever and cog
	/// are toggled only when the active state actually changes. When a player becomes active, each
	/// banner whose player is ready is shown, not just this player's.
	/// </summary>
	private void ActivatePlayer(int _playerNumber, bool isActive,  SlotMachineSelector selector, SlotMachineButtons buttons, SlotMachineBanner banner, RectTransform _Lever, GameObject _Cog)
	{
		if(_playerNumber == 1){ InputLockedP1 = !isActive; if(isActive && isReadyToSelectSlotP1){ BannerPlayer1.Show(); }}
		if(_playerNumber == 2){ InputLockedP2 = !isActive; if(isActive && isReadyToSelectSlotP2){ BannerPlayer2.Show(); }}

		if(selector.gameObject.activeSelf != isActive)
		{
			selector.gameObject.SetActive(isActive);
			buttons.gameObject.SetActive(isActive);

			_Lever.gameObject.SetActive(isActive);
			_Cog.SetActive(isActive);

			if(isActive)
			{
				if(isReadyToSelectSlotP1){ BannerPlayer1.Show(); }
				if(isReadyToSelectSlotP2){ BannerPlayer2.Show(); }
			}
			else
			{
				banner.Hide();
			}
		}
	}

	/// <summary>
	/// Players who skipped or already chose keep a hidden selector and a reset marker. Others get
	/// their current window highlighted, their selector shown and their button switched to confirm.
	/// Invoke calls by method name, so renaming AllowSelection or PlayIncentives silently stops the
	/// one-second delayed calls.
	/// </summary>
	private void MachineFinished(int[] resultIndices)
	{
		ActivatePlayer(1, SlotMachineManager.IsPlayerActive(1), SelectorP1, ButtonsP1, BannerPlayer1, LeverP1, CogP1);
		ActivatePlayer(2, SlotMachineManager.IsPlayerActive(2), SelectorP2, ButtonsP2, BannerPlayer2, LeverP2, CogP2);

		this.ResultIndices = resultIndices;
		resultIndicesSet = true;
		if(Player1_isSkipping || PlayerOneSelected)
		{
			SelectorP1.HideSelector(true);
			PlayerInfoGUI.playerOne.SetSlotSelectionMarker(VehicleSlot.Armor);
		}
		else
		{
			if(!resultIndicesSet) return;
			HighliteUISlot(1);		
			SelectorP1.HideSelector(false);
			ButtonsP1.SetConfirm();
		}
		if(Player2_isSkipping || PlayerTwoSelected)
		{
			SelectorP2.HideSelector(true);
			PlayerInfoGUI.playerTwo.SetSlotSelectionMarker(VehicleSlot.Armor);
		}
		else
		{
			if(!resultIndicesSet) return;
			HighliteUISlot(2);
			SelectorP2.HideSelector(false);
			ButtonsP2.SetConfirm();
		}

		Incentives.Present(0.4f);
		Invoke("AllowSelection", 1f);
		Invoke("PlayIncentives", 1f);

		
	}

	/// <summary>
	/// Does nothing for inactive players. A null slot type for the window under the selector leaves
	/// the marker and banner unchanged.
	/// </summary>
	private void HighliteUISlot(int player)
	{
		
		if(!SlotMachineManager.IsPlayerActive(player)) return;
		if(player == 1)
		{
			var slotType = slotDescriptions.GetSlotType(SelectorP1.CurrentSlotIndex);
			if(slotType != null)
			{
				PlayerInfoGUI.playerOne.SetSlotSelectionMarker((VehicleSlot)slotType);
				SetBannerImage(1);
			}
		}
		else if(player == 2)
		{
			var slotType = slotDescriptions.GetSlotType(SelectorP2.CurrentSlotIndex);
			if(slotType != null)
			{
				PlayerInfoGUI.playerTwo.SetSlotSelectionMarker((VehicleSlot)slotType);
				SetBannerImage(2);
			}
		}
	}

	private void PlayIncentives(){ShowIncentivesSound.Play();}

	/// <summary>
	/// Only a player who is active, not skipping and not yet selected becomes ready. Readiness
	/// gates SelectSlot, Reroll and the reroll button.
	/// </summary>
	private void AllowSelection()
	{
		if(SlotMachineManager.IsPlayerActive(1) && !Player1_isSkipping && !PlayerOneSelected)
		{
			SetReadyToSelectSlot(1, true);
			BannerPlayer1.Show();
			ButtonsP1.SetConfirmButtonActive(true);
		}

		if(SlotMachineManager.IsPlayerActive(2) && !Player2_isSkipping && !PlayerTwoSelected)
		{
			SetReadyToSelectSlot(2, true);
			BannerPlayer2.Show();
			ButtonsP2.SetConfirmButtonActive(true);
		}
	}

	private void Update()
	{
		// Input is ignored while a confirmation dialog or the game menu is open.
		if(ConfirmationScript.IsOpen() == false && GameMenu.Open == false)
		{
			if(SlotMachineManager.IsPlayerActive(1) && !Player1_isSkipping && !PlayerOneSelected)
			{
				// Submit is offered to selection first and then to stopping. The two paths check
				// readiness in opposite ways, so one press either selects (when ready) or stops
				// the windows (when not ready).
				SelectSlot(inputPlayer1, SelectorP1, SelectorP2);
				if(PressureInputManager.PlayerOne.GetButtonDown("Primary Menu")) { Reroll(inputPlayer1); }
				if(PressureInputManager.PlayerOne.GetButtonDown("Cancel") && InputLockedP1 == false) { SkipP1Click(); }

				var selectorMoved = SelectorP1.MoveSelector(inputPlayer1.GetAxis("Move Horizontal Menu"));
				// Highlighting needs result indices, so moves made while the windows spin only
				// move the selector.
				if(selectorMoved && resultIndicesSet) { HighliteUISlot(1); }
				StopSlotMachine(PressureInputManager.PlayerOne);
			}
			if(SlotMachineManager.IsPlayerActive(2) && !Player2_isSkipping && !PlayerTwoSelected)
			{
				SelectSlot(inputPlayer2, SelectorP2, SelectorP1);
				if(PressureInputManager.PlayerTwo.GetButtonDown("Primary Menu")) { Reroll(inputPlayer2); }
				if(PressureInputManager.PlayerTwo.GetButtonDown("Cancel") && InputLockedP2 == false) { SkipP2Click(); }

				var selectorMoved = SelectorP2.MoveSelector(inputPlayer2.GetAxis("Move Horizontal Menu"));
				if(selectorMoved && resultIndicesSet) { HighliteUISlot(2); }
				StopSlotMachine(PressureInputManager.PlayerTwo);
			}
			// Runs even when neither player is eligible, so the merged marker follows skips and
			// selections.
			CheckSelectorPositions();
		}
	}

	/// <summary>
	/// Arrow clicks move every selector whose player uses the keyboard. With both players on
	/// keyboard, both selectors move.
	/// </summary>
	public void MoveSelectorClicked(int _dir)
	{
		if(PressureInputManager.GetPlayerInputType(0) == ControllerType.Keyboard)
		{
			SelectorP1.MoveSelector(_dir);
			HighliteUISlot(1);
		}
		if(PressureInputManager.GetPlayerInputType(1) == ControllerType.Keyboard)
		{
			SelectorP2.MoveSelector(_dir);
			HighliteUISlot(2);
		}
		
	}

	/// <summary>
	/// Acts for keyboard players on every call. For joystick players it acts only when the call
	/// does not come from an on-screen button, so for them interface clicks are ignored and
	/// Update's Cancel press still works.
	/// </summary>
	public void SkipP1Click(bool ClickOriginatingFromInterfaceButton = false)
	{
		if(PressureInputManager.GetPlayerInputType(0) == ControllerType.Joystick && !ClickOriginatingFromInterfaceButton ||
			PressureInputManager.GetPlayerInputType(0) == ControllerType.Keyboard)
		{
			Player1_isSkipping = true;
			PullLever(1);
			ButtonsP1.Hide();
			BannerPlayer1.Hide();
			SelectorP1.HideSelector(true);
			PlayerInfoGUI.playerOne.SetSlotSelectionMarker(VehicleSlot.Armor);
			CheckSkipSlotmachine(1);
		}
	}

	public void SkipP2Click(bool ClickOriginatingFromInterfaceButton = false)
	{
		if(PressureInputManager.GetPlayerInputType(1) == ControllerType.Joystick && !ClickOriginatingFromInterfaceButton ||
			PressureInputManager.GetPlayerInputType(1) == ControllerType.Keyboard)
		{
			Player2_isSkipping = true;
			PullLever(2);
			ButtonsP2.Hide();
			BannerPlayer2.Hide();
			SelectorP2.HideSelector(true);
			PlayerInfoGUI.playerTwo.SetSlotSelectionMarker(VehicleSlot.Armor);
			CheckSkipSlotmachine(2);
		}
	}

	/// <summary>
	/// Closes the machine through OnCloseSlotMachine after 0.8 s when the skip ends the session. In
	/// single player this happens whenever the only active player skips; in coop it follows the
	/// combined skip and selection flags.
	/// </summary>
	private void CheckSkipSlotmachine(int _playerWantsToSkip)
	{
		if(SlotMachineManager.IsPlayerActive(1) && SlotMachineManager.IsPlayerActive(2))
		{
			Debug.Log("Skipping Slotmachine Coop");
			if((_playerWantsToSkip == 1 && Player2_isSkipping) || PlayerTwoSelected || ((_playerWantsToSkip == 2 && Player1_isSkipping) || PlayerOneSelected))
			{
				// The false argument makes the delay follow Time.timeScale.
				DOVirtual.DelayedCall(.8f, delegate { OnCloseSlotMachine(); }, false);
			}
		}
		else if(!SlotMachineManager.IsPlayerActive(2))
		{
			Debug.Log("Skipping Slotmachine Singleplayer");
			if(_playerWantsToSkip == 1)
			{
				DOVirtual.DelayedCall(.8f, delegate { OnCloseSlotMachine(); }, false);
			}
		}
		else if(!SlotMachineManager.IsPlayerActive(1))
		{
			Debug.Log("Skipping Slotmachine Singleplayer");
			if(_playerWantsToSkip == 2)
			{
				DOVirtual.DelayedCall(.8f, delegate { OnCloseSlotMachine(); }, false);
			}
		}
		else
		{
			Debug.LogError("Skipping Slotmachine with unhandled conditions");
		}
	}

	/// <summary>
	/// Runs both the select and stop paths with mouseInput true, which bypasses the Submit check.
	/// Readiness decides which path acts.
	/// </summary>
	public void StopOrConfirmP1Click(bool ClickOriginatingFromInterfaceButton = false)
	{
		if(PressureInputManager.GetPlayerInputType(0) == ControllerType.Joystick && !ClickOriginatingFromInterfaceButton ||
			PressureInputManager.GetPlayerInputType(0) == ControllerType.Keyboard)
		{
			SelectSlot(inputPlayer1, SelectorP1, SelectorP2, true);
			StopSlotMachine(PressureInputManager.PlayerOne, true);
		}
	}
	public void StopOrConfirmP2Click(bool ClickOriginatingFromInterfaceButton = false)
	{
		if(PressureInputManager.GetPlayerInputType(1) == ControllerType.Joystick && !ClickOriginatingFromInterfaceButton ||
			PressureInputManager.GetPlayerInputType(1) == ControllerType.Keyboard)
		{
			SelectSlot(inputPlayer2, SelectorP2, SelectorP1, true);
			StopSlotMachine(PressureInputManager.PlayerTwo, true);
		}
	}

	public void RerollP1Click(bool ClickOriginatingFromInterfaceButton = false)
	{
		if(PressureInputManager.GetPlayerInputType(0) == ControllerType.Joystick && !ClickOriginatingFromInterfaceButton ||
			PressureInputManager.GetPlayerInputType(0) == ControllerType.Keyboard)
		{
			Reroll(inputPlayer1, true);
		}
	}
	public void RerollP2Click(bool ClickOriginatingFromInterfaceButton = false)
	{
		if(PressureInputManager.GetPlayerInputType(1) == ControllerType.Joystick && !ClickOriginatingFromInterfaceButton ||
			PressureInputManager.GetPlayerInputType(1) == ControllerType.Keyboard)
		{
			Reroll(inputPlayer2, true);
		}
	}

	/// <summary>
	/// Uses the sprite of the result showing in the selected window,
	/// slotData[window][ResultIndices[window]]. E.g. a selector on window 1 with ResultIndices
	/// {3,0,2} uses slotData[1][0].
	/// </summary>
	private void SetBannerImage(int playerNumber)
	{
		if(ResultIndices == null)
		{
			Debug.LogError("ResultIndices are null!");
			return;
		}
		Sprite bannerSprite;
		if(playerNumber == 1)
		{
			bannerSprite = slotData[SelectorP1.CurrentSlotIndex][ResultIndices[SelectorP1.CurrentSlotIndex]].BannerIcon;
			BannerPlayer1.SetImage(bannerSprite);
		}
		if(playerNumber == 2)
		{
			bannerSprite = slotData[SelectorP2.CurrentSlotIndex][ResultIndices[SelectorP2.CurrentSlotIndex]].BannerIcon;
			BannerPlayer2.SetImage(bannerSprite);
		}
	}

	/// <summary>
	/// Shows the shared SelectionMixed marker instead of both selectors when both are active and
	/// unselected, share a window, have finished tweening, and neither player is skipping.
	/// Otherwise it restores the individual selectors of unselected players and hides the marker.
	/// Waiting for tweens keeps the marker from being placed at a position still in motion.
	/// </summary>
	private void CheckSelectorPositions()
	{
		if(SelectorP1.gameObject.activeSelf && SelectorP2.gameObject.activeSelf )
		{
			if(!SelectorP1.IsSlotSelected && !SelectorP2.IsSlotSelected)
			{
				if(SelectorP1.CurrentSlotIndex == SelectorP2.CurrentSlotIndex && !SelectionMixed.activeSelf  && !DOTween.IsTweening(SelectorP1.transform) && !DOTween.IsTweening(SelectorP2.transform))
				{
					if(Player1_isSkipping == false && Player2_isSkipping == false)
					{
						SelectorP1.HideSelector(true);
						SelectorP2.HideSelector(true);
						SelectionMixed.transform.position = SelectorP1.transform.position;
						SelectionMixed.SetActive(true);
					}
				}
				else if(SelectorP1.CurrentSlotIndex != SelectorP2.CurrentSlotIndex && SelectionMixed.activeSelf)
				{
					SelectorP1.HideSelector(false);
					SelectorP2.HideSelector(false);
					SelectionMixed.SetActive(false);
				}
			}
			else if(SelectionMixed.activeSelf)
			{
				if(!SelectorP1.IsSlotSelected)
				{
					SelectorP1.HideSelector(false);
				}
				if(!SelectorP2.IsSlotSelected)
				{
					SelectorP2.HideSelector(false);
				}
				SelectionMixed.SetActive(false);
			}
		}
		else if (SelectionMixed.activeSelf)
		{
			if(!SelectorP1.IsSlotSelected)
			{
				SelectorP1.HideSelector(false);
			}
			if(!SelectorP2.IsSlotSelected)
			{
				SelectorP2.HideSelector(false);
			}
			SelectionMixed.SetActive(false);
		}
	}

	public void SetData(SlotMachineManager.RandomSlot[][] slotData, SlotMachineManager.RandomIncentive[] incentiveData)
	{
		this.slotData = slotData;
		slotWindows.SetData(slotData);
		Incentives.SetData(incentiveData);
	}

	public void SetRerollData(SlotMachineManager.RandomSlot[][] slotData, SlotMachineManager.RandomIncentive[] incentiveData)
	{
		// Replaces every window's data and clears readiness, so neither player can select or
		// reroll until the windows finish again.
		this.slotData = slotData;
		slotWindows.SetRerollData(slotData);
		Incentives.SetRerollData(incentiveData);
		SetReadyToSelectSlot(1, false);
		SetReadyToSelectSlot(2, false);
	}

	public void SetRerollData(SlotMachineManager.RandomSlot[] slotData, SlotMachineManager.RandomIncentive incentiveData, int windowIndex)
	{
		// Replaces one window's row in the shared slotData array and clears only that window's
		// description.
		this.slotData[windowIndex] = slotData;
		slotWindows.SetRerollData(slotData, windowIndex);
		Incentives.SetRerollData(incentiveData, windowIndex);

		slotDescriptions.ClearDescription(windowIndex);
		SetReadyToSelectSlot(1, false);
		SetReadyToSelectSlot(2, false);
	}

	/// <summary>
	/// The default -1 restarts every window with stop buttons and hidden banners. A specific index
	/// respins only that window and sets both buttons to confirm. Either way resultIndicesSet stays
	/// false until MachineFinished.
	/// </summary>
	public void StartSlotMachine(int windowIndex = -1)
	{
		if(windowIndex == -1)
		{
			ButtonsP1.SetStopButton();
			ButtonsP2.SetStopButton();
			slotWindows.StartWindows();
			HideBanners();
		
		}
		else
		{
			ButtonsP1.SetConfirm();
			ButtonsP2.SetConfirm();
			slotWindows.StartWindow(windowIndex);
		}
		resultIndicesSet = false;
	}

	public SlotMachineManager.RandomSlot GetAvailableSlotDataForWindow(int windowIndex)
	{
		// When data is missing or the window index is past either array, the method logs and
		// returns the default RandomSlot.
		if(slotData != null && slotData.Length > windowIndex && ResultIndices != null && ResultIndices.Length > windowIndex)
		{
			return slotData[windowIndex][ResultIndices[windowIndex]];
		}
		Debug.LogError("no equipment for window " + windowIndex + " found!");
		return default(SlotMachineManager.RandomSlot);
	}

	private void HideBanners()
	{
		if(!SelectorP1.IsSlotSelected)
		{
			BannerPlayer1.Hide();
		}
		if(!SelectorP2.IsSlotSelected)
		{
			BannerPlayer2.Hide();
		}
	}

	public void DeactivateSelector(Rewired.Player player)
	{
		// Any player other than inputPlayer1 hides player 2's selector.
		if(player == inputPlayer1)
		{
			SelectorP1.HideSelector(true);
		}
		else
		{
			SelectorP2.HideSelector(true);
		}
	}

	/// <summary>
	/// Stops the windows on the first Submit from a player who is unlocked and not yet ready.
	/// Because StopWindows is shared, the other active player is locked too and loses confirm and
	/// reroll. Both locks stay in place until MachineFinished calls ActivatePlayer, which unlocks
	/// active players.
	/// </summary>
	public void StopSlotMachine(Rewired.Player player, bool mouseInput = false)
	{
		// The nested if checks Submit (or mouseInput) only after this player's lock and readiness
		// guard holds.
		if(player == PressureInputManager.PlayerOne && InputLockedP1 == false && isReadyToSelectSlotP1 == false)
		if(player.GetButtonDown("Submit") || mouseInput)
		{
			
			ButtonsP1.SetConfirmButtonActive(false);
			ButtonsP1.SetConfirm();
			slotWindows.StopWindows();
			InputLockedP1 = true;
			PullLever(1);
			if(SlotMachineManager.IsPlayerActive(2)){
				InputLockedP2 = true;
				ButtonsP2.SetConfirmButtonActive(false);
				ButtonsP2.SetRerollButtonActive(false);
			}
		}
		if(player == PressureInputManager.PlayerTwo && InputLockedP2 == false && isReadyToSelectSlotP2 == false)
		if(player.GetButtonDown("Submit") || mouseInput)
		{
			
			ButtonsP2.SetConfirmButtonActive(false);
			ButtonsP2.SetConfirm();
			slotWindows.StopWindows();
			InputLockedP2 = true;
			PullLever(2);
			if(SlotMachineManager.IsPlayerActive(1)){
				InputLockedP1 = true;
				ButtonsP1.SetConfirmButtonActive(false);
				ButtonsP1.SetRerollButtonActive(false);
			}
		}
	}
	
	/// <summary>
	/// Killing running lever tweens lets a rapid second pull restart cleanly. The lever then
	/// rotates to 60° (mirrored to -60° for player 2) over 0.3 s and springs back over 0.6 s after
	/// a 0.5 s delay.
	/// </summary>
	private void PullLever(int _playerNumber)
	{
		RerollSound.Play();
		if(_playerNumber == 1)
		{
			LeverP1.DOKill();
			LeverP1.DOLocalRotate(new Vector3(0f, 0f, 60f), 0.3f);
			LeverP1.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.6f).SetDelay(0.5f).SetEase(Ease.OutBack);
		}
		else 
		{
			LeverP2.DOKill();
			LeverP2.DOLocalRotate(new Vector3(0f, 0f, -60f), 0.3f);
			LeverP2.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.6f).SetDelay(0.5f).SetEase(Ease.OutBack);
		}
	}

	/// <summary>
	/// Selecting locks the selector for good through SlotSelected, then reports the window and the
	/// result index inside it. ResultIndices must already be set; readiness, granted only after
	/// MachineFinished, ensures this.
	/// </summary>
	private void SelectSlot(Rewired.Player player, SlotMachineSelector selector, SlotMachineSelector otherSelector, bool mouseInput = false)
	{
		if(player == PressureInputManager.PlayerOne)
		if(player.GetButtonDown("Submit") || mouseInput)
		{
			if(isReadyToSelectSlotP1 && !selector.IsSlotSelected)
			{
				
				var windowIndex = selector.SlotSelected();
				var slotIndex = ResultIndices[windowIndex];
				PullLever(1);
				ButtonsP1.Hide();
				BannerPlayer1.Hide();
				PlayerInfoGUI.playerOne.SetSlotSelectionMarker(VehicleSlot.Armor);
				InputLockedP1 = true;
				OnSlotSelected(player, windowIndex, slotIndex);
		}	
	}
		if(player == PressureInputManager.PlayerTwo)
		if(player.GetButtonDown("Submit") || mouseInput)
		{
			if(isReadyToSelectSlotP2 && !selector.IsSlotSelected)
			{
				var windowIndex = selector.SlotSelected();
				var slotIndex = ResultIndices[windowIndex];
				PullLever(2);
				ButtonsP2.Hide();
				BannerPlayer2.Hide();
				PlayerInfoGUI.playerTwo.SetSlotSelectionMarker(VehicleSlot.Armor);
				InputLockedP2 = true;

				OnSlotSelected(player, windowIndex, slotIndex);
			}
		}	
	}

	private void Reroll(Rewired.Player player, bool mouseInput = false)
	{
		// Allowed when the requesting player is ready and can afford the price. PayGold then
		// charges every active player, e.g. a price of 50 in coop takes 50 from each.
		if((player == inputPlayer1 && isReadyToSelectSlotP1 && rerollPrice <= PlayerInformation.playerOne.Gold) ||
		(player == inputPlayer2 && isReadyToSelectSlotP2 && rerollPrice <= PlayerInformation.playerTwo.Gold))
		{	
			PayGold(rerollPrice);
			slotDescriptions.ClearDescription(-1);
			SetReadyToSelectSlot(1, false);
			SetReadyToSelectSlot(2, false);
			PullLever(1);
			PullLever(2);
			BannerPlayer1.Hide();
			BannerPlayer2.Hide();
			SelectorP1.HideSelector(true);
			SelectorP2.HideSelector(true);
			PlayerInfoGUI.playerOne.SetSlotSelectionMarker(VehicleSlot.Armor);
			PlayerInfoGUI.playerTwo.SetSlotSelectionMarker(VehicleSlot.Armor);
			RerollSound.Play();
			OnReroll();
		}
	}

	private void PayGold(int price)
	{
		if(SlotMachineManager.IsPlayerActive(1))
		{
			PlayerInformation.playerOne.Gold -= price;
			CheckBuyButtonsActivationState(1);
		}
		if(SlotMachineManager.IsPlayerActive(2))
		{
			PlayerInformation.playerTwo.Gold -= price;
			CheckBuyButtonsActivationState(2);
		}
	}

	/// <summary>
	/// The reroll button is enabled only while the player is ready and has at least the price, e.g.
	/// a price of 50 with exactly 50 gold enables it.
	/// </summary>
	private void CheckBuyButtonsActivationState(int _player)
	{
		if(_player == 1)
		{
			ButtonsP1.SetRerollButtonActive(isReadyToSelectSlotP1 && rerollPrice <= PlayerInformation.playerOne.Gold);
		}
		if(_player == 2)
		{
			ButtonsP2.SetRerollButtonActive(isReadyToSelectSlotP2 && rerollPrice <= PlayerInformation.playerTwo.Gold);
		}
	}

	/// <summary>
	/// Every readiness change re-evaluates that player's reroll button.
	/// </summary>
	private void SetReadyToSelectSlot(int _player, bool readyToSelectSlot)
	{
		if(_player == 1)
		{
			isReadyToSelectSlotP1 = readyToSelectSlot;
			CheckBuyButtonsActivationState(1);
		}
		if(_player == 2)
		{
			isReadyToSelectSlotP2 = readyToSelectSlot;
			CheckBuyButtonsActivationState(2);
		}
	}
}
