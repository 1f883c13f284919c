/*
 * While a player-tagged collider stays in contact, pushes its root rigidbody along this object's
 * forward, at a point one unit ahead of the touching transform.
 */
using UnityEngine;

public class ShredderBump : MonoBehaviour {
	public float BumpForce;
	public ForceMode BumpForceMode;
	void OnCollisionStay(Collision other) {
		if (other.gameObject.CompareTag("player")) {
			Rigidbody root = other.transform.root.GetComponent<Rigidbody>();
			if (root != null) {
				root.AddForceAtPosition(transform.forward * BumpForce, other.transform.position + other.transform.forward, BumpForceMode);
			}
		}
	}
}
