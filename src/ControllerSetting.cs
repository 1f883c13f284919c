/*
 * Lets a settings row rebind one Rewired action, for one axis pole, on the current gamepad or on
 * keyboard and mouse. Activate starts a coroutine that locks the menu and the panel. It then polls
 * the system player's controllers each frame until a usable element is pressed or an abort
 * arrives, and writes the new element map through TryToRebindKey. Before writing, it deletes this
 * action's binding on the paired keyboard or mouse map and any other binding on the same key or
 * element. Afterwards every row of the same controller type redraws its label, and the locks are
 * released after a short real-time wait.
 */
using System.Collections;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class ControllerSetting : AbstractSetting
{
	/// <summary>
	/// Rewired action this row edits. It is looked up by name in each map and turned into an action
	/// id only when an assignment is built.
	/// </summary>
	public string ActionName;
	/// <summary>
	/// Only element maps whose axis contribution equals this pole count as this row's binding, so
	/// the positive and negative halves of one axis can be separate rows.
	/// </summary>
	public Pole AxisContribution;
	/// <summary>
	/// Joystick rows use the map of ControllerSettingFunctions.ControllerID; Keyboard rows also
	/// read and write the mouse map.
	/// </summary>
	public ControllerType ControllerType;
	public GameObject RebindingIndication;
	public Text ButtonDescription;
	public TextMeshProUGUI ButtonDescriptionTMP;
	public SettingsPanel ParentPanel;

	/// <summary>
	/// Set by AbortInputPolling and read once per frame by WaitForInput; cleared when the coroutine
	/// starts and again when it is consumed.
	/// </summary>
	private bool mAbortPolling;


	public override void Activate()
	{
		// WaitForInput sets MainMenuInput.inputLocked itself, so a second Activate while a rebind
		// is running does nothing.
		if (ParentPanel != null && !MainMenuInput.inputLocked)
		{
			StartCoroutine(WaitForInput());
		}
	}

	/// <summary>
	/// Labels are refreshed on enable as well, because UpdateAllControllSettings reaches only rows
	/// found by FindObjectsOfType, which skips inactive objects.
	/// </summary>
	void OnEnable()
	{
		UpdateBindingText();
	}

	public void AbortInputPolling()
	{
		mAbortPolling = true;
	}

	private IEnumerator WaitForInput()
	{
		mAbortPolling = false;
		ParentPanel.LockInput(true);

		Player player = ReInput.players.SystemPlayer;

		if (RebindingIndication != null)
		{
			RebindingIndication.SetActive(true);
		}

		MainMenuInput.inputLocked = true;

		// Category 0 and layout 0 are passed directly. When several entries match the action and
		// pole, the loop keeps the last one.
		ControllerMap map = player.controllers.maps.GetMap(ControllerType,
			ControllerSettingFunctions.ControllerID, 0, 0);

		// aem stays null when the action has no binding for this pole, and TryToRebindKey then
		// asks for a new element map with id -1.
		ActionElementMap aem = null;
		foreach (var v in map.GetElementMapsWithAction(ActionName))
		{
			if (v.axisContribution == AxisContribution)
			{
				aem = v;
			}
		}

		while (true)
		{
			// Yielding before the first poll means nothing is read in the frame in which Activate
			// ran.
			yield return null;

			// An abort leaves the loop without changing any binding, but the labels are still
			// refreshed and the locks released below.
			if (PressureInputManager.AnyPlayer.GetButtonDown("Abort") || mAbortPolling)
			{
				mAbortPolling = false;
				break;
			}

			var ctrlID = ControllerSettingFunctions.ControllerID;

			var pollInfo = player.controllers.polling.PollControllerForFirstElementDown(ControllerType, ctrlID);
			var mousePollInfo = player.controllers.polling.PollControllerForFirstButtonDown(ControllerType.Mouse,
				ReInput.players.SystemPlayer.controllers.Mouse.id);

			var type = ControllerType;
			// A keyboard row also accepts a mouse button. When no key and no controller was
			// reported but the mouse has a button down, the mouse result, type and map are used
			// instead. aem is replaced by the mouse map's entry for this action and pole if there
			// is one.
			if (type == ControllerType.Keyboard && pollInfo.keyboardKey == KeyCode.None &&
			    pollInfo.controllerId < 0 && mousePollInfo.controllerId > -1)
			{
				pollInfo = mousePollInfo;
				type = ControllerType.Mouse;
				map = player.controllers.maps.GetFirstMapInCategory(type, player.controllers.Mouse.id);
				foreach (var v in map.GetElementMapsWithAction(ActionName))
				{
					if (v.axisContribution == AxisContribution)
					{
						aem = v;
					}
				}
			}

			// A press that TryToRebindKey refuses, such as a stick element, keeps the loop
			// polling.
			if (TryToRebindKey(pollInfo, ref aem, type, ref map))
			{
				Debug.Log("rebinding successful");
				ControllerSettingFunctions.SaveControllerSettings();

				// wait for a frame to ensure that the key from the last TryToRebindKey call is released
				yield return null;

				break;
			}
		}
		
		UpdateAllControllSettings();

		// Unscaled wait, so it also elapses while time scale is zero; only after it is menu input
		// allowed again.
		yield return new WaitForSecondsRealtime(0.1f);

		MainMenuInput.inputLocked = false;
		ParentPanel.LockInput(false);

		RebindingIndication.SetActive(false);

	}

	/// <summary>
	/// Given the keyboard map, deletes this action's entries for AxisContribution from the mouse
	/// map, and the other way round; for a joystick map nothing is deleted. The parameter hides the
	/// field of the same name.
	/// </summary>
	private void RemoveActionElementWithName(ControllerMap map, string ActionName)
	{
		Player player = ReInput.players.SystemPlayer;

		ControllerMap otherMap = null;
		if (map.controllerType == ControllerType.Keyboard)
		{
			otherMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Mouse,
				player.controllers.Mouse.id);
		}
		else if (map.controllerType == ControllerType.Mouse)
		{
			otherMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Keyboard,
				player.controllers.Keyboard.id);
		}

		if (otherMap != null)
		{
			ActionElementMap[] aem = otherMap.GetElementMapsWithAction(ActionName);

			foreach (var a in aem)
			{
				if (a.axisContribution == AxisContribution)
				{
					otherMap.DeleteElementMap(a.id);
				}
			}
		}
	}

	/// <summary>
	/// Returns true only after a binding has been written. Joystick and mouse presses need an
	/// element index other than -1; keyboard presses need a key.
	/// </summary>
	private bool TryToRebindKey(ControllerPollingInfo poll, ref ActionElementMap aem, ControllerType type, ref ControllerMap map)
	{
		// if keyboard or controller button was pressed
		if ((poll.controllerType == ControllerType.Keyboard && poll.keyboardKey != KeyCode.None)
		    || (poll.controllerType == ControllerType.Joystick && poll.elementIndex != -1)
		    || (poll.controllerType == ControllerType.Mouse && poll.elementIndex != -1))
		{
			// Elements whose identifier name contains "Stick" are refused, so sticks can't be
			// bound through this row.
			if (!poll.elementIdentifierName.Contains("Stick"))
			{
				// The assignment always uses AxisRange.Positive and no modifier keys. It carries
				// aem's id so the existing entry is replaced in place, or -1 to create one.
				var elementIdentifierId = poll.elementIdentifierId;
				var keyboardKeyCode = poll.keyboardKey;

				//naechste bindung aufbauen
				var ea = new ElementAssignment(type, poll.elementType,
					elementIdentifierId, AxisRange.Positive, keyboardKeyCode,
					ModifierKeyFlags.None, ActionNameToId(ActionName), AxisContribution,
					false, aem == null ? -1 : aem.id);

				// Any binding of this action on the other keyboard/mouse map is deleted, so the
				// action is never bound on both at once.
				RemoveActionElementWithName(map, ActionName);

				// make sure, that an assignment isn't already present
				RemoveBindings(elementIdentifierId, (KeyboardKeyCode)keyboardKeyCode);

				//bindung auf action map setzen
				map.ReplaceOrCreateElementMap(ea);
				PressureInputManager.UpdateInputKeyMaps();

				return true;
			}
		}

		return false;
	}

	private int ActionNameToId(string actionName)
	{
		return ReInput.mapping.GetActionId(actionName);
	}

	/// <summary>
	/// Shows the element name of this row's binding, or an empty label when none is found. For
	/// keyboard rows the mouse map is a fallback, and that lookup takes the first entry for the
	/// action without checking AxisContribution. For other controller types map stays null and the
	/// label is left unchanged.
	/// </summary>
	public void UpdateBindingText()
	{
		Player player = ReInput.players.SystemPlayer;
		ControllerMap map = null;
		ControllerMap mouseMap = null;

		if (ControllerType == ControllerType.Joystick)
		{
			map = player.controllers.maps.GetFirstMapInCategory(ControllerType,
				ControllerSettingFunctions.ControllerID);
		}
		else if (ControllerType == ControllerType.Keyboard)
		{
			map = player.controllers.maps.GetFirstMapInCategory(ControllerType,
				player.controllers.Keyboard.id);

			mouseMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Mouse,
				player.controllers.Mouse.id);
		}


		if (map != null)
		{
			ActionElementMap aem = null;

			ActionElementMap[] maps = map.GetElementMapsWithAction(ActionName);
			if (maps != null)
			{
				foreach (var v in maps)
				{
					if (v.axisContribution == AxisContribution)
					{
						aem = v;
					}
				}
			}

			// if aem null, try to find in mouse map
			if (aem == null && mouseMap != null)
			{
				aem = mouseMap.GetFirstElementMapWithAction(ActionName);
			}

			if (aem != null)
			{
				SetButtonDescriptionTextWrapper(aem.elementIdentifierName);
			}
			else
			{
				SetButtonDescriptionTextWrapper(string.Empty);
			}
		}
	}

	/// <summary>
	/// Writes the raw name to the legacy Text and an icon-tag translation to the TextMeshPro label;
	/// both are filled when both are assigned.
	/// </summary>
	public void SetButtonDescriptionTextWrapper(string text)
	{
		if (ButtonDescription)
		{
			ButtonDescription.text = text;
		}

		if (ButtonDescriptionTMP)
		{
			ButtonDescriptionTMP.text = GenericSingletonBehaviour<StringToIconManager>.Instance
				.TranslateRewiredToIconTag(text);
		}

		if (!ButtonDescription && !ButtonDescriptionTMP)
		{
			Debug.LogError("Neither ButtonDescription nor ButtonDescriptionTMP are set");
		}
	}

	/// <summary>
	/// Prefers the legacy Text, so with both set the raw name is returned, while a TMP-only row
	/// returns the translated text.
	/// </summary>
	public string GetButtonDescriptionTextWrapper()
	{
		if (ButtonDescription)
		{
			return ButtonDescription.text;
		}

		if (ButtonDescriptionTMP)
		{
			return ButtonDescriptionTMP.text;
		}

		Debug.LogError("Nether ButtonDescription nor ButtonDescriptionTMP are set");
		return string.Empty;
	}

	/// <summary>
	/// Only rows of the same ControllerType are redrawn, since RemoveBindings may have cleared
	/// bindings that other rows of that type display.
	/// </summary>
	void UpdateAllControllSettings()
	{
		var settings = FindObjectsOfType<ControllerSetting>();
		foreach (var setting in settings)
		{
			if (setting.ControllerType == ControllerType)
				setting.UpdateBindingText();
		}

		GenericSingletonBehaviour<KeyTipManager>.Instance.UpdateDynamicKeys();
	}

	/// <summary>
	/// Only actions marked user-assignable are deleted, so fixed bindings stay. A joystick entry is
	/// matched by element id alone.
	/// </summary>
	void RemoveBindings(int elementId, KeyboardKeyCode key)
	{
		if (ControllerType == ControllerType.Joystick)
		{
			var map = ReInput.players.SystemPlayer.controllers.maps.GetFirstMapInCategory(
				ControllerType, ControllerSettingFunctions.ControllerID);

			var aems = map.GetElementMaps();
			for (var i = aems.Length - 1; i >= 0; i--)
			{
				var action = ReInput.mapping.GetAction(aems[i].actionId);
				if (aems[i].elementIdentifierId == elementId && action.userAssignable)
				{
					Debug.Log("Delete element map: " + aems[i].elementIdentifierName);
					map.DeleteElementMap(aems[i].id);
				}
			}
		}
		else
		{
			var map = ReInput.players.SystemPlayer.controllers.maps.GetFirstMapInCategory(
				ControllerType.Keyboard, ReInput.players.SystemPlayer.controllers.Keyboard.id);
			var mouseMap = ReInput.players.SystemPlayer.controllers.maps.GetFirstMapInCategory(
				ControllerType.Mouse, ReInput.players.SystemPlayer.controllers.Mouse.id);

			var aems = map.GetElementMaps();
			for (var i = aems.Length - 1; i >= 0; i--)
			{
				var action = ReInput.mapping.GetAction(aems[i].actionId);
				// Keyboard entries are matched by key code and mouse entries by element ID. Mouse
				// entries are only cleared when no keyboard key was pressed.
				if (aems[i].keyboardKeyCode == key && action.userAssignable)
				{
					map.DeleteElementMap(aems[i].id);
				}
			}

			aems = mouseMap.GetElementMaps();
			for (var i = aems.Length - 1; i >= 0; i--)
			{
				var action = ReInput.mapping.GetAction(aems[i].actionId);
				if (key == KeyboardKeyCode.None && aems[i].elementIdentifierId == elementId && action.userAssignable)
				{
					mouseMap.DeleteElementMap(aems[i].id);
				}
			}
		}
	}
}
