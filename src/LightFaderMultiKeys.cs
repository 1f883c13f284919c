/*
 * Drives a light's intensity from an interpolator built over every registered LightFaderMultiKey,
 * keyed by front-back sector coordinate. Start and each sector map rebuild refill the
 * interpolator, and each player position broadcast samples it at the player's y. The static
 * LightKeyUpdatePaused flag freezes every instance, and Start clears it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Light))]
public class LightFaderMultiKeys : MonoBehaviour
{
	public Interpolator lightInterpolator = new Interpolator();

	public static bool LightKeyUpdatePaused;

	private Light fadingLight;

	private float storedIntensity;

	private void Start()
	{
		LightKeyUpdatePaused = false;
		fadingLight = GetComponent<Light>();
		GatherLightKeys();
	}

	private void OnEnable()
	{
		EndlessModeManager.OnSectormapRebuilt = (UnityAction)Delegate.Combine(EndlessModeManager.OnSectormapRebuilt, new UnityAction(GatherLightKeys));
		CameraTarget.OnPlayerUpdateSectorPosition = (UnityAction<Vector2, Vector3>)Delegate.Combine(CameraTarget.OnPlayerUpdateSectorPosition, new UnityAction<Vector2, Vector3>(UpdateLightIntensity));
	}

	private void OnDisable()
	{
		// Removing a newly built delegate works because delegate equality compares target and
		// method.
		EndlessModeManager.OnSectormapRebuilt = (UnityAction)Delegate.Remove(EndlessModeManager.OnSectormapRebuilt, new UnityAction(GatherLightKeys));
		CameraTarget.OnPlayerUpdateSectorPosition = (UnityAction<Vector2, Vector3>)Delegate.Remove(CameraTarget.OnPlayerUpdateSectorPosition, new UnityAction<Vector2, Vector3>(UpdateLightIntensity));
	}

	private void UpdateLightIntensity(Vector2 playerSectorCoords, Vector3 playerWorldPos)
	{
		if (LightKeyUpdatePaused)
		{
			return;
		}
		if (lightInterpolator.Count > 0)
		{
			float valueAt = lightInterpolator.GetValueAt(playerSectorCoords.y);
			fadingLight.intensity = valueAt;
			if (storedIntensity != valueAt)
			{
				storedIntensity = valueAt;
			}
		}
		else
		{
			// With no keys the light stays at full intensity 1.
			fadingLight.intensity = 1f;
			if (storedIntensity != 1f)
			{
				storedIntensity = 1f;
			}
		}
	}

	public void GatherLightKeys()
	{
		lightInterpolator.ClearAll();
		Debug.Log("LightFaderMultiKeys GatherLightKeys: " + LightFaderMultiKey.AllKeys.Count + " keys found!");
		for (int i = 0; i < LightFaderMultiKey.AllKeys.Count; i++)
		{
			// Coordinates are recomputed before reading, because the lazy getter would keep values
			// from before a rebuild.
			LightFaderMultiKey.AllKeys[i].RecalculateSectorCoords();
			lightInterpolator.AddKeyValue(LightFaderMultiKey.AllKeys[i].SectorCoords.y, LightFaderMultiKey.AllKeys[i].Intensity);
		}
	}
}
