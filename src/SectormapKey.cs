/*
 * Stores the object's position as track coordinates: it reads them once in Start from the current
 * Sectormap.instance, and again on each UpdateSectorCoordinates call.
 */
using UnityEngine;


public class SectormapKey : MonoBehaviour
{
    [ReadOnly]
    public float FrontBackKey;
    [ReadOnly]
    public float LeftRightKey;

    // Use this for initialization
    void Start()
    {
        UpdateSectorCoordinates(Sectormap.instance);

    }

    public void UpdateSectorCoordinates(Sectormap sectormap)
    {
        
        Vector2 sectormapCoords = sectormap.WorldToSectormap(transform.position);
        FrontBackKey = sectormapCoords.y;
        LeftRightKey = sectormapCoords.x;
    }

}
