/*
 * Keeps the attached GameObject alive when Unity loads a new scene.
 */
using UnityEngine;

public class DontDestroyManagerOnLoad : MonoBehaviour {
    void Awake() {
        // Passes the whole GameObject, so all of its components persist too.
        DontDestroyOnLoad(gameObject);
    }
}
