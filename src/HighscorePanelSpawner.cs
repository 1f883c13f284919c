/*
 * Creates the highscore panel once at startup as a sibling of this object, hooks its close event
 * to any main menu found, then removes the spawner itself.
 */
using UnityEngine;

public class HighscorePanelSpawner : MonoBehaviour
{

    public RectTransform HighscorePrefab;

    public MainMenuInput MainMenuObject;

	public bool StartPanelInactive = true;
	
	void Start ()
	{
		RectTransform instance = Instantiate(HighscorePrefab, Vector3.zero, Quaternion.identity) as RectTransform;
        // Passing false keeps the prefab's local layout, so the panel sits under this spawner's
        // parent in the UI hierarchy.
        instance.SetParent(GetComponent<RectTransform>().parent, false);

	    MainMenuInput mainMenu = FindObjectOfType<MainMenuInput>();
        if (mainMenu != null)
        {
            instance.GetComponentInChildren<HighscoreGUI>(true).OnHighscoreClosed += () => mainMenu.SetTitleTextAndMenuVisibility(StringIdentifier.MainMenu_Title, true);
            mainMenu.highscorePanel = instance.gameObject;
        }

	    if (StartPanelInactive)
	    {
	        instance.gameObject.SetActive(false);
	    }

	    // The panel survives this call because it now belongs to the parent, not to the spawner.
	    Destroy(gameObject);
	}
}
