using UnityEngine;

/// <summary>
/// Deactivates object if lower than death plane
/// </summary>
public class CleanupFallingObject : MonoBehaviour {
    void Update()
    {
        // Deactivates rather than destroys, so pooled or reused objects can be enabled again.
        if(transform.position.y < LevelInfo.Instance.DeathPlaneYCoordinate)
        {
            gameObject.SetActive(false);
        }
    }
}
