using UnityEngine;

/// <summary>
/// Start reads AIMovementKeys with GetComponent, so this attribute ensures the component is there.
/// </summary>
[RequireComponent(typeof(AIMovementKeys))]

public class SimpleFollower : MonoBehaviour {
    AIMovementKeys mKeys;

	// Use this for initialization
	void Start ()
    {
        mKeys = GetComponent<AIMovementKeys>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Places the object at the world point for the sector coordinate each frame, at a fixed
        // height of 0.25.
        Vector2 sectorCoord = mKeys.AbsoluteSectorCoord;
        Vector3 newPos = Sectormap.instance.SectormapToWorld(sectorCoord);
        transform.position = new Vector3(newPos.x, 0.25f, newPos.z);
	}

}
