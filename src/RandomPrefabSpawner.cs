/*
 * Spawns one random prefab from a list under this object's parent, on Awake or on request, then by
 * default destroys itself.
 */
using UnityEngine;

public class RandomPrefabSpawner : MonoBehaviour 
{
    public GameObject[] Prefabs;
    public bool DestroyAfterSpawn = true;
    public bool SpawnOnAwake = true;

    int current = 0;

    void Awake()
    {
        if (SpawnOnAwake)
        {
            SpawnNew();
        }
    }

    public void SpawnNew()
    {
        if (Prefabs.Length > 0)
        {
            var last = current;
            // Up to ten draws try to pick an index different from the last one. Because current
            // starts at 0, the first spawn also avoids index 0 when it can.
            for(int i = 0; i < 10; i++)
            {
                current = Random.Range(0, Prefabs.Length);
                if (last != current)
                    break;
            }

            Instantiate(Prefabs[current], transform.position, transform.rotation,transform.parent);
        }

        if (DestroyAfterSpawn)
        {
            // The object is destroyed even when the list is empty.
            Destroy(gameObject);
        }
    }

    public void SpawnNewDelayed(float delay)
    {
        Invoke("SpawnNew", delay);
    }
}
