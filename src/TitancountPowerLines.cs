/*
 * Keeps three lane power lines in step with the supply's lane flags. A lane that loses power
 * flickers and then hides, and a lane with power shows its line again. It listens to PowerEvent to
 * refresh the lines and to OnPowerChange to play a sound when power returns after an outage. Both
 * subscriptions need TitancountPowerSupply.instance to be set already, so the supply's Awake must
 * run before this one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//======================================================================
/*                          Datei im UTF-8 format
*/
//======================================================================
public class TitancountPowerLines : MonoBehaviour
{
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region Member Variablen
	//------------------------------------------------------
	//------------------------------------------------------
	
	public GameObject 		LeftPowerLine;
	public GameObject 		MiddlePowerLine;
	public GameObject 		RightPowerLine;
	
	/// <summary>
	/// Non-null while that line's flicker runs; this blocks a second flicker on the same line.
	/// </summary>
	private Coroutine 		mLeftFlicker;
	private Coroutine 		mMiddleFlicker;
	private Coroutine 		mRightFlicker;
	
	public AudioSource 		RailPowerOnAudio;

	/// <summary>
	/// Static and shared by every instance: the first one to handle a power-on plays the sound and
	/// clears the flag, so the others stay silent.
	/// </summary>
	private static bool 	playRailPowerOnSoundNextTime;
	
	#endregion
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region MonoBehaviour
	//------------------------------------------------------
	//------------------------------------------------------
	
	private void Awake()
	{
		if(TitancountPowerSupply.instance != null)
		{
			TitancountPowerSupply.instance.PowerEvent.AddListener(UpdatePower);
		}
	}
	
	private void OnEnable()
	{
		// Brings the lines in line with the current flags whenever the object is enabled.
		UpdatePower();
		if(TitancountPowerSupply.instance != null)
		{
			TitancountPowerSupply.instance.OnPowerChange += PlayRailPowerOnAudio;
		}
	}
	
	private void OnDisable()
	{
		if(TitancountPowerSupply.instance != null)
		{
			TitancountPowerSupply.instance.OnPowerChange -= PlayRailPowerOnAudio;
		}
		// Disabling stops running coroutines, so their handles are cleared here.
		mLeftFlicker 												= null;
		mMiddleFlicker 												= null;
		mRightFlicker 												= null;
	}
	
	private void UpdatePower()
	{
		if(TitancountPowerSupply.instance != null)
		{
			// A line starts flickering only if its lane is unpowered, the line is still shown and
			// no flicker runs for it yet.
			if(!TitancountPowerSupply.instance.LeftPower && LeftPowerLine.activeSelf && mLeftFlicker == null)
			{
				mLeftFlicker 							=	StartCoroutine(FlickerPowerLine(LeftPowerLine, 0));
			}
			else if(TitancountPowerSupply.instance.LeftPower)
			{
				LeftPowerLine.SetActive(true);
			}
			if(!TitancountPowerSupply.instance.MiddlePower && MiddlePowerLine.activeSelf && mMiddleFlicker == null)
			{
				mMiddleFlicker 							=	StartCoroutine(FlickerPowerLine(MiddlePowerLine, 1));
			}
			else if(TitancountPowerSupply.instance.MiddlePower)
			{
				MiddlePowerLine.SetActive(true);
			}
			if(!TitancountPowerSupply.instance.RightPower && RightPowerLine.activeSelf && mRightFlicker == null)
			{
				mRightFlicker 							=	StartCoroutine(FlickerPowerLine(RightPowerLine, 2));
			}
			else if(TitancountPowerSupply.instance.RightPower)
			{
				RightPowerLine.SetActive(true);
			}
		}
	}
	
	private void PlayRailPowerOnAudio(bool powerIsOn)
	{
		// Any power-off arms the flag, and the next power-on plays the sound once.
		if(!powerIsOn)
		{
			playRailPowerOnSoundNextTime 							= true;
		}
		
		if(playRailPowerOnSoundNextTime)
		{
			if(powerIsOn)
			{
				RailPowerOnAudio.Play();
				RailPowerOnAudio.volume 							= 0.8f;
				
				playRailPowerOnSoundNextTime 						= false;
			}
		}
	}
	
	private IEnumerator FlickerPowerLine(GameObject powerline, int leftMiddleRight)
	{
		// Half a second of toggles 0.06 to 0.12 s apart, which gives 5 to 9 toggles; the line
		// always ends hidden.
		float t = 0.5f;
		while(t > 0f)
		{
			float time 												= Random.Range(0.06f, 0.12f);
			t 														-= time;
			powerline.SetActive(!powerline.activeSelf);
			yield return new WaitForSeconds(time);
		}
		powerline.SetActive(false);
		// Index 0, 1 or 2 selects the handle to clear, matching the left, middle and right starts
		// in UpdatePower.
		if(leftMiddleRight == 0)
		{
			mLeftFlicker 											= null;
		}
		else if(leftMiddleRight == 1)
		{
			mMiddleFlicker 											= null;
		}
		else if(leftMiddleRight == 2)
		{
			mRightFlicker 											= null;
		}
	}
	
	#endregion
	//################################################################################################
}

//######################################################################
/*                           E N D E                                  
*/
