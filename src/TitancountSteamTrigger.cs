/*
 * Steam volume that sets InsideSteam on TitancountPhase1 objects while their colliders overlap it.
 * Each enable restarts a growth of local Z scale from 0 to 1 over 0.8 s. Each disable flattens Z
 * to 0, so the next enable starts from nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//======================================================================
/*                          Datei im UTF-8 format
*/
//======================================================================
public class TitancountSteamTrigger : MonoBehaviour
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
	
	#endregion
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region MonoBehaviour
	//------------------------------------------------------
	//------------------------------------------------------
	
	private void OnTriggerEnter(Collider other)
	{
		TitancountPhase1 t = other.gameObject.GetComponent<TitancountPhase1>();
		
		// Only objects with TitancountPhase1 on the collider's own object are affected.
		if(t != null)
		{
			t.InsideSteam = true;
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		TitancountPhase1 t = other.gameObject.GetComponent<TitancountPhase1>();
		
		if(t != null)
		{
			// Leaving the volume clears the flag set on entry.
			t.InsideSteam = false;
		}
	}
	
	private void OnDisable()
	{
		// A Z scale of 0 collapses the volume along Z until Grow runs again.
		transform.localScale = new Vector3(1f,1f,0);
	}
	
	private void OnEnable()
	{
		// Clears any earlier growth coroutine before starting a fresh one.
		StopAllCoroutines();
		StartCoroutine(Grow());
	}
	
	private IEnumerator Grow()
	{
		float t = 0;
		float timeFactor = 1.25f;
		
		while(t < 1)
		{
			// A rate of 1.25 per second reaches 1 after 0.8 s; at 0.02 s frames Z rises by 0.025
			// per frame.
			t += Time.deltaTime * timeFactor;
			transform.localScale = new Vector3(1f,1f,t);
			yield return null;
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
