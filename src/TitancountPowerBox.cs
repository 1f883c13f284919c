/*
 * Lane marker for the power system. Each enabled box registers its LaneIndex in a static list
 * shared by every instance and removes it on disable. DisablePowerOnLane cuts that lane's power
 * through the supply singleton and plays a power-off sound.
 */
using UnityEngine;
using System.Collections.Generic;

//======================================================================
/*                          Datei im UTF-8 format
*/
//======================================================================
public class TitancountPowerBox : MonoBehaviour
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
	
	public int 									LaneIndex;
	
	/// <summary>
	/// Played at volume 0.8 whenever this box cuts its lane.
	/// </summary>
	public AudioSource 							RailPowerOffAudio;
	
	#endregion
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region MonoBehaviour
	//------------------------------------------------------
	//------------------------------------------------------
	
	private static List<int> 			mBoxIndices					= new List<int>();
	
	/// <summary>
	/// Duplicates are kept, so two enabled boxes on the same lane add the index twice.
	/// </summary>
	private void OnEnable()
	{
		mBoxIndices.Add(LaneIndex);
	}
	
	private void OnDisable()
	{
		// List.Remove drops only the first matching entry, so one disable undoes exactly one
		// enable.
		if(mBoxIndices.Contains(LaneIndex))
		{
			mBoxIndices.Remove(LaneIndex);
		}
	}
	
	public void DisablePowerOnLane()
	{
		// Indices 0, 1 and 2 map to left, middle and right; any other value cuts no lane but still
		// raises the power-off events.
		TitancountPowerSupply.instance.ShutDownLane(LaneIndex);
		
		RailPowerOffAudio.volume 									= 0.8f;
		RailPowerOffAudio.Play();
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
