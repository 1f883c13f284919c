/*
 * Base for a menu option that cycles through a list of labels. Start localizes the labels and
 * shows the current one. NextSetting and PreviousSetting wrap the index, redraw the label, call
 * the UpdateSettingData hook and raise OnSwitch. They then hold a short lock through
 * SelectionDelay, so repeated input is ignored until it ends. Subclasses override the empty
 * virtual hooks to apply the chosen value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System;
using TMPro;

public class AbstractSetting : MonoBehaviour
{
	[System.Serializable]
	public class SwitchEvent : UnityEvent<int>
	{

	}

	public bool PCOnlySetting;

	[SerializeField]
	public SwitchEvent OnSwitch;

	public Text Display;
	public Transform Background;

	public TextMeshProUGUI DisplayTMP;

	public string[] Settings;

    public StringIdentifier[] SettingIds;

	public bool DisableWarnings;

	public bool ReverseSelectionOrder;

	/// <summary>
	/// Stored index into Settings, kept in stored order; CurrentSetting translates it when
	/// ReverseSelectionOrder is set.
	/// </summary>
	protected int mCurrentSetting;
	/// <summary>
	/// While true, NextSetting and PreviousSetting ignore input; SelectionDelay sets it and clears
	/// it after mSelectionDelayTime seconds.
	/// </summary>
	protected bool mLock = false;
	protected float mSelectionDelayTime = 0.2f;
	private void Start ()
	{
        initializeLocalizedText();
		// The range check stops an index set before Start, or an empty Settings array, from
		// reading past the array; nothing is shown then.
		if (mCurrentSetting < Settings.Length && mCurrentSetting >= 0)
		{
			SetTextWrapper(Settings[mCurrentSetting]);
		}
	}

	public void initializeLocalizedText() {
        for (int i = 0; i < Settings.Length; i++) {
            // Entries past the end of SettingIds, or with an INVALID id, keep their inspector
            // text; localized strings replace the array contents in place.
            if (SettingIds.Length > i && SettingIds[i] != StringIdentifier.INVALID) {
                this.Settings[i] = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(SettingIds[i]);
            }
            
        }
    }

    public void SetTextWrapper(string text)
    {
        if (Display)
            Display.text = text;
        // Both targets are written when both are set, but only the TMP text goes through the icon
        // translation, so GetTextWrapper returns translated text only when Display is missing.
        if (DisplayTMP)
            DisplayTMP.text = GenericSingletonBehaviour<StringToIconManager>.Instance.TranslateRewiredToIconTag(text);
        
        if (!Display && !DisplayTMP)
            Debug.LogError("Neither Display nor DisplayTMP are set");
    }

    public string GetTextWrapper()
    {
        if (Display)
            return Display.text;
        else if (DisplayTMP)
            return DisplayTMP.text;
        Debug.LogError("Neither Display nor DisplayTMP are set");
        return String.Empty;
    }

    public int CurrentSetting
	{
		get
		{
			// Reversed order is applied to both reads and writes.
			if (ReverseSelectionOrder)
				return Settings.Length - mCurrentSetting - 1;
			else
				return mCurrentSetting;
		}
		set
		{
			if (value >= 0 && value < Settings.Length)
			{
				// Example with 4 settings and reversal on: setting 1 stores index 2, and the
				// getter returns 4 - 2 - 1 = 1. Out-of-range values are ignored without error, and
				// OnSwitch is not raised here.
				mCurrentSetting = ReverseSelectionOrder ? Settings.Length - value - 1 : value;
				SetTextWrapper(Settings[mCurrentSetting]);
				UpdateSettingData();
			}
		}
	}
	public virtual void NextSetting()
	{
		if (Settings.Length < 1)
			return;
		if (!mLock)
		{
			// Wraps around: with 3 settings, index 2 goes to 0.
			mCurrentSetting++;
			if (mCurrentSetting >= Settings.Length)
			{
				mCurrentSetting = 0;
			}
			SetTextWrapper(Settings[mCurrentSetting]);

			UpdateSettingData();

			// OnSwitch receives the stored index, not the CurrentSetting value.
			OnSwitch.Invoke(mCurrentSetting);
			StartCoroutine(SelectionDelay());

			if (MenuSoundPlayer.instance)
				MenuSoundPlayer.instance.PlaySelectHorizontal();
		}
	}

	public virtual void PreviousSetting()
	{
		if (Settings.Length < 1)
			return;
		if (!mLock)
		{
			mCurrentSetting--;
			// Wraps around: index 0 goes to the last entry.
			if (mCurrentSetting < 0f)
			{
				mCurrentSetting = Settings.Length - 1;
			}
			SetTextWrapper(Settings[mCurrentSetting]);

			UpdateSettingData();

			OnSwitch.Invoke(mCurrentSetting);
			StartCoroutine(SelectionDelay());

			if (MenuSoundPlayer.instance)
				MenuSoundPlayer.instance.PlaySelectHorizontal();
		}
	}

	public void SetCurrentSetting(int index)
	{
		// Unlike the CurrentSetting setter, this takes a stored index, ignores
		// ReverseSelectionOrder and throws on out-of-range input; it does not raise OnSwitch.
		if (index >= 0 && index < Settings.Length)
		{
			mCurrentSetting = index;
			SetTextWrapper(Settings[mCurrentSetting]);

			UpdateSettingData();
		}
		else
			throw new System.Exception("AbstractSetting.SetCurrentSetting: index out of range!");
	}

	public virtual void Activate()
	{

	}

	public virtual void Select(bool selected)
	{

	}

	protected IEnumerator SelectionDelay()
	{
		mLock = true;

		// realtimeSinceStartup is not scaled by Time.timeScale, so the lock still expires while
		// the game is paused.
		float startTime = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup - startTime < mSelectionDelayTime)
		{
			yield return null;
		}

		mLock = false;
	}

	public virtual void UpdateSettingData()
	{

	}

	/// <summary>
	/// Clears the lock at once; a SelectionDelay that is still running sets it false again when it
	/// finishes.
	/// </summary>
	public void ReleaseLock()
	{
		mLock = false;
	}
}
