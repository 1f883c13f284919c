/*
 * Keeps a list of selectable input devices, the keyboard plus connected gamepads, in step with
 * Rewired's connect and disconnect events, and shows it as the setting's options. Whenever the
 * selection changes, OnSwitchInput is raised with that device's type and id. This happens on
 * startup, on stepping, and when the current entry disappears. Stepping also tells
 * StringToIconManager which device's icons to use.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.Events;

public class InputDeviceSetting : AbstractSetting
{
	[System.Serializable]
	public class SwitchInputEvent : UnityEvent<ControllerType, int> {}
	[SerializeField]
	public SwitchInputEvent OnSwitchInput;

	class ConnectedDevice
	{
		public ControllerType Type;
		public string Name;
		public int Id;
	}

	List<ConnectedDevice> mConnectedDevices = new List<ConnectedDevice>();


	void Awake()
	{
		// Subscriptions made here are removed in OnDestroy.
		ReInput.ControllerConnectedEvent += OnControllerConnected;
		ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;

		// add all already connected gamepads to the list
		GetAllConnectedDevices();
	}

	void OnDestroy()
	{
		ReInput.ControllerConnectedEvent -= OnControllerConnected;
		ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
	}


	void Start()
	{
		SetCurrentSetting(0);
		SetTextWrapper(Settings[mCurrentSetting]);
		// Assumes at least one device is in the list; the first entry is announced on start.
		OnSwitchInput.Invoke(mConnectedDevices[CurrentSetting].Type, mConnectedDevices[CurrentSetting].Id);
	}

	// called when a device is connected
	void OnControllerConnected(ControllerStatusChangedEventArgs args)
	{
		mConnectedDevices.Add(new ConnectedDevice
		{
			Type = args.controllerType,
			Name = args.name,
			Id = args.controllerId
		});

		UpdateSettingsGUI();
	}

	// called when device is disconnected
	void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
	{
		// Removes the most recently added entry that matches both name and id.
		for (var i = mConnectedDevices.Count - 1; i >= 0; i--)
		{
			if (mConnectedDevices[i].Name == args.name && mConnectedDevices[i].Id == args.controllerId)
			{
				mConnectedDevices.RemoveAt(i);
				break;
			}
		}

		UpdateSettingsGUI();
	}

    void UpdateSettingsGUI()
	{
		List<string> strings = new List<string>();

		for (var i = 0; i < mConnectedDevices.Count; i++)
			{
				if (mConnectedDevices[i].Type == ControllerType.Keyboard)
				{
					strings.Add(GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.Settings_MouseAndKeyboard));
				}
				else if (mConnectedDevices[i].Type == ControllerType.Joystick)
				{
					strings.Add(mConnectedDevices[i].Name);
				}
			}

		Settings = strings.ToArray();

		// After a removal the index may point past the end. It then falls back to the first entry,
		// and listeners are told about that device.
		if (mCurrentSetting >= Settings.Length)
		{
			SetCurrentSetting(0);
			OnSwitchInput.Invoke(mConnectedDevices[mCurrentSetting].Type, mConnectedDevices[mCurrentSetting].Id);
		}

		SetTextWrapper(Settings[mCurrentSetting]);

		OnSwitch.Invoke(mCurrentSetting);
	}

	public override void NextSetting()
	{
		base.NextSetting();
		GenericSingletonBehaviour<StringToIconManager>.Instance.SetCurrentOptionsKeyCategory(mConnectedDevices[CurrentSetting].Type, mConnectedDevices[CurrentSetting].Name);
		OnSwitchInput.Invoke(mConnectedDevices[CurrentSetting].Type, mConnectedDevices[CurrentSetting].Id);
	}

	public override void PreviousSetting()
	{
		base.PreviousSetting();
		GenericSingletonBehaviour<StringToIconManager>.Instance.SetCurrentOptionsKeyCategory(mConnectedDevices[CurrentSetting].Type, mConnectedDevices[CurrentSetting].Name);
		OnSwitchInput.Invoke(mConnectedDevices[CurrentSetting].Type, mConnectedDevices[CurrentSetting].Id);
	}

	void GetAllConnectedDevices()
	{
		mConnectedDevices.Clear();

		foreach (var device in ReInput.controllers.Controllers)
		{
			// The keyboard is listed whether or not it reports as connected; gamepads are listed
			// only when connected.
			if ((device.isConnected && device.type == ControllerType.Joystick) || device.type == ControllerType.Keyboard)
			{
				mConnectedDevices.Add(new ConnectedDevice
				{
					Type = device.type,
					Name = device.name,
					Id = device.id
				});
			}
		}

		UpdateSettingsGUI();
	}
}
