/*
 * Shows which input device each of two players is using by firing Animator triggers. The static
 * entry point routes device changes to the panel that most recently ran Awake.
 */
using UnityEngine;
using Rewired;

public class InputIndicationPanel : MonoBehaviour {

	public static InputIndicationPanel instance;

	private Animator mAnimator;

	void Awake ()
	{
		instance = this;
		mAnimator = GetComponent<Animator> ();
	}
	
	protected void ShowDeviceIcon (int playerId, ControllerType type)
	{
		// Only player ids 0 and 1 combined with joystick or keyboard map to a trigger; any other
		// combination leaves the animation unchanged.
		if (playerId == 0)
		{
			if (type == ControllerType.Joystick)
			{
				mAnimator.SetTrigger ("gamepad0");
			}
			else if (type == ControllerType.Keyboard)
			{
				mAnimator.SetTrigger ("keyboard0");
			}
		}
		else if (playerId == 1) 
		{
			if (type == ControllerType.Joystick)
			{
				mAnimator.SetTrigger ("gamepad1");
			}
			else if (type == ControllerType.Keyboard)
			{
				mAnimator.SetTrigger ("keyboard1");
			}
		}
	}

	public static void PlayerChangedDevice (int playerId, ControllerType type)
	{
		// Device changes reported before any panel has awoken are ignored.
		if (instance != null)
		{
			instance.ShowDeviceIcon (playerId, type);
		}
	}
}
