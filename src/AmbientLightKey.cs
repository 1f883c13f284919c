/*
 * Marks a point along the map where ambient sky, equator and ground colours are defined. It
 * converts its world position to sectormap coordinates and registers with AmbientLightManager,
 * which blends between neighbouring keys by FrontBackKey.
 */
using UnityEngine;

public class AmbientLightKey : MonoBehaviour
{
    [ReadOnly]
    public float FrontBackKey = 0.0f;
    [ReadOnly]
    public float LeftRightKey = 0.0f;
    public Color SkyColor = Color.white;
    public Color EquatorColor = Color.white;
    public Color GroundColor = Color.white;


    void Start()
    {
        RecalculateKeys();
        AmbientLightManager.Instance.AddAmbientKey(this);
    }

    /// <summary>
    /// Uses Sectormap.instance, or searches the scene if it is not set. The manager calls this
    /// again through RecalculateAllKeys after the sectormap is rebuilt.
    /// </summary>
    public void RecalculateKeys()
    {
        Sectormap sectormap = Sectormap.instance;

        if (sectormap == null)
        {
            sectormap = FindObjectOfType<Sectormap>();
        }

        Vector2 sectormapPosition = sectormap.WorldToSectormap(transform.position, false);
        FrontBackKey = sectormapPosition.y;
        LeftRightKey = sectormapPosition.x;
    }

	public void OnDestroy()
	{
		AmbientLightManager.Instance.RemoveAmbientKey(this);
	}

	void OnEnable()
	{
		AmbientLightManager.Instance.AddAmbientKey(this);
	}

	void OnDisable()
	{
		AmbientLightManager.Instance.RemoveAmbientKey(this);
	}
}
