using UnityEngine;

/// <summary>
/// Spawn and Recycle on prefabs and their copies; see ObjectPool.
/// </summary>
public static class ObjectPoolExtensions
{
    public static GameObject Spawn(this GameObject prefab, Vector3 position)
    {
        // Keeps the prefab's own rotation and places the copy at the scene root.
        return ObjectPool.Spawn(prefab, null, position, prefab.transform.rotation);
    }

    public static GameObject Spawn(this GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return ObjectPool.Spawn(prefab, null, position, rotation);
    }

    public static GameObject Spawn(this GameObject prefab, Transform parent)
    {
        // Spawns at the parent's origin with no local rotation.
        return ObjectPool.Spawn(prefab, parent, Vector3.zero, Quaternion.identity);
    }

    public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 localPosition)
    {
        return ObjectPool.Spawn(prefab, parent, localPosition, Quaternion.identity);
    }

    /// <summary>
    /// Under a parent, position and rotation are local to it.
    /// </summary>
    public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
    {
        return ObjectPool.Spawn(prefab, parent, position, rotation);
    }

    public static T Spawn<T>(this T prefab, Vector3 position) where T : Component
    {
        // Returns the copy's component of the same type, not the prefab's.
        return prefab.gameObject.Spawn(position).GetComponent<T>();
    }

    public static void Recycle(this GameObject obj)
    {
        ObjectPool.Recycle(obj);
    }
}
