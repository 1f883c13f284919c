/*
 * Stores, in a static field shared by all instances, which of the two update loops this component
 * ran in most recently, so other code can read it.
 */
using UnityEngine;

public class FixedUpdateDeltatimeChecker : MonoBehaviour 
{
	public static UpdateStep CurrentUpdateStep;

	private void Update()
	{
		CurrentUpdateStep = UpdateStep.Update;
	}

	private void FixedUpdate()
	{
		CurrentUpdateStep = UpdateStep.FixedUpdate;
	}

}
