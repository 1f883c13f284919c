/*
 * Fills the inherited Settings list with a label for each resolution the screen reports and
 * selects the entry matching the current screen size. UpdateSettingData copies the selected entry
 * into the shared SettingsData, and SetMaximumResolution jumps to the last entry.
 */
using UnityEngine;

public class ResolutionSetting : AbstractSetting {

    void OnEnable() {
        RefreshResolutionData();
        UpdateSettingData();
    }

    //Called on enable; if video settings are changed in session, you need to manually call this
    public void RefreshResolutionData() {
        if (Screen.resolutions.Length == 0) {
            return;
        }

        Settings = new string[Screen.resolutions.Length];
        for (int i = 0; i < Screen.resolutions.Length; i++) {
            // Drops everything from '@' on and trims trailing spaces, so the label keeps only the
            // size part.
            Settings[i] = Screen.resolutions[i].ToString().Split('@')[0];
            Settings[i] = Settings[i].TrimEnd(' ');
            // If several entries share the screen's size, the last one wins because the loop does
            // not stop at a match.
            if (Screen.height == Screen.resolutions[i].height && Screen.width == Screen.resolutions[i].width) {
                mCurrentSetting = i;
            }
        }

        // Keeps the index valid when a value left over from a longer earlier list exceeds the new
        // length.
        if (mCurrentSetting >= Screen.resolutions.Length) {
            mCurrentSetting = Screen.resolutions.Length - 1;
        }

        SetTextWrapper(Settings[mCurrentSetting]);
        Debug.Log("Current Resolution Setting: " + Settings[mCurrentSetting]);
    }

    public void SetMaximumResolution() {
        mCurrentSetting = Settings.Length - 1;
        SetTextWrapper(Settings[mCurrentSetting]);
        UpdateSettingData();
        Debug.Log("Current Resolution Setting: " + Settings[mCurrentSetting]);
    }

    public override void UpdateSettingData() {
        // Leaves the stored resolution unchanged when the screen reports no resolutions.
        if (Screen.resolutions.Length == 0) {
            return;
        }
        SettingsData.sCurrentSettings.Resolution = Screen.resolutions[mCurrentSetting];
    }

    public override void Activate() {
    }

    //Bypasses normal constraints of data type. Sets the setting display to the passed text
    public void DisplayText(string text) {
        SetTextWrapper(text);
    }
}
