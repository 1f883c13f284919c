using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of prefab copies: ObjectPoolExtensions.Spawn takes an inactive copy from its prefab's pool
/// (or makes a new one), Recycle deactivates it and puts it back. Pools keep no object alive: a
/// copy destroyed with its scene is dropped when next met.
/// </summary>
public static class ObjectPool
{
    // Inactive copies ready to be spawned, by prefab.
    private static readonly Dictionary<GameObject, List<GameObject>> sPooled = new Dictionary<GameObject, List<GameObject>>();
    // The prefab of every copy made by a pool.
    private static readonly Dictionary<GameObject, GameObject> sPrefabOf = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// Fills the prefab's pool up to initialCount inactive copies.
    /// </summary>
    public static void CreatePool(GameObject prefab, int initialCount)
    {
        if (prefab == null)
        {
            return;
        }
        List<GameObject> pool = GetPool(prefab);
        while (pool.Count < initialCount)
        {
            GameObject obj = Create(prefab, Vector3.zero, prefab.transform.rotation);
            obj.SetActive(false);
            pool.Add(obj);
        }
    }

    /// <summary>
    /// An inactive copy of the prefab, placed under parent (or at the root), at position and rotation
    /// (local ones under a parent), then activated so its OnEnable runs there.
    /// </summary>
    public static GameObject Spawn(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
    {
        List<GameObject> pool = GetPool(prefab);
        GameObject obj = null;
        while (obj == null && pool.Count > 0)
        {
            obj = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }

        if (obj == null)
        {
            if (parent != null)
            {
                obj = Create(prefab, parent.TransformPoint(position), parent.rotation * rotation);
                obj.transform.SetParent(parent, true);
            }
            else
            {
                obj = Create(prefab, position, rotation);
            }
        }
        else
        {
            obj.transform.SetParent(parent, false);
            obj.transform.localPosition = position;
            obj.transform.localRotation = rotation;
        }

        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// Deactivates a pooled copy and returns it to its prefab's pool; anything else is destroyed.
    /// </summary>
    public static void Recycle(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        GameObject prefab;
        if (!sPrefabOf.TryGetValue(obj, out prefab))
        {
            Object.Destroy(obj);
            return;
        }
        List<GameObject> pool = GetPool(prefab);
        obj.SetActive(false);
        if (!pool.Contains(obj))
        {
            pool.Add(obj);
        }
    }

    private static GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        GameObject obj = Object.Instantiate(prefab, position, rotation);
        sPrefabOf[obj] = prefab;
        return obj;
    }

    private static List<GameObject> GetPool(GameObject prefab)
    {
        List<GameObject> pool;
        if (!sPooled.TryGetValue(prefab, out pool))
        {
            DropDestroyed();
            pool = new List<GameObject>();
            sPooled[prefab] = pool;
        }
        return pool;
    }

    /// <summary>
    /// Forgets destroyed copies and the pools of destroyed prefabs (objects left with their scene).
    /// </summary>
    private static void DropDestroyed()
    {
        List<GameObject> dead = new List<GameObject>();
        foreach (KeyValuePair<GameObject, GameObject> entry in sPrefabOf)
        {
            if (entry.Key == null)
            {
                dead.Add(entry.Key);
            }
        }
        foreach (GameObject obj in dead)
        {
            sPrefabOf.Remove(obj);
        }

        dead.Clear();
        foreach (KeyValuePair<GameObject, List<GameObject>> entry in sPooled)
        {
            entry.Value.RemoveAll(obj => obj == null);
            if (entry.Key == null)
            {
                dead.Add(entry.Key);
            }
        }
        foreach (GameObject prefab in dead)
        {
            sPooled.Remove(prefab);
        }
    }
}
