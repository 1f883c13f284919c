/*
 * Backs the controller section of a settings panel. It keeps which device is being edited, the two
 * players' stick layouts and steering modes, and saves them together with Rewired's maps.
 * SwitchInputDevice stores the current type and id in static fields, which ControllerSetting reads
 * through ControllerID; it then switches the panel's alternative view and redraws every binding
 * row. Restoring defaults, swapping stick layouts and rebinding all end by saving to PlayerPrefs
 * and asking PressureInputManager and KeyTipManager to refresh. A notice object locks menu input
 * while shown and is hidden again by Submit.
 */
using System.Collections.Generic;
using Rewired;
using Rewired.Data;
using UnityEngine;
using Debug = UnityEngine.Debug;

[RequireComponent(typeof(SettingsPanel))]
public class ControllerSettingFunctions : MonoBehaviour
{
	public GameObject NotEnoughDevicesInfo;
	public AbstractSetting InputTypeSetting;
    public AbstractSetting ControllerStickSetting;
    public SettingsActivator SteeringSettingsActivator;

    SettingsPanel mPanel;
    Stack<Controller> mControllerStack = new Stack<Controller>();

	/// <summary>
	/// Static and two slots long, one per player, shared by every instance. The index is the
	/// gamepad ControllerID, so only ids 0 and 1 have a layout.
	/// </summary>
	public static int[] PlayerStickSettings = new int[2];
	/// <summary>
	/// Both slots start at 1; LoadControllerSettings overwrites a slot only when its PlayerPrefs
	/// key exists.
	/// </summary>
	public static int[] PlayerSteeringModes = new int[2] { 1, 1 };
	/// <summary>
	/// Set only by SwitchInputDevice, together with the id below.
	/// </summary>
	static ControllerType mCurrentControllerType;
	static int mCurrentControllerId;

	public static int ControllerID
	{
		get
		{
			return mCurrentControllerId;
		}
	}

	/// <summary>
	/// Static so rebind rows can call it without an instance. It writes the four ints, then the
	/// Rewired maps through a UserDataStore_PlayerPrefs if the scene has one; without one, only the
	/// ints are stored.
	/// </summary>
	public static void SaveControllerSettings()
	{
		PlayerPrefs.SetInt("PlayerOneStickSetting", PlayerStickSettings[0]);
		PlayerPrefs.SetInt("PlayerTwoStickSetting", PlayerStickSettings[1]);
		PlayerPrefs.SetInt("PlayerOneSteeringMode", PlayerSteeringModes[0]);
		PlayerPrefs.SetInt("PlayerTwoSteeringMode", PlayerSteeringModes[1]);

		// save controller settings -> rewired
		var userDataStore = FindObjectOfType<UserDataStore_PlayerPrefs>();
		if (userDataStore != null)
		{
			userDataStore.Save();
		}
	}

	/// <summary>
	/// Only raises the flag on each ControllerSetting in the panel's groups; a running rebind
	/// coroutine sees it on its next frame and stops.
	/// </summary>
	public void AbortPolling()
	{
		for (int i = 0; i < mPanel.SettingGroups.Length; i++)
		{
			for (var j = 0; j < mPanel.SettingGroups[i].settings.Length; j++)
			{
				var setting = mPanel.SettingGroups[i].settings[j].gameObject.GetComponent<ControllerSetting>();
				if (setting != null)
				{
					setting.AbortInputPolling();
				}
			}
		}
	}

	/// <summary>
	/// Missing keys leave the static arrays as they are, which initially means 0 for stick layouts
	/// and 1 for steering modes.
	/// </summary>
	public void LoadControllerSettings()
	{
		// load stick configurations
		if (PlayerPrefs.HasKey("PlayerOneStickSetting"))
		{
			PlayerStickSettings[0] = PlayerPrefs.GetInt("PlayerOneStickSetting");
		}
		if (PlayerPrefs.HasKey("PlayerTwoStickSetting"))
		{
			PlayerStickSettings[1] = PlayerPrefs.GetInt("PlayerTwoStickSetting");
		}

		// load steering mode
		if (PlayerPrefs.HasKey("PlayerOneSteeringMode"))
		{
			PlayerSteeringModes[0] = PlayerPrefs.GetInt("PlayerOneSteeringMode");
		}
		if (PlayerPrefs.HasKey("PlayerTwoSteeringMode"))
		{
			PlayerSteeringModes[1] = PlayerPrefs.GetInt("PlayerTwoSteeringMode");
		}

		var foo = FindObjectOfType<UserDataStore_PlayerPrefs>();
		if (foo != null)
		{
			foo.Load();
		}
	}

	void Awake()
	{
		// mPanel must be set here because AbortPolling and SetGuiToInputType use it.
		mPanel = GetComponent<SettingsPanel>();
		LoadControllerSettings();
	}

	void Update()
	{
		if(NotEnoughDevicesInfo.activeSelf && PressureInputManager.AnyPlayer.GetButtonDown("Submit"))
		{
			HideNotEnoughDevicesInfo();
		}
	}

	/// <summary>
	/// Removes every joystick of the system player except the one with ControllerID and keeps them
	/// on mControllerStack for PopAllControllersToSysPlayer; the walk goes from the end of the
	/// list.
	/// </summary>
	void PushControllersToStackExceptOne(Controller c)
	{
		Player systemPlayer = ReInput.players.SystemPlayer;

		for (var i = systemPlayer.controllers.Joysticks.Count - 1; i >= 0; i--)
		{
			if (systemPlayer.controllers.Joysticks[i].id != ControllerID)
			{
				mControllerStack.Push(systemPlayer.controllers.Joysticks[i]);
				systemPlayer.controllers.RemoveController(systemPlayer.controllers.Joysticks[i]);
			}
		}
	}

	void PopAllControllersToSysPlayer()
	{
		Player systemPlayer = ReInput.players.SystemPlayer;

		while (mControllerStack.Count > 0)
		{
			systemPlayer.controllers.AddController(mControllerStack.Pop(), false);
		}
	}

	public void RestoreKeyboardDefaults()
	{
		RestoreDefaults(ControllerType.Keyboard);
	}

	public void RestoreGamepadDefaults()
	{
		RestoreDefaults(ControllerType.Joystick);
	}

	public void RestoreDefaults(ControllerType ctrlType)
	{
		Debug.Log("Restoring defaults for " + ctrlType + " " + ControllerID);
		
		Player systemPlayer = ReInput.players.SystemPlayer;

		// reset gamepads
		if (ctrlType == ControllerType.Joystick)
		{
			// store all other controllers
			var c = systemPlayer.controllers.GetController(ctrlType, ControllerID);
			// The other pads are taken from the system player before LoadDefaultMaps, so only the
			// selected gamepad gets its defaults, and they are put back afterwards.
			PushControllersToStackExceptOne(c);

			// load defaults
			systemPlayer.controllers.maps.LoadDefaultMaps(ctrlType);

			// re-add all removed controllers
			PopAllControllersToSysPlayer();

			// The stick slot is reset to 0 only for ids that fit the two-slot array.
			if (ControllerID >= 0 && ControllerID < PlayerStickSettings.Length)
			{
				PlayerStickSettings[ControllerID] = 0;
			}
		}
		// reset keyboard (must be done all together
		else if (ctrlType == ControllerType.Keyboard || ctrlType == ControllerType.Mouse)
		{
			// Keyboard and mouse maps are always reset together, since a keyboard row may be bound
			// to a mouse button.
			systemPlayer.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);
			systemPlayer.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
		}


		// update gui with new assignments
		UpdateAllControllSettings();

		SaveControllerSettings();

		PressureInputManager.UpdateInputKeyMaps();

		// Steering mode and the steering settings view go back to 0 for every ctrlType, including
		// types whose maps were not reset.
		SetSteeringMode(0);
		if (SteeringSettingsActivator != null)
		{
			SteeringSettingsActivator.ActivateSettings(0);
		}
	}

	/// <summary>
	/// Unlike the per-row version in ControllerSetting, this redraws rows of every controller type.
	/// For a gamepad it derives the stick setting from the first axis bound to Aim Horizontal: an
	/// element name containing "Right" gives 0, anything else gives 1.
	/// </summary>
	void UpdateAllControllSettings()
	{
		var settings = FindObjectsOfType<ControllerSetting>();
		foreach (var setting in settings)
		{
			setting.UpdateBindingText();
		}

		// update stick config gui
		if (mCurrentControllerType == ControllerType.Joystick)
		{
			Player player = ReInput.players.SystemPlayer;
			Controller controller = ReInput.controllers.GetController(mCurrentControllerType, ControllerID);

			// get movement stick mapping
			ActionElementMap aem = player.controllers.maps.GetFirstAxisMapWithAction(controller, "Aim Horizontal");

			if (aem != null)
			{
				ControllerStickSetting.CurrentSetting = aem.elementIdentifierName.Contains("Right") ? 0 : 1;
			}
		}

		GenericSingletonBehaviour<KeyTipManager>.Instance.UpdateDynamicKeys();
	}

	/// <summary>
	/// Custom leaves the panel as it is; Joystick selects alternative panel 0, and every other type
	/// selects 1.
	/// </summary>
	private void SetGuiToInputType(ControllerType type)
	{
		if (type == ControllerType.Custom)
		{
            return;
		}

		// set alternative panel to display correct gamepad or keyboard button
        int index = type == ControllerType.Joystick ? 0 : 1;
		mPanel.SwitchToAlternativePanel(index);
	}

	/// <summary>
	/// Its parameters match InputDeviceSetting.SwitchInputEvent. The id is stored before the rows
	/// redraw, because they read it through ControllerID.
	/// </summary>
	public void SwitchInputDevice(ControllerType controllerType, int id)
	{
		mCurrentControllerType = controllerType;
		mCurrentControllerId = id;

		SetGuiToInputType(controllerType);

		UpdateAllControllSettings();
	}

	/// <summary>
	/// True when the player has at least one joystick or a mouse.
	/// </summary>
	bool PlayerHasDeviceAssigned(int playerID)
	{
		Player player = ReInput.players.GetPlayer(playerID);

		return player.controllers.Joysticks.Count > 0 || player.controllers.hasMouse;
	}

	/// <summary>
	/// A newly connected joystick is added to the system player only when the system player has no
	/// joystick yet.
	/// </summary>
	private void ControllerConnectedEvent(ControllerStatusChangedEventArgs args)
	{
		Debug.Log("Controller connected: " + args.name );

		if (ReInput.players.SystemPlayer.controllers.Joysticks.Count == 0 &&
		    args.controllerType == ControllerType.Joystick)
		{
			// add to sysplayer
			ReInput.players.SystemPlayer.controllers.AddController(
				ReInput.controllers.GetJoystick(args.controllerId), false);
		}
	}

	/// <summary>
	/// Swaps the move and aim stick elements between layouts. The lookups use the first axis maps
	/// found for the selected gamepad, and the result is written to that gamepad's map. Example: stored layout
	/// 0 and index 1 exchange the move and aim elements; the same index as stored keeps them as
	/// they are.
	/// </summary>
	public void SetControllerStickConfiguration(int index)
	{
		Player player = ReInput.players.SystemPlayer;

		// only configure sticks for the first two controllers returned by rewired
		// the player can chose between two sticks as move / aim
		if (ControllerID < 0 || ControllerID > 1)
		{
			return;
		}

		// get ids for move/action stick
		int moveHorActionID = ReInput.mapping.GetActionId("Move Horizontal");
		int moveVertActionID = ReInput.mapping.GetActionId("Move Vertical");
		int aimHorActionID = ReInput.mapping.GetActionId("Aim Horizontal");
		int aimVertActionID = ReInput.mapping.GetActionId("Aim Vertical");

		// get maps, which define which axis is mapped to an action
		Controller controller = ReInput.controllers.GetController(ControllerType.Joystick, ControllerID);
		// All four current elements are read before any map is changed; reading after the first
		// replacement would see already swapped values.
		ActionElementMap moveHorMap = player.controllers.maps.GetFirstAxisMapWithAction(controller, moveHorActionID);
		ActionElementMap moveVertMap = player.controllers.maps.GetFirstAxisMapWithAction(controller, moveVertActionID);
		ActionElementMap aimHorMap = player.controllers.maps.GetFirstAxisMapWithAction(controller, aimHorActionID);
		ActionElementMap aimVertMap = player.controllers.maps.GetFirstAxisMapWithAction(controller, aimVertActionID);

		ElementAssignment newMoveHor = new ElementAssignment();
		ElementAssignment newMoveVert = new ElementAssignment();
		ElementAssignment newAimHor = new ElementAssignment();
		ElementAssignment newAimVert = new ElementAssignment();

		if (index == 0)
		{
			// Each assignment carries the existing map id, so ReplaceElementMap updates that
			// entry. Worked case: stored layout 1 and index 0 give Move Horizontal the element now
			// on Aim Horizontal, and the other three swap likewise.
			newMoveHor = new ElementAssignment(PlayerStickSettings[ControllerID] == 0 ? moveHorMap.elementIdentifierId : aimHorMap.elementIdentifierId, moveHorActionID, false, moveHorMap.id);
			newMoveVert = new ElementAssignment(PlayerStickSettings[ControllerID] == 0 ? moveVertMap.elementIdentifierId : aimVertMap.elementIdentifierId, moveVertActionID, false, moveVertMap.id);
			newAimHor = new ElementAssignment(PlayerStickSettings[ControllerID] == 0 ? aimHorMap.elementIdentifierId : moveHorMap.elementIdentifierId, aimHorActionID, false, aimHorMap.id);
			newAimVert = new ElementAssignment(PlayerStickSettings[ControllerID] == 0 ? aimVertMap.elementIdentifierId : moveVertMap.elementIdentifierId, aimVertActionID, false, aimVertMap.id);
		}
		else if (index == 1)
		{
			newMoveHor = new ElementAssignment(PlayerStickSettings[ControllerID] == 1 ? moveHorMap.elementIdentifierId : aimHorMap.elementIdentifierId, moveHorActionID, false, moveHorMap.id);
			newMoveVert = new ElementAssignment(PlayerStickSettings[ControllerID] == 1 ? moveVertMap.elementIdentifierId : aimVertMap.elementIdentifierId, moveVertActionID, false, moveVertMap.id);
			newAimHor = new ElementAssignment(PlayerStickSettings[ControllerID] == 1 ? aimHorMap.elementIdentifierId : moveHorMap.elementIdentifierId, aimHorActionID, false, aimHorMap.id);
			newAimVert = new ElementAssignment(PlayerStickSettings[ControllerID] == 1 ? aimVertMap.elementIdentifierId : moveVertMap.elementIdentifierId, aimVertActionID, false, aimVertMap.id);
		}
		else
		{
			Debug.LogError("SetControllerStickConfiguration: invalid index parameter!");
			return;
		}

		var gamepadMap = player.controllers.maps.GetMap(ControllerType.Joystick, ControllerID, 0, 0);

		// set the new assignments for stick configuration
		gamepadMap.ReplaceElementMap(newMoveHor);
		gamepadMap.ReplaceElementMap(newMoveVert);
		gamepadMap.ReplaceElementMap(newAimHor);
		gamepadMap.ReplaceElementMap(newAimVert);

		// save actual configuration
		PlayerStickSettings[ControllerID] = index;
		SaveControllerSettings();

		PressureInputManager.UpdateInputKeyMaps();

		GenericSingletonBehaviour<KeyTipManager>.Instance.UpdateDynamicKeys();
	}

	public void SetSteeringMode(int index)
	{
        // Any index of 0 or less gives 0, and anything greater gives 1; for example -1 gives 0 and
        // 2 gives 1.
        SettingsData.sCurrentSettings.SteeringMode = index <= 0 ? 0 : 1;
    }

	/// <summary>
	/// Index 0 turns vibration on for the player slot matching ControllerID (0 or 1); other ids
	/// change nothing. Turning it on also shakes that controller once.
	/// </summary>
	public void SetControllerVibration(int index)
	{
		if (ControllerID == 0)
		{
			SettingsData.sCurrentSettings.VibrationOne = index == 0;

			if (SettingsData.sCurrentSettings.VibrationOne)
			{
				PressureInputManager.ShakeController(ControllerID, 0.2f, 0.5f, 0.5f);
			}
		}
		else if (ControllerID == 1)
		{
			SettingsData.sCurrentSettings.VibrationTwo = index == 0;

			if (SettingsData.sCurrentSettings.VibrationTwo)
			{
				PressureInputManager.ShakeController(ControllerID, 0.2f, 0.5f, 0.5f);
			}
		}

	}

	/// <summary>
	/// Showing locks menu input globally. Update dismisses the notice on Submit through
	/// HideNotEnoughDevicesInfo, which unlocks input again.
	/// </summary>
	public void ShowNotEnoughDevicesInfo()
	{
		MainMenuInput.inputLocked = true;
		NotEnoughDevicesInfo.SetActive(true);
	}

	public void HideNotEnoughDevicesInfo()
	{
		MainMenuInput.inputLocked = false;
		NotEnoughDevicesInfo.SetActive(false);
	}
}
