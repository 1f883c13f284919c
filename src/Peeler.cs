/*
 * Spawns a puddle at this object's position every SpawnInterval seconds, starting after one
 * interval, each turned to a random heading about the vertical axis.
 */
using UnityEngine;

public class Peeler : MonoBehaviour {
    public GameObject PuddlePrefab;
    public float SpawnInterval;

    void Start() {
        InvokeRepeating("SpawnPuddle", SpawnInterval, SpawnInterval);
    }
    void OnDestroy() {
        StopAllCoroutines();
    }

    private void SpawnPuddle() {
        GameObject puddle = PuddlePrefab.Spawn(transform.position);
        puddle.transform.rotation = Quaternion.Euler(0, Random.Range(-180.0f, 180.0f), 0);
    }

}
