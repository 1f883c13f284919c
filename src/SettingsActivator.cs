/*
 * Shows or hides a group of objects from a mode index: above 0 shows them and 0 or below hides
 * them. On enable it applies the stored SteeringMode.
 */
using UnityEngine;

public class SettingsActivator : MonoBehaviour {

    public GameObject[] ActivatedSettings;

    public void ActivateSettings(int index) {
        bool enabled = index > 0;

        for (int i = 0; i < ActivatedSettings.Length; i++) {
            if (enabled && ActivatedSettings[i].activeSelf) {
                continue;
            }

            ActivatedSettings[i].SetActive(enabled);
        }
    }

    void OnEnable() {
        ActivateSettings(SettingsData.sCurrentSettings.SteeringMode);
    }
}
