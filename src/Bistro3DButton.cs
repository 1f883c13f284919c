using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Rewired;


/// <summary>
/// Mouse hover and click for a 3D scene object, found by raycast from the main camera up to 100
/// units away.
/// </summary>
public class Bistro3DButton: MonoBehaviour {
	
	[Serializable]
	public class BistroButtonEvent : UnityEvent
	{ };
	
	public BistroButtonEvent OnMouseEnterEvent;					// a BistroButtonEvent you can assign to any function you like. the function is
	public BistroButtonEvent OnMouseExitEvent;						// a BistroButtonEvent you can assign to any function you like. the function is
	public BistroButtonEvent OnClickEvent;						// a BistroButtonEvent you can assign to any function you like. the function is


	public ShopGarage GarageObject;

	private bool mMouseOverPrevious = false;
	private bool mMouseOver = false;
	[SerializeField]
	private bool RestrictToPlayer;

	void Update()
	{
		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

		mMouseOver = Physics.Raycast(ray, out hit, 100.0f) && hit.collider.gameObject == gameObject;
		
		// The previous state is compared with the current one to detect enter and exit.
		if(mMouseOver != mMouseOverPrevious && mMouseOver)
		{
			OnMouseEnter();
		}
		else if(mMouseOver != mMouseOverPrevious && IsCurrentPlayerMouseUser())
		{
			OnMouseExitEvent.Invoke();
		}
		mMouseOverPrevious = mMouseOver;

		if(Input.GetMouseButtonDown(0) && mMouseOver)
		{
			OnClick();
		}
	}

	void OnMouseEnter()
	{
		if(IsCurrentPlayerMouseUser())
		{
			OnMouseEnterEvent.Invoke();
		}
	}

	void OnClick()
	{
		if(IsCurrentPlayerMouseUser())
		{
			OnClickEvent.Invoke();
		}
	}

	/// <summary>
	/// Clicks over UI never count; with RestrictToPlayer set, the garage's current player must be
	/// on keyboard.
	/// </summary>
	bool IsCurrentPlayerMouseUser()
	{
		if(EventSystem.current.IsPointerOverGameObject() )
			return false;
		
		if( GarageObject == null || !RestrictToPlayer)
		{
			return true;
		}
		if( GarageObject.CurrentPlayer == PlayerInformation.PlayerNumber.one && PressureInputManager.GetPlayerInputType( 0 ) == ControllerType.Keyboard )
		{
			return true;
		}
		if( GarageObject.CurrentPlayer == PlayerInformation.PlayerNumber.two && PressureInputManager.GetPlayerInputType( 1 ) == ControllerType.Keyboard )
		{
			return true;
		}
		
		return false;
	}
		
	
}
