/*
 * Singleton holding power flags for three lanes: 0 left, 1 middle, 2 right. ShutDownLane clears a
 * lane's flag and schedules that lane's restore method after PoweroutDuration through Invoke. Both
 * shutdown and restore raise PowerEvent and then OnPowerChange, with false or true. RestorePower
 * sets all flags without raising any event, and Awake uses it.
 */
using UnityEngine;
using UnityEngine.Events;

//======================================================================
/*                          Datei im UTF-8 format
*/
//======================================================================
public class TitancountPowerSupply : MonoBehaviour
{
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region Static Variablen
	//------------------------------------------------------
	//------------------------------------------------------
	
	public static TitancountPowerSupply 		instance;
	
	#endregion
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region Member Variablen
	//------------------------------------------------------
	//------------------------------------------------------
	
	public float 								PoweroutDuration;
	/// <summary>
	/// Awake overrides any inspector value and sets all three to true.
	/// </summary>
	public bool 								LeftPower;
	public bool 								MiddlePower;
	public bool 								RightPower;
	
	/// <summary>
	/// Parameterless notification; listeners read the lane flags themselves after each change.
	/// </summary>
	public UnityEvent							PowerEvent;
	public delegate void PowerEventDelegate(bool powerIsOn);
	/// <summary>
	/// Receives true on a restore and false on a shutdown. It is null without subscribers, hence
	/// the checks before invoking.
	/// </summary>
	public PowerEventDelegate				 	OnPowerChange;
	
	#endregion
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region MonoBehaviour
	//------------------------------------------------------
	//------------------------------------------------------
	
	private void Awake()
	{
		// TitancountPowerLines reads instance in its own Awake, so this must be set before then.
		instance 												=	this;
		RestorePower();
	}
	
	public void RestorePower()
	{
		LeftPower												=	true;
		MiddlePower												=	true;
		RightPower												=	true;
	}
	
	private void RestorePowerLeft()
	{
		LeftPower 												=	true;
		PowerEvent.Invoke();
		if(OnPowerChange != null)
		{
			OnPowerChange.Invoke(true);
		}
	}
	
	private void RestorePowerMiddle()
	{
		MiddlePower 											=	true;
		PowerEvent.Invoke();
		if(OnPowerChange != null)
		{
			OnPowerChange.Invoke(true);
		}
	}
	
	private void RestorePowerRight()
	{
		RightPower 												=	true;
		PowerEvent.Invoke();
		if(OnPowerChange != null)
		{
			OnPowerChange.Invoke(true);
		}
	}

	public void ShutDownLane(int laneIndex)
	{
		if(laneIndex == 0)
		{
			LeftPower 											= 	false;
			// Cancelling first makes repeated shutdowns extend the outage: power returns
			// PoweroutDuration after the latest cut, not the first. The strings must match the
			// restore method names.
			CancelInvoke("RestorePowerLeft");
			Invoke("RestorePowerLeft", PoweroutDuration);
		}
		else if(laneIndex == 1)
		{
			MiddlePower 										= 	false;
			CancelInvoke("RestorePowerMiddle");
			Invoke("RestorePowerMiddle", PoweroutDuration);
		}
		else if(laneIndex == 2)
		{
			RightPower 											= 	false;
			CancelInvoke("RestorePowerRight");
			Invoke("RestorePowerRight", PoweroutDuration);
		}
		
		// Raised for any index, even one that matched no lane.
		PowerEvent.Invoke();
		if(OnPowerChange != null)
		{
			OnPowerChange.Invoke(false);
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
