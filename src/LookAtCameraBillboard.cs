/*
 * Turns this object to face a camera each frame, using the main camera when none is assigned.
 */
using UnityEngine;

public class LookAtCameraBillboard : MonoBehaviour 
{
	public Transform TargetCamera;

	void Awake()
	{
		if (TargetCamera == null) 
		{
			TargetCamera = Camera.main.transform;
		}
	}
	void Update () 
	{
		transform.LookAt (TargetCamera);
	}
}
