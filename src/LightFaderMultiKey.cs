/*
 * Marks a point whose Intensity feeds the multi-key light fade, and keeps itself in the static
 * AllKeys list while enabled, without duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightFaderMultiKey : MonoBehaviour
{
	public float Intensity = 1f;

	private Vector2 sectorCoords = new Vector2(-1f, -1f);

	public static List<LightFaderMultiKey> AllKeys = new List<LightFaderMultiKey>();

	private void OnEnable()
	{
		if (!AllKeys.Contains(this))
		{
			AllKeys.Add(this);
		}
	}

	private void OnDisable()
	{
		if (AllKeys.Contains(this))
		{
			AllKeys.Remove(this);
		}
	}

	private void OnDestroy()
	{
		if (AllKeys.Contains(this))
		{
			AllKeys.Remove(this);
		}
	}

	public Vector2 SectorCoords
	{
		get
		{
			// Only x is checked against the -1 marker, so coordinates are computed once and then
			// only on RecalculateSectorCoords.
			if (sectorCoords.x == -1f)
			{
				RecalculateSectorCoords();
			}
			return sectorCoords;
		}
	}

	public void RecalculateSectorCoords()
	{
		sectorCoords = Sectormap.instance.WorldToSectormap(base.transform.position, false);
	}
}
