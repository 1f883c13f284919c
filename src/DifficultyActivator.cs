/*
 * In Awake, a difficulty listed in AvailableOnDifficulties returns early and leaves the object as
 * it is; any other difficulty, or an empty list, deactivates it.
 */
using UnityEngine;

public class DifficultyActivator : MonoBehaviour {

    public LevelInfo.DifficultySetting[] AvailableOnDifficulties;

	// Use this for initialization
	void Awake () {
        bool active = false;
        foreach (LevelInfo.DifficultySetting setting in AvailableOnDifficulties) {
            if (LevelInfo.Instance.Difficulty == setting) {
                active = true;
                return;
            }
        }
        gameObject.SetActive(active);
    }
}
