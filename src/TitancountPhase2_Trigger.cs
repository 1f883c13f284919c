/*
 * Starts the second phase the first time a collider tagged player enters. It calls Activate on the
 * Phase2 instance and fades the ambient light and the camera's global fog start distance toward
 * new values, each over its own time. Whichever fade finishes second deactivates this object.
 */
using System.Collections;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class TitancountPhase2_Trigger : MonoBehaviour
{
	public Color NewAmbientColor;
	public float AmbientChangeTime;

	public float NewFogDistance;
	public float FogChangeTime;

	private bool mTriggered;
	private Coroutine mAmbientLightCR;
	private Coroutine mFogCR;

	private void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.CompareTag("player") && !mTriggered)
		{
			mTriggered = true;

			TitancountPhase2.instance.Activate();

			mAmbientLightCR = StartCoroutine(ChangeAmbientLight());
			mFogCR = StartCoroutine(ChangeFog());
		}
	}

	private IEnumerator ChangeAmbientLight()
	{
		float t = 0.0f;
		Color start = RenderSettings.ambientLight;
		while(t < 1.0f)
		{
			// Dividing by the change time makes t reach 1 after that many seconds; for example, a
			// time of 2 adds about 0.0083 per frame at 60 fps.
			t += Time.deltaTime / AmbientChangeTime;
			RenderSettings.ambientLight = Color.Lerp(start, NewAmbientColor, t);
			yield return null;
		}

		mAmbientLightCR = null;

		if(mFogCR == null)
		{
			gameObject.SetActive(false);
		}
	}

	private IEnumerator ChangeFog()
	{
		// If the camera or its GlobalFog is missing, an error is logged and the fade ends at once.
		Camera activeCam = FollowTargetCamera.instance != null ? FollowTargetCamera.instance.Cam : null;
		if (activeCam != null) 
		{
			GlobalFog fogComponent = activeCam.gameObject.GetComponent<GlobalFog>();
			if(fogComponent != null)
			{
				float t = 0.0f;
				float start = fogComponent.startDistance;
				while(t < 1.0f)
				{
					t += Time.deltaTime / FogChangeTime;
					fogComponent.startDistance = Mathf.Lerp(start, NewFogDistance, t);
					yield return null;
				}
			}
			else
			{
				Debug.LogError("ChangeFog: GlobalFog component not found on ingame camera!");
			}
		}
		else
		{
			Debug.LogError("ChangeFog: Camera not found!");
		}
	
		mFogCR = null;
		
		if(mAmbientLightCR == null)
		{
			gameObject.SetActive(false);
		}
	}
}
