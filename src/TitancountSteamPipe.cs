/*
 * Bursts a steam pipe on request. ReleaseSteam activates the steam trigger, plays the break sound
 * if one is assigned and starts a coroutine that opens each fountain in turn. Disabling the pipe
 * deactivates the trigger again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//======================================================================
/*                          Datei im UTF-8 format
*/
//======================================================================
public class TitancountSteamPipe : MonoBehaviour
{
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region Static Variablen
	//------------------------------------------------------
	//------------------------------------------------------
	
	#endregion
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region Member Variablen
	//------------------------------------------------------
	//------------------------------------------------------
	
	public GameObject SteamTrigger;
	public GameObject PipeBurstEffect;
	/// <summary>
	/// Opened in array order, one every 0.1 s.
	/// </summary>
	public ParticleSystem[] SteamFountains;
	public AudioSource PipeBreakAudio;
	
	#endregion
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region MonoBehaviour
	//------------------------------------------------------
	//------------------------------------------------------
	
	public void ReleaseSteam()
	{	
		// Activating the trigger starts its growth along Z, through its own OnEnable.
		SteamTrigger.SetActive(true);
		StartCoroutine(ReleaseSteam_CR());
		if(PipeBreakAudio != null)
		{
			PipeBreakAudio.volume = 0.5f;
			PipeBreakAudio.Play();
		}
	}
	
	private System.Collections.IEnumerator ReleaseSteam_CR()
	{
		// Spawns the burst effect at each fountain, then enables it; with four fountains the last
		// opens 0.3 s after the first.
		foreach(var item in SteamFountains)
		{
			PipeBurstEffect.Spawn(item.transform.position);
			item.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	private void OnDisable()
	{
		// Its coroutine stops with the object, but fountains already enabled stay on.
		SteamTrigger.SetActive(false);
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
