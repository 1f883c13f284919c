/*
 * When a TitancountPhase3 enters this trigger, hands it this object's PathShape nodes and
 * position, then deactivates so the nodes are appended only once.
 */
using UnityEngine;

public class TitancountPathAppender : MonoBehaviour 
{
    PathShape mPath;
    void Awake()
    {
        mPath = GetComponent<PathShape>();
    }

    void OnTriggerEnter(Collider other)
    {
        // The component must be on the entering collider's own object, not on a parent.
        var component = other.gameObject.GetComponent<TitancountPhase3>();
        if (component != null)
        {
            component.AppendPathnodes(mPath.PathNodes.ToArray(), transform.position);
            gameObject.SetActive(false);
        }
    }
}
