/*
 * Marks one level on a selection map: it looks up its localized level and area names from its
 * target scene name, animates its selection effects, and shows the marker for the level's
 * completion rank.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Collections;

public class LevelPoint : MonoBehaviour {
    [Tooltip("Warning! TargetSceneName is required to get the right localization string ID for level name and area name!")]
	public string TargetSceneName;
    public Image SelectedBackdrop;
    public string LevelName;
    public string AreaName;
	public GameObject EffectA;
	public GameObject EffectB;
	public GameObject EffectC;
    public GameObject Lock;
    public GameObject Bronze;
    public GameObject Silver;
    public GameObject Gold;

    // Use this for initialization
    void Start () {
        var sceneName = TargetSceneName;
        // Any "vid" in the scene name is removed before the names are built, so a variant scene
        // shares the plain scene's strings.
        sceneName = sceneName.Replace("vid", string.Empty);
        // The enum name is parsed ignoring case; Enum.Parse throws when no StringIdentifier member
        // matches.
        var levelnameEnum = (StringIdentifier)Enum.Parse(typeof(StringIdentifier), "PreLevel_" + sceneName + "_Levelname" , true);
        LevelName = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(levelnameEnum);

        Regex re = new Regex(@"\d+");
        // The area key drops every digit run, so levels numbered within one area share it. For
        // example, "Forest2" gives the level key PreLevel_Forest2_Levelname and the area key
        // PreLevel_Forest_Areaname.
        var areanameEnum = (StringIdentifier)Enum.Parse(typeof(StringIdentifier), "PreLevel_" + re.Replace(sceneName, string.Empty) + "_Areaname", true);
        AreaName = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(areanameEnum);
	}

    public void SetSelected(bool selected) {
		StartCoroutine(SetEffectStatus(selected));
        SelectedBackdrop.gameObject.SetActive(selected);
	}

	/// <summary>
	/// Over about half a second, this fades the backdrop and switches the effects in stages:
	/// EffectA at once, EffectB after 0.15 seconds and EffectC after 0.3 seconds.
	/// </summary>
	private IEnumerator SetEffectStatus(bool active) {
		float time = 0f;
        // The fade starts from the opposite end: alpha 0 when selecting and 1 when deselecting. It
        // then fades in at 4 per second and out at 2 per second.
        SelectedBackdrop.color = !active ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0f);
		EffectA.SetActive(active);
		while (time < 0.5f) {
            SelectedBackdrop.color = new Color(1f, 1f, 1f, !active ? SelectedBackdrop.color.a - Time.deltaTime * 2 : SelectedBackdrop.color.a + Time.deltaTime * 4);
			if (time > 0.15f) {
				EffectB.SetActive(active);
			}
			if (time > 0.3f) {
				EffectC.SetActive(active);
			}

			time += Time.deltaTime;
			yield return null;
		}
        // The final alpha is snapped, so frame timing cannot leave the backdrop part-way faded.
        SelectedBackdrop.color = !active ? new Color(1f, 1f, 1f, 0f) : new Color(1f, 1f, 1f, 1f);
	}

    /// <summary>
    /// All four markers are hidden first, so the marker for the new rank is the only one shown.
    /// Unassigned markers are skipped, and a rank with no case here leaves every marker hidden.
    /// </summary>
    public void SetLevelState(LevelCompleteRank rank) {
        if (Lock != null)
            Lock.SetActive(false);
        if (Bronze != null)
            Bronze.SetActive(false);
        if (Silver != null)
            Silver.SetActive(false);
        if (Gold != null)
            Gold.SetActive(false);

        switch (rank)
        {
            case LevelCompleteRank.locked:
                if (Lock != null)
                    Lock.SetActive(true);
                break;
            case LevelCompleteRank.bronze:
                if (Bronze != null)
                    Bronze.SetActive(true);
                break;
            case LevelCompleteRank.silver:
                if (Silver != null)
                    Silver.SetActive(true);
                break;
            case LevelCompleteRank.gold:
                if (Gold != null)
                    Gold.SetActive(true);
                break;
        }
    }
}
