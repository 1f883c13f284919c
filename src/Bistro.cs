/*
 * Drives a four-entry hub menu (garage, map, bistro, menu) placed in a 3D scene. Start picks a
 * background environment from the level reached, fires the entry animations, and then selects or
 * opens an entry depending on the game mode. Stick, keyboard and mouse/UI input is routed through
 * MoveMenu, which changes mCurrentSelection and calls the matching Select method, and through
 * ActivateByIndex, which calls the matching Activate method. mInputLock is shared state: the
 * garage, map and menu activations set it, which blocks selection and input until InputLock(false)
 * is called; that call then reselects the current entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using DG.Tweening;
using PlatformPC;

public class Bistro : MonoBehaviour
{
	public enum BistroSubMenues
	{
		Garage,
		Map,
		Bistro,
		Menu
	}

	/// <summary>
	/// Static, so it is shared by every instance; only the freeplay branch of Start reads it, to
	/// choose which entry opens first.
	/// </summary>
	public static BistroSubMenues StartBistroWithSubMenueIndex = BistroSubMenues.Garage;
	/// <summary>
	/// In freeplay this replaces the profile level when choosing the environment, and it is clamped
	/// into the world map's level range.
	/// </summary>
	public static int freeplayLastPlayedLevel = 0;

	public Animator[] ElementAnimators;
	public string UnifiedAnimationTrigger;
	public GameObject GarageSpot;
	public GameObject MapSpot;
	public GameObject MenuSpot;
	public GameObject BistroSpot;

	public ShopGarage Garage;
	public ShopCamera CameraScript;
	public GameObject WorldMap;
	
	
	public GameObject EnvRiverbed;
	public GameObject EnvCastle;
	public GameObject EnvUnderground;

	public ShopCharacter Edgar;
	public GameObject ExitPrompt;

	/// <summary>
	/// Holds the last gossip line picked at random by ActivateBistro.
	/// </summary>
	private int gossipCurrentTextIndex = 0;
	StringIdentifier[] stringIDs = new StringIdentifier[] {
		StringIdentifier.BistroGossip01,
		StringIdentifier.BistroGossip02,
		StringIdentifier.BistroGossip03,
		StringIdentifier.BistroGossip04,
		StringIdentifier.BistroGossip05,
		StringIdentifier.BistroGossip06,
		StringIdentifier.BistroGossip07,
		StringIdentifier.BistroGossip08,
		StringIdentifier.BistroGossip09,
		StringIdentifier.BistroGossip10,
		StringIdentifier.BistroGossip11,
		StringIdentifier.BistroGossip12,
		StringIdentifier.BistroGossip13,
		StringIdentifier.BistroGossip14,
		StringIdentifier.BistroGossip15,
		StringIdentifier.BistroGossip16,
		StringIdentifier.BistroGossip17,
		StringIdentifier.BistroGossip18,
		StringIdentifier.BistroGossip19,
		StringIdentifier.BistroGossip20,
		StringIdentifier.BistroGossip21,
		StringIdentifier.BistroGossip22,
		StringIdentifier.BistroGossip23,
		StringIdentifier.BistroGossip24,
		StringIdentifier.BistroGossip25
	};
	static readonly float GOSSIP_DISPLAY_DURATION = 6.0f;
	
	/// <summary>
	/// Indexed by mCurrentSelection, so the order must stay garage, map, bistro, menu.
	/// </summary>
	private readonly StringIdentifier[] elementLabelIDs = new StringIdentifier[]
	{
		StringIdentifier.PreLevel_Garage,
		StringIdentifier.PreLevel_Map,
		StringIdentifier.PreLevel_Bistro,
		StringIdentifier.PreLevel_Menu
	};

	/// <summary>
	/// Ranges over 0..3 and indexes MenuItemsTransforms, PossibleMenuMovement and elementLabelIDs,
	/// and drives SelectByIndex, so all four must keep the same order.
	/// </summary>
	int mCurrentSelection = 0;
	bool mInputLock;
	public RectTransform currentlySelectedPanel;
	public Text currentlySelectedText;
	
	/// <summary>
	/// A Time.time value; Update allows at most one stick move per 0.15 seconds.
	/// </summary>
	private float movementBlockedUntil = 0.0f;
	private Transform[] MenuItemsTransforms = null;
	
	/// <summary>
	/// Neighbours that the stick can reach from each entry; MoveMenu's controller branch scores
	/// only these, so garage and menu can never reach each other directly.
	/// </summary>
	private readonly int[][] PossibleMenuMovement = new int[][] {
		new int[] {1, 2},        // 0 - garage
		new int[] {0, 2, 3},     // 1 - map
		new int[] {0, 1, 3},     // 2 - bistro
		new int[] {1, 2}         // 3 - menu
	};

	private void Start()
	{
		// disable sharing steam controller input
		InputAdapter.SetActionSetForAllControllers( InputAdapterSteamController.ActionSets.MenuControls, false);
		
		// The order matches the selection indices; MoveMenu projects these positions to the
		// screen.
		MenuItemsTransforms = new Transform[]
		{
			GarageSpot.transform,
			MapSpot.transform,
			BistroSpot.transform,
			MenuSpot.transform
		};

		// The environment is only changed when a profile manager exists.
		if ( ProfileDataManager.Instance != null )
		{
			int currentLevel = 0;

			if ( GameManager.Instance.CurrentMode == GameMode.Freeplay )
			{
				currentLevel = freeplayLastPlayedLevel;
			}
			else
			{
				currentLevel = ProfileDataManager.Instance.GetProfileCurrentLevel();
			}
			
			// Level 10 or lower gives environment 0, levels 11 to 21 give 1, and anything from 22
			// up gives 2.
			if(currentLevel <= 10)
			{
				SetEnvironment(0);
			}
			else if(currentLevel > 10 && currentLevel <= 21)
			{
				SetEnvironment(1);
			}
			else
			{
				SetEnvironment(2);
			}
		}

		foreach(Animator animator in ElementAnimators)
		{
			animator.SetTrigger( UnifiedAnimationTrigger );
		}

		if ( GameManager.Instance.CurrentMode == GameMode.Campaign )
		{
			// Campaign only highlights the garage; it does not open it.
			SelectGarage();
		}
		else if ( GameManager.Instance.CurrentMode == GameMode.Freeplay )
		{
			WorldMapGUI mapGUI = WorldMap.GetComponentInChildrenWithInactive<WorldMapGUI>();
			if ( mapGUI != null )
			{
				// Keeps the map index valid, e.g. a last level of 30 with 25 level points becomes
				// 24.
				mapGUI.CurrentLevel = Mathf.Clamp( freeplayLastPlayedLevel, 0, mapGUI.LevelPoints.Length - 1 );
			}
			
			ActivateByEnum( StartBistroWithSubMenueIndex );
		}
		else
		{
			// Any other mode logs an error and opens the exit prompt.
			Debug.LogError("Bistro is not be avalible in EndlessMode! Going back to menu.");
			ActivateMenu();
		}

		KeyTipManager.SetCursorUseCrosshair( false, true );

		// The factors declared below multiply the menu axes, so an inverted setting flips the
		// direction of the stick.
		if ( SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.VInverted || SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.BothInverted )
			mVerticalMenuAxisFactor = -1.0f;
		if ( SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.HInverted || SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.BothInverted )
			mHorizontalMenuAxisFactor = -1.0f;

	}

	private float mVerticalMenuAxisFactor = 1.0f;
	private float mHorizontalMenuAxisFactor = 1.0f;


	/// <summary>
	/// Turns all three environments off first so that at most one is active; an index outside 0..2
	/// leaves all of them off.
	/// </summary>
	public void SetEnvironment(int envIndex)
	{
		EnvRiverbed.SetActive(false);
		EnvCastle.SetActive(false);
		EnvUnderground.SetActive(false);

		switch (envIndex)
		{
			case 0: EnvRiverbed.SetActive(true); break;
			case 1: EnvCastle.SetActive(true); break;
			case 2: EnvUnderground.SetActive(true); break;
		}
	}

	void Update()
	{
		// Input is ignored while locked or while the world map is open.
		if ( !mInputLock && !WorldMap.activeSelf )
		{
			// Player two is checked first so that their press passes player two to the garage; any
			// other Submit counts as player one.
			if (PressureInputManager.PlayerTwo.GetButtonDown("Submit") )
			{
				ActivateByIndex( PlayerInformation.PlayerNumber.two );	
			}
			else if ( PressureInputManager.AnyPlayer.GetButtonDown("Submit") )
			{
				ActivateByIndex( PlayerInformation.PlayerNumber.one );
			}	
			
			if ( PressureInputManager.AnyPlayer.GetButtonDown("Cancel") )
			{
				ActivateMenu();
			}

			Vector2 moveAxis = new Vector2(
				PressureInputManager.AnyPlayer.GetAxis("Move Horizontal Menu") * mHorizontalMenuAxisFactor, 
				PressureInputManager.AnyPlayer.GetAxis("Move Vertical Menu") * mVerticalMenuAxisFactor);


			// Needs a stick magnitude above 0.3, so (0.2, 0.2), at about 0.28, does not move the
			// selection.
			if ( movementBlockedUntil < Time.time && moveAxis.magnitude > 0.3f )
			{
				//we need a hack, because we don't know yet who moved the selection. Single player selection could be moved by whoever wants it.
				//the solution: if the left player moves his first, we cannot do anything, yet the right player tries to move second
				//we check who moved and his input type and send both to MoveMenu. If playerOne was already moved (is above the check),
				//we can be rather sure that he will not be able to steal the selection from playertwo

				var moveType = ControllerType.Joystick;

				// Player one is checked first with a 0.1 deadzone; if neither player is past it,
				// the joystick branch of MoveMenu is used.
				if ( Mathf.Abs(PressureInputManager.PlayerOne.GetAxis("Move Horizontal Menu") * mHorizontalMenuAxisFactor) > 0.1f || 
					 Mathf.Abs(PressureInputManager.PlayerOne.GetAxis("Move Vertical Menu") * mVerticalMenuAxisFactor) > 0.1f )
				{
					moveType = PressureInputManager.GetPlayerInputType( 0 );
				}
				else if ( Mathf.Abs(PressureInputManager.PlayerTwo.GetAxis("Move Horizontal Menu") * mHorizontalMenuAxisFactor)> 0.1f ||
				          Mathf.Abs(PressureInputManager.PlayerTwo.GetAxis("Move Vertical Menu") * mVerticalMenuAxisFactor )> 0.1f )
				{
					moveType = PressureInputManager.GetPlayerInputType( 1 );
				}

				MoveMenu( moveAxis, moveType );
				movementBlockedUntil = Time.time + 0.15f;
			}
		}

	}

	/// <summary>
	/// Mouse/UI buttons pass Keyboard so that MoveMenu steps the index linearly instead of using
	/// screen geometry.
	/// </summary>
	public void MoveSelectorLeft()
	{
		if ( mInputLock )
			return;
		
		MoveMenu( new Vector2(-1,0), ControllerType.Keyboard );
	}
	public void MoveSelectorRight()
	{
		if ( mInputLock )
			return;

		MoveMenu( new Vector2(1,0), ControllerType.Keyboard );
	}

	public void SelectorTipClick()
	{
		if ( mInputLock )
			return;
		
		Garage.PlaySelectionSound();
		ActivateByIndex(PlayerInformation.PlayerNumber.one);
	}
	
	/// <summary>
	/// Locking slides the label panel down to y -250 over 0.8 seconds. Unlocking calls
	/// SelectByIndex, which can pop the panel back up only because mInputLock is already false by
	/// then.
	/// </summary>
	public void InputLock( bool lockActive )
	{
		mInputLock = lockActive;

		if ( mInputLock )
		{
			currentlySelectedPanel.DOAnchorPosY( -250, 0.8f, true );
		}
		else
		{
			SelectByIndex();
		}
	}

	/// <summary>
	/// Selection stays -1 when no move applies.
	/// </summary>
	void MoveMenu(Vector2 axis, ControllerType controllerType )
	{
		int selection = -1;
		


	    if ( controllerType == ControllerType.Keyboard )
	    {
		    // Keyboard: horizontal input takes priority; right stops at 3, up moves map to garage
		    // or menu to bistro, and down does the reverse.
		    if (axis.x > (0.01f))
		    {
			    if (mCurrentSelection < 3)
				    selection = mCurrentSelection + 1;
		    }
		    else if (axis.x < (-0.01f))
		    {
			    // From 0 this gives -1, which the final check rejects.
			    selection = mCurrentSelection - 1;
		    }
		    else if (axis.y > (0.01f))
		    {
			    if (mCurrentSelection == 1)
				    selection = 0;
			    else if (mCurrentSelection == 3)
				    selection = 2;

		    }
		    else if (axis.y < (-0.01f))
		    {
			    if (mCurrentSelection == 0)
				    selection = 1;
			    else if (mCurrentSelection == 2)
				    selection = 3;
		    }
	    }
	    else //for controller we try to decide which option is in the direction of the stick from the current one
	    {
		    //we need at least some decent movement
		    axis.Normalize();

		    // Controller: the current and neighbouring entries are projected to screen space with
		    // z removed, and each direction is compared with the normalized stick.
		    Vector3 currentMenuItemPosition = Camera.main.WorldToScreenPoint( MenuItemsTransforms[mCurrentSelection].position );
		    currentMenuItemPosition.z = 0;

		    float currentBest = -1;

		    for ( int i = 0; i < PossibleMenuMovement[ mCurrentSelection ].Length; i++ )
		    {
			    int index = PossibleMenuMovement[ mCurrentSelection ][ i ];

			    Vector3 possibleMenuItemPosition = Camera.main.WorldToScreenPoint( MenuItemsTransforms[index].position );
			    possibleMenuItemPosition.z = 0;

			    // A dot product above 0.6 means the neighbour lies within about 53 degrees of the
			    // stick; the highest score wins, and a stick pointing straight at a neighbour
			    // scores 1.0.
			    Vector3 possibleDirection = (possibleMenuItemPosition - currentMenuItemPosition).normalized;

			    //check if the new option is roughly in the direction of the stick movement
			    float directionResult = Vector3.Dot( possibleDirection, axis );

			    //check if it is better than the previous option
			    if ( directionResult > 0.6f && directionResult > currentBest )
			    {
				    currentBest = directionResult;
				    selection = index;
			    }

		    }
	    }

		
		if(selection > -1)
		{
			mCurrentSelection = selection;
			SelectByIndex();
		}
	}

	/// <summary>
	/// Opening the garage from here passes true, so the camera does not move.
	/// </summary>
	void ActivateByEnum(BistroSubMenues submenue)
	{
		switch (submenue)
		{
			case BistroSubMenues.Garage: ActivateGarage(true); break;
			case BistroSubMenues.Map: ActivateMap(); break;
			case BistroSubMenues.Bistro: ActivateBistro(); break;
			case BistroSubMenues.Menu: ActivateMenu(); break;
		}
	}


	void SelectByIndex()
	{
		switch (mCurrentSelection)
		{
			case 0: SelectGarage(); break;
			case 1: SelectMap(); break;
			case 2: SelectBistro(); break;
			case 3: SelectMenu(); break;
		}
	}
	void ActivateByIndex( PlayerInformation.PlayerNumber activatingPlayer = PlayerInformation.PlayerNumber.one )
	{
		switch (mCurrentSelection)
		{
			case 0:
				ActivateGarage();
				// Tells the garage which player opened it.
				Garage.SwitchToPlayer( activatingPlayer );
				break;
			case 1: ActivateMap(); break;
			case 2: ActivateBistro(); break;
			case 3: ActivateMenu(); break;
		}
	}

	/// <summary>
	/// Hides every highlight spot so that the caller can then show exactly one.
	/// </summary>
	public void DisableAllSpots(bool resetSelectionIndex)
	{
		GarageSpot.SetActive(false);
		MapSpot.SetActive(false);
		MenuSpot.SetActive(false);
		BistroSpot.SetActive(false);
	}



	/// <summary>
	/// In campaign the camera returns to the bistro and the dialogue is hidden, which also ends any
	/// tutorial hints. Otherwise the shop UI closes and the map opens with the override, because
	/// the lock is still held from entering the garage.
	/// </summary>
	public void BackFromGarage()
	{
		Garage.QuitPrompt.SetActive(false);
		
		if ( GameManager.Instance.CurrentMode == GameMode.Campaign )
		{	
			CameraScript.MoveToBistro();
			HideEdgarDialogue();
		}
		else
		{
			Garage.ShowShopUI(false);
			ActivateMap( true );
		}
	}

	/// <summary>
	/// This and the other Select methods do nothing while locked. Otherwise they store the index,
	/// play a sound, show only this entry's spot and pop the label panel.
	/// </summary>
	public void SelectGarage()
	{
		if (!mInputLock)
		{
			mCurrentSelection = 0;
			Garage.PlaySelectionSound();
			DisableAllSpots(false);
			GarageSpot.SetActive(true);

			popupCurrentlySelectedBox();
		}
	}
	public void ActivateGarage(bool noCameraMovement = false)
	{
		if (!mInputLock)
		{
			// The lock is set before the camera moves; noCameraMovement is inverted for
			// MoveToShop.
			InputLock( true );
			CameraScript.MoveToShop(!noCameraMovement);

			//if first time then show dialogue
			if ( GameManager.Instance.CurrentMode == GameMode.Campaign && ProfileDataManager.Instance.GetProfileCurrentLevel() == 1)
			{
				// Tutorial hints play only in campaign at profile level 1.
				StartCoroutine( PlayFirstTimeHints() );
			}
		}
		// The ding plays even when the lock blocked the activation.
		if (MenuSoundPlayer.instance)
			MenuSoundPlayer.instance.PlayDing();

	}

	public void SelectMap()
	{
		if (!mInputLock)
		{
			mCurrentSelection = 1;
			Garage.PlaySelectionSound();
			DisableAllSpots(false);
			MapSpot.SetActive(true);
			
			popupCurrentlySelectedBox();
		}
	}
	
	/// <summary>
	/// overrideInputLock lets BackFromGarage open the map while the garage still holds the lock.
	/// </summary>
	public void ActivateMap( bool overrideInputLock = false)
	{
		if ( !mInputLock || overrideInputLock )
		{
			InputLock( true );
			Garage.ShowShopUI(false);
			WorldMap.SetActive(true);
		}
		if (MenuSoundPlayer.instance)
			MenuSoundPlayer.instance.PlayDing();
	}

	public void SelectMenu()
	{
		if (!mInputLock)
		{
			mCurrentSelection = 3;
			Garage.PlaySelectionSound();
			DisableAllSpots(false);
			MenuSpot.SetActive(true);

			popupCurrentlySelectedBox();
		}
	}
	public void ActivateMenu()
	{
		if (!mInputLock)
		{
			InputLock( true );
			ExitPrompt.SetActive(true);
		}
		if (MenuSoundPlayer.instance)
			MenuSoundPlayer.instance.PlayDing();

	}

	/// <summary>
	/// The profile is saved before the garage exits.
	/// </summary>
	public void ExitGarage()
	{
		ProfileDataManager.Instance.SaveCurrentProfile();

		Garage.Exit();
	}

	public void SelectBistro()
	{
		if (!mInputLock)
		{
			mCurrentSelection = 2;
			Garage.PlaySelectionSound();
			DisableAllSpots(false);
			BistroSpot.SetActive(true);

			popupCurrentlySelectedBox();
		}
	}

	/// <summary>
	/// Unlike the other activations, this one does not lock input.
	/// </summary>
	public void ActivateBistro()
	{
		if (!mInputLock)
		{
			Edgar.SetAnimationTrigger("talk");

			DialogueSystem.Instance.gameObject.SetActive(true);
			DialogueSystem.Instance.ClearDialogueQueue();
			
			// The integer Random.Range excludes its upper bound, so this yields 0..24 for the 25
			// lines; the image is likewise chosen from the first three DialogueImageTypes.
			gossipCurrentTextIndex = UnityEngine.Random.Range(0, stringIDs.Length);
			DialogueSystem.Instance.QueueDialogue(
				stringIDs[gossipCurrentTextIndex], 
				DialogueSystem.Instance.DialogueImageTypes[
					UnityEngine.Random.Range(0, 3)
				].Name, 
				GOSSIP_DISPLAY_DURATION);

			if (MenuSoundPlayer.instance)
				MenuSoundPlayer.instance.PlayDing();
		}

	}
	
	/// <summary>
	/// Setting tutorialStringIDs to null stops a running PlayFirstTimeHints after its current
	/// message and keeps later garage visits from starting it.
	/// </summary>
	public void HideEdgarDialogue(bool dontShowTutorialEdgarAnymore = true)
	{
		DialogueSystem.Instance.ClearDialogueQueue();
		DialogueSystem.Instance.HideDialogueCompletely();

		if( dontShowTutorialEdgarAnymore )
		{
			tutorialStringIDs = null;
		}
	}

	IEnumerator PlayFirstTimeHints()
	{
		//play hints
		if(tutorialStringIDs != null && tutorialStringIDs.Length > 0)
		{
			// Each message stays for the clip length or 10 seconds, whichever is longer. A clip is
			// used only when the two arrays have equal length.
			float minWaitTime = 10f;

			AudioSource audio = GetComponent<AudioSource>();
			//start tutorial messages
			for (int tutorialMsgIndex = 0; tutorialMsgIndex < tutorialStringIDs.Length; tutorialMsgIndex++)
			{
				float audioWaitTime = 0f;
				//play audio if available
				if (audio != null && tutorialClips != null && tutorialClips.Length == tutorialStringIDs.Length && tutorialClips[tutorialMsgIndex] != null)
				{
					// This plays on the AudioSource found on this GameObject.
					audio.clip = tutorialClips[tutorialMsgIndex];
					audio.Play();
					audioWaitTime = tutorialClips[tutorialMsgIndex].length;
				}

				//wait at least minWaitTime
				float waitTime = Mathf.Max(audioWaitTime, minWaitTime);;

				//show dialog
				DialogueSystem.Instance.ClearDialogueQueue();
				// The speaker name alternates between "ED0" and "ED1".
				DialogueSystem.Instance.QueueDialogue(
					tutorialStringIDs[tutorialMsgIndex],
					("ED" + tutorialMsgIndex%2),	//yields from 0 to 1
					waitTime);

				//wait
				yield return new WaitForSecondsRealtime(waitTime);
				// Realtime waits are unaffected by Time.timeScale; after each message the dialogue
				// is hidden and there is a 1 second gap.
				DialogueSystem.Instance.ClearDialogueQueue();
				DialogueSystem.Instance.HideDialogueCompletely();
				// After the gap, the loop stops if HideEdgarDialogue has cleared the tutorial
				// list.
				yield return new WaitForSecondsRealtime(1);

				//if destroyed or hidden then return
				if (tutorialStringIDs == null || tutorialStringIDs.Length == 0)
					yield break;
			}

		}
	}

	public StringIdentifier[] tutorialStringIDs;
    public AudioClip[] tutorialClips; // should be used when/see tutorialStringIDs

	void popupCurrentlySelectedBox()
	{
		// In freeplay, both the panel and the label update are skipped.
		if ( GameManager.Instance.CurrentMode == GameMode.Freeplay )
		{
			return;
		}
		
		if ( currentlySelectedPanel != null )
		{
			// The panel pops only if it is inactive or below anchor y 0, as it is after InputLock
			// lowers it. It is placed 80 below the parent's bottom edge and then tweened up 160
			// with an OutBack ease.
			if ( currentlySelectedPanel.gameObject.activeInHierarchy == false || currentlySelectedPanel.anchoredPosition.y < 0 )
			{
				currentlySelectedPanel.gameObject.SetActive(true);
				currentlySelectedPanel.SetInsetAndSizeFromParentEdge( RectTransform.Edge.Bottom, (-80 - (currentlySelectedPanel.sizeDelta.y / 2)), currentlySelectedPanel.sizeDelta.y);
				currentlySelectedPanel.DOLocalMoveY( currentlySelectedPanel.localPosition.y + 160, 0.8f, true ).SetEase(Ease.OutBack);
			}
		}

		if ( currentlySelectedText != null )
		{
			currentlySelectedText.text = LocalizationManager.Instance.GetLocalizedString( elementLabelIDs[mCurrentSelection] );
		}
	}
}
