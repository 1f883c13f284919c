/*
 * Plays its own AudioSource at volume 0.45 each time it is enabled. When a collider enters the
 * trigger, it passes itself to SwitchLane on any TitancountPhase1 or TitancountPhase2 component on
 * that collider's object.
 */
using UnityEngine;

//======================================================================
/*                          Datei im UTF-8 format
*/
//======================================================================
public class TitancountRailSwitch : MonoBehaviour
{
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region Member Variablen
	//------------------------------------------------------
	//------------------------------------------------------
	
	public bool RightDirection;
	
	#endregion
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region MonoBehaviour
	//------------------------------------------------------
	//------------------------------------------------------
	
	private void OnEnable()
	{
		// The AudioSource is optional; without one, enabling is silent.
		AudioSource source = GetComponent<AudioSource>();
		if(source != null)
		{
			source.volume = 0.45f;
			source.Play();
		}
	}
	
	/// <summary>
	/// Looks only on the collider's own object, not on its parents or root.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		TitancountPhase1 p1 = other.gameObject.GetComponent<TitancountPhase1>();
		TitancountPhase2 p2 = other.gameObject.GetComponent<TitancountPhase2>();
		
		if(p1 != null)
		{
			// If both components are present, both get SwitchLane with this switch.
			p1.SwitchLane(this);
		}
		if(p2 != null)
		{
			p2.SwitchLane(this);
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
