/*
 * Loads a fixed scene by name as soon as this component starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadMainMenuOnStart : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        Debug.Log("Loading vidcarrot scene!");
        SceneManager.LoadScene("vidcarrot");
	}
}
