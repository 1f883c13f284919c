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
            // With false, the world pose from Instantiate is reused as the local pose under the
            // parent.
            obj.transform.SetParent(transform.parent, false);
        }   
        Destroy(this.gameObject);
    }
}
