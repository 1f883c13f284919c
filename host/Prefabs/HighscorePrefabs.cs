// The highscore panel prefab that HighscorePanelSpawner instantiates: HighscoreGUI with its three columns of rows,
// the six settings buttons (game mode, view, co-op, difficulty, map, page), the loading signs and the page arrows.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class HighscorePrefabs
{
    public const int Rows = 10;
    /// <summary>
    /// This order becomes the order of highscoreSettingsItems.
    /// </summary>
    public static readonly string[] Buttons = { "Gamemode", "View", "Coop", "Difficulty", "Map", "Page" };

    private static GameObject sPanel;

    static HighscorePrefabs()
    {
        // Cleared on engine reset, so the next request builds a new panel instead of returning one
        // made before the reset.
        EngineDriver.OnReset += () => sPanel = null;
    }

    public static GameObject MakeHighscorePanel()
    {
        // Built once and cached. Every caller receives the same prefab until the next reset.
        if (sPanel == null)
        {
            GameObject root = new GameObject("HighscorePanel", typeof(RectTransform));
            // Inactive so that HighscoreGUI does not wake before its fields are set.
            root.SetActive(false);
            HighscoreGUI gui = root.AddComponent<HighscoreGUI>();
            Transform t = root.transform;

            gui.loading = Child("Loading", t);
            gui.loadingError = Child("LoadingError", t);
            gui.LoadingPageText = Label("LoadingPageText", t);
            gui.columnRank = Column("Rank", t);
            gui.columnName = Column("Name", t);
            gui.columnScore = Column("Score", t);
            gui.Btn_ToggleSide = Child("Btn_ToggleSide", t);
            gui.Btn_ShowProfile = Child("Btn_ShowProfile", t).AddComponent<Button>();
            gui.ListSelector = Child("ListSelector", t);
            gui.PageSelectorPrevBtn = Child("PagePrev", t).AddComponent<Image>();
            gui.PageSelectorNextBtn = Child("PageNext", t).AddComponent<Image>();

            List<HighscoreGUI.HighscoreSettingsButton> items = new List<HighscoreGUI.HighscoreSettingsButton>();
            foreach (string name in Buttons)
            {
                GameObject item = Child("Btn_" + name, t);
                items.Add(new HighscoreGUI.HighscoreSettingsButton
                {
                    item = item,
                    buttonText = Label("Text", item.transform),
                    selector = Child("Selector", item.transform).GetComponent<RectTransform>(),
                    canvasgroup = item.AddComponent<CanvasGroup>()
                });
            }
            gui.highscoreSettingsItems = items.ToArray();
            sPanel = EngineDriver.MakePrefab(root);
        }
        return sPanel;
    }

    private static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    private static Text Label(string name, Transform parent)
    {
        return Child(name, parent).AddComponent<Text>();
    }

    private static GameObject Column(string name, Transform parent)
    {
        GameObject column = Child(name, parent);
        for (int i = 0; i < Rows; i++)
        {
            // Rows are named after their column with an index, e.g. "Rank0" to "Rank9".
            Label(name + i, column.transform);
        }
        return column;
    }
}
