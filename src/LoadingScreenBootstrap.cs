/*
 * Spawns the loading screen prefab at the world origin when this object awakes.
 */
using UnityEngine;

public class LoadingScreenBootstrap : MonoBehaviour {

    public GameObject LoadingScreenPrefab;

    void Awake()
    {
        Instantiate(LoadingScreenPrefab, Vector3.zero, Quaternion.identity);
    }
}
