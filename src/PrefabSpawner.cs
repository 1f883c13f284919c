using UnityEngine;

public class PrefabSpawner : MonoBehaviour
{
    public GameObject prefab;
    public bool setParent = true;

    private void Start()
    {
        if(prefab == null)
        {
            Debug.LogError("Cannot spawn prefab - prefab variable null.");
            return;
        }

        // Replaces this object with the prefab at the same position and rotation, then destroys
        // itself.
        var obj = Instantiate(prefab, transform.position, transform.rotation);
        if (setParent)
        {
            // With true, the world pose from Instantiate is kept when moving under the
            // parent.
            obj.transform.SetParent(transform.parent, true);
        }   
        Destroy(this.gameObject);
    }
}
