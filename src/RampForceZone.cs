/*
 * Trigger that attaches a RampForceEffect to rigidbodies that enter it, pushing them against this
 * zone's forward axis; it skips the Shredders layer and bodies that already carry an effect.
 */
using UnityEngine;

public class RampForceZone : MonoBehaviour {

	public float PushForce;

	[Tooltip("If the target is faster than this velocity, no force will be applied. 0 = off.")]
	public float velocityThreshold;

	public float ForceDuration = 1.0f;

	void OnTriggerEnter (Collider other)
	{
		Rigidbody rb = CarrotHelper.TryToGetRigidbody( other );
		if( rb != null && other.gameObject.layer != LayerMask.NameToLayer("Shredders")
			&& rb.gameObject.GetComponent<RampForceEffect>() == null )
		{
			RampForceEffect rfe = rb.gameObject.AddComponent<RampForceEffect>();
			// Bodies whose name contains either listed text get 2.5 times the push.
			rfe.InitForce( transform.forward * -1.0f * PushForce * (rb.name.Contains("blitzenmeister") || rb.name.Contains("peeler") ? 2.5f : 1),
					 	   ForceDuration,
						   rb,
						   velocityThreshold );
		}
	}
}
