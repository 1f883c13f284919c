/*
 * Remembers the rigidbody of whatever this wheel's object last started touching; it is null when
 * that object has no rigidbody.
 */
using UnityEngine;

[RequireComponent(typeof(WheelCollider))]
public class VehicleWheelCollisionDetector : MonoBehaviour
{
	private Rigidbody mGroundBody;

	public Rigidbody GroundRigidbody
	{
		get
		{
			return this.mGroundBody;
		}
	}

	private void OnCollisionEnter(Collision other)
	{
		// Overwritten on each new contact and never cleared when contact ends.
		this.mGroundBody = other.rigidbody;
	}
}
