/*
 * Instantiates the settings panel once at startup, always from SettingsPanelPrefab_PC, under the
 * spawner's own parent, then wires it into the menus and removes the spawner.
 */
using UnityEngine;

public class SettingsPanelSpawner : MonoBehaviour {

    public RectTransform SettingsPanelPrefab_PC, SettingsPanelPrefab_XBoxOne, SettingsPanelPrefab_PS4, SettingsPanelPrefab_WiiU;

    public MainMenuInput MainMenuObject;

    public bool StartPanelInactive;
    public bool AssignSpawnerPosition;

    private void Start()
    {
        RectTransform spawnedPanel = (RectTransform)Instantiate(SettingsPanelPrefab_PC, Vector3.zero, Quaternion.identity);
        // Passing false keeps the prefab's local layout instead of its world position.
        spawnedPanel.SetParent(GetComponent<RectTransform>().parent, false);

        if (AssignSpawnerPosition)
        {
            RectTransform spawnPosition = gameObject.GetComponent<RectTransform>();
            if(spawnPosition != null)
            {
                spawnedPanel.anchoredPosition = spawnPosition.anchoredPosition;
            }
        }

        SubMenu sm = spawnedPanel.GetComponent<SubMenu>();
        if (MainMenuObject != null && sm != null)
        {
            sm.MainMenuObject = MainMenuObject;
            // Links both ways so the submenu and the main menu input can each reach the other.
            MainMenuObject.SettingsUI = sm;
        }

        

        if (GameMenuInput.instance != null)
        {
            GameMenuInput.instance.settingsPanel = spawnedPanel.gameObject;
        }

        if (StartPanelInactive)
        {
            spawnedPanel.gameObject.SetActive(false);
        }
        // The spawner destroys itself after one use, so this setup runs once.
        Destroy(gameObject);
    }
}
