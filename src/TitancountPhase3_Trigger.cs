/*
 * Starts the boss phase when a player enters this trigger: the backmost one if both are alive,
 * otherwise the first to enter. It activates the boss, hides the shredder, shows the separating
 * wall and starts three coroutines. These ramp down the player's ConstantForce, blend the ambient
 * light and blend the fog start distance. Each clears its own handle at the end, and the last one
 * to finish deactivates this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;
using DG.Tweening;

//======================================================================
/*                          Datei im UTF-8 format
*/
//======================================================================
public class TitancountPhase3_Trigger : MonoBehaviour
{
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region MonoBehaviour
	//------------------------------------------------------
	//------------------------------------------------------
	

	public GameObject														SeparatingWall;
	public Color															NewAmbientColor;
	public float															AmbientChangeTime;
	public float															NewFogDistance;
	public float															FogChangeTime;
	/// <summary>
	/// Guards against re-entry, so activation happens only once.
	/// </summary>
	private bool															mTriggered;
	private Coroutine														mRampCR;
	private Coroutine														mAmbientLightCR;
	private Coroutine														mFogCR;
	private void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.CompareTag("player") && !mTriggered)
		{
			if(other.transform.root.GetComponent<PlayerInformation>() != null)
			{
				// Uses PlayerInformation's backmost player. If only one player is alive, any
				// player-tagged collider with a PlayerInformation on its root may trigger.
				if((PlayerInformation.BothPlayersAlive) && (PlayerInformation.GetBackmostPlayer(true) != other.transform.root.GetComponent<PlayerInformation>()))
				{
					return;
				}
				mTriggered 												= true;
				TitancountPhase3.instance.Activate();
				
				// Force component on the player root. Without one no ramp runs, and only the fog
				// and light coroutines decide when to deactivate.
				ConstantForce constForce 								= other.transform.root.gameObject.GetComponent<ConstantForce>();

				if(constForce != null && mRampCR == null)
				{
					mRampCR 											= StartCoroutine(RampDownForce(constForce));
				}
				Shredder.instance.gameObject.SetActive(false);
				SeparatingWall.SetActive(true);
				mFogCR 													= StartCoroutine(ChangeFog());
				mAmbientLightCR 										= StartCoroutine(ChangeAmbientLight());
			}
		}
	}

	private IEnumerator RampDownForce(ConstantForce constForce)
	{
		// The force falls linearly over 2 s: at t 2 it is (0, 2000, 20000), at t 1 it is (0, 1000,
		// 10000). Afterwards a constant (0, -100, 0) remains.
		float t 														= 2f;
		while(t > 0f)
		{
			t 															-= Time.deltaTime;
			constForce.force 											= new Vector3(0, 1000 * t, 10000 * t);
			yield return null;
		}
		constForce.force 												= new Vector3(0, -100, 0);
		mRampCR 														= null;
		// Deactivating the object stops any coroutine still running on it, so only the last to
		// finish may do it.
		if(mFogCR == null && mAmbientLightCR == null)
		{
			gameObject.SetActive(false);
		}
	}

	private IEnumerator ChangeAmbientLight()
	{
		float t 														= 0f;
		Color start 													= RenderSettings.ambientLight;
		while(t < 1f)
		{
			// An AmbientChangeTime of 0 makes the step infinite; Color.Lerp clamps, so the colour
			// jumps to the target in one frame.
			t 															+= Time.deltaTime / AmbientChangeTime;
			RenderSettings.ambientLight 								= Color.Lerp(start, NewAmbientColor, t);
			yield return null;
		}
		mAmbientLightCR 												= null;
		if(mFogCR == null && mRampCR == null)
		{
			gameObject.SetActive(false);
		}
	}

	private IEnumerator ChangeFog()
	{
		// If the camera or GlobalFog is missing it logs an error and still clears its handle, so
		// deactivation can still happen.
		if(FollowTargetCamera.instance != null && FollowTargetCamera.instance.Cam != null)
		{
			GlobalFog fogComponent 									= FollowTargetCamera.instance.Cam.gameObject.GetComponent<GlobalFog>();
			if(fogComponent != null)
			{
				float t 												= 0f;
				float start 											= fogComponent.startDistance;
				while(t < 1f)
				{
					t 													+= Time.deltaTime / FogChangeTime;
					fogComponent.startDistance							= Mathf.Lerp(start, NewFogDistance, t);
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
		
		mFogCR															= null;
		if(mAmbientLightCR == null && mRampCR == null )
		{
			gameObject.SetActive(false);
		}
	}

	
	#endregion
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region Member Funktionen
	//------------------------------------------------------
	//------------------------------------------------------
	
	#endregion
	//################################################################################################
}

//######################################################################
/*                           E N D E                                  
*/
