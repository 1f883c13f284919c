/*
 * Controls a fired hook: it flies as a gravity-free trigger and attaches the parent rope to valid
 * targets. On any other contact it reports a miss and drops.
 */
using UnityEngine;

public class GrapplingHook : MonoBehaviour
{
	RopeRenderer mRope;
	Rigidbody mRb;
	Collider mCollider;

	public bool ConnectToPlayer;
	public GameObject HookHitEffect;

	void OnEnable () 
	{
		// The hook's parent must carry the RopeRenderer that this hook reports to.
		mRope = transform.parent.GetComponent<RopeRenderer>();
		mRb = GetComponent<Rigidbody> ();
		mRb.useGravity = false;
		mCollider = GetComponent<Collider> ();
		mCollider.isTrigger = true;
	}

	void OnTriggerEnter(Collider other)
	{
		if((other.gameObject.CompareTag("enemy")
			&& other.gameObject.layer != LayerMask.NameToLayer("Debris")
			&& other.gameObject.layer != LayerMask.NameToLayer("Debris_Trigger"))
			|| (ConnectToPlayer
				&& other.gameObject.CompareTag ("player")))
		{
			HookHitEffect.Spawn (transform.position);
			mRope.HookConnect (other.transform);
		}
		else
		{
			if (other.gameObject.CompareTag ("player")||other.gameObject.CompareTag ("playerShield")) 
			{
				return;
			} else 
			{
				mRope.HookMiss ();
			}

			// After a miss the hook falls under gravity and collides as a solid body instead of
			// passing through.
			mRb.useGravity = true;
			mCollider.isTrigger = false;
		}
	}
}
