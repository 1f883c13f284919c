/*
 * Offers one numbered, localized entry per display, preselects the one stored under the
 * UnitySelectMonitor PlayerPrefs key, and writes the chosen index to SettingsData.
 */
using UnityEngine;

public class DisplaySetting : AbstractSetting
{
	private void OnEnable()
	{
		RefreshDisplayData();
		UpdateSettingData();
	}

	void RefreshDisplayData()
	{
		Settings = new string[UnityEngine.Display.displays.Length];

		for (int i = 0; i < UnityEngine.Display.displays.Length; i++)
		{
			Settings[i] = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.Settings_Display) + " " + (i + 1);

			// A missing key reads as 0, so the first display is selected.
			if (PlayerPrefs.GetInt("UnitySelectMonitor") == i)
			{
				mCurrentSetting = i;
			}
		}

		// With no displays the row hides itself before any label is indexed.
		if (Settings.Length == 0)
		{
			gameObject.SetActive(false);
			return;
		}

		SetTextWrapper(Settings[mCurrentSetting]);
		Debug.Log("Current Display Setting: " + Settings[mCurrentSetting]);
	}

	public override void UpdateSettingData()
	{
		SettingsData.sCurrentSettings.Display = mCurrentSetting;
	}

	public override void Activate()
	{

	}

	public void DisplayText(string text)
	{
		SetTextWrapper(text);
	}
}
