using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Touch trigger class. 
/// Calls event functions when touched by an object.
/// </summary>
public class TouchTrigger : MonoBehaviour {
	/// <summary>
	/// Each receives the touched collider's rigidbody (or null) and the collider's position when
	/// the touch happened.
	/// </summary>
	[System.Serializable]
	public class TouchTriggerEvent : UnityEngine.Events.UnityEvent<Rigidbody, Vector3>{}
	[System.Serializable]
	public class TriggerEvent : UnityEngine.Events.UnityEvent<GameObject> {}
	
	[SerializeField] TouchTriggerEvent mOnColliderTouched = new TouchTriggerEvent();
	[SerializeField] TriggerEvent mOnColliderEnter = new TriggerEvent();
	[SerializeField] TriggerEvent mOnColliderExit = new TriggerEvent();
	
	/// <summary>
	/// Unity tags of colliders that are ignored, do not exist unless you made them in unity.
	/// </summary>
	public string[] IgnoreTags;
	/// <summary>
	/// Unity tags that are the only ones allowed to trigger when set (IgnoreTags is then not used), do not exist unless you made them in unity.
	/// </summary>
	public string[] ExclusiveTags;
	/// <summary>
	/// Bool to toggle the checkbox to ignore a damaging bullet component.
	/// </summary>
	public bool IgnoreEnemyBullets;
	/// <summary>
	/// Bool to toggle the checkbox to enable waking asleep rigidbodies.
	/// </summary>
	public bool WakeNearbyObjects;
	/// <summary>
	/// A list of rigidbodies which will be sent a WakeUp message.
	/// </summary>
	[HideInInspector] public static List<Rigidbody> sleepers = new List<Rigidbody>();
	/// <summary>
	/// Distance at which a rigidbody will be sent a WakeUp message.
	/// </summary>
	public float WakeDistance = 100f;
	/// <summary>
	/// Function to manually clean/empty the list of sleeping rigidbodies.
	/// </summary>
	public static void cleanup(){
		// The list is static and shared by every TouchTrigger, so clearing it here empties it for
		// all triggers at once.
		sleepers.Clear ();
	}
	/// <summary>
	/// Trigger for enter event
	/// </summary>
	/// <param name="other">Other.</param>
	public void InvokeTriggerEnter(Collider other){
		// Passes false so that colliders under a TeslaGun are not filtered out, unlike
		// physics-driven entry.
		handleTriggerCollision(other, false);
	}

	void OnTriggerEnter(Collider other){
		handleTriggerCollision(other, true);
	}

	/// <summary>
	/// A collider passes only if it clears the bullet filter, the tag filter, the layer filter and
	/// the TeslaGun filter, in that order.
	/// </summary>
	void handleTriggerCollision(Collider other, bool ignoreTeslaGunCollider = true){
		if (IgnoreEnemyBullets) {
			DamagingBullet bullet = other.GetComponent<DamagingBullet>();
			if (bullet != null) {
				if (bullet.BulletOwner == Damageable.DamageType.enemy) {
					return;
				}
			}
		}
		// A non-empty ExclusiveTags list replaces IgnoreTags completely. Both arrays are read
		// without a null check, so each must at least be an empty array.
		if (ExclusiveTags.Length > 0) {
			bool success = false;
			for (int i = 0; i < ExclusiveTags.Length; i++) {
				if (other.gameObject.CompareTag (ExclusiveTags [i])) {
					success = true;
				}
			}
			if (!success) {
				return;
			}
		} else {
			for (int i = 0; i < IgnoreTags.Length; i++) {
				if (other.gameObject.CompareTag (IgnoreTags [i])) {
					return;
				}
			}
		}
		LayerMask layer = other.gameObject.layer;
		// Objects on layers 8, 11 and 13 never fire any event and never wake sleepers.
		if (layer != 8 && layer != 11 && layer != 13) {
			//checking if the thing must not be ignored
			if (other.gameObject.GetComponentInParent<TeslaGun>()==null || !ignoreTeslaGunCollider) {
				if (WakeNearbyObjects) {
					if (sleepers != null) {
						// Iterates backwards because entries are removed inside the loop, and
						// removing at i does not shift the indices still to be visited.
						for (int i = sleepers.Count - 1; i >= 0; i--) {
							// Destroyed rigidbodies compare equal to null in Unity and are dropped
							// here so the list does not keep dead entries.
							if (sleepers [i] == null) {
								sleepers.RemoveAt (i);
							} else {
								if (Vector3.Distance (sleepers [i].transform.position, this.transform.position) < WakeDistance) {
									// Clearing isKinematic comes before WakeUp so the body is
									// dynamic when it wakes. Each woken body is removed and is
									// woken at most once.
									sleepers [i].isKinematic = false;
									sleepers [i].WakeUp ();
									sleepers.RemoveAt (i);
								}
							}
						}
					}
				}
				mOnColliderTouched.Invoke (CarrotHelper.TryToGetRigidbody (other), other.transform.position);
				mOnColliderEnter.Invoke (other.gameObject);
			}
		}
	}

	public void ActivateTrigger()
	{
        // Manual activation passes a null rigidbody, so listeners must handle null. No tag, layer
        // or bullet filtering is applied.
        mOnColliderTouched.Invoke(null, transform.position);
    }

    void OnTriggerExit(Collider other){
		// Uses the same tag and layer filters as entry, without the bullet and TeslaGun checks.
		if (ExclusiveTags.Length > 0) {
			bool success = false;
			for (int i = 0; i < ExclusiveTags.Length; i++) {
				if (other.gameObject.CompareTag (ExclusiveTags [i])) {
					success = true;
				}
			}
			if (!success) {
				return;
			}
		} else {
			for (int i = 0; i < IgnoreTags.Length; i++) {
				if (other.gameObject.CompareTag (IgnoreTags [i])) {
					return;
				}
			}
		}
		LayerMask layer = other.gameObject.layer;
		if (layer != 8 && layer != 11 && layer != 13) {
			mOnColliderExit.Invoke (other.gameObject);
		}
	}
}
