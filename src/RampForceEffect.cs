/*
 * Applies a per-frame impulse to a rigidbody until Decay removes this component after the given
 * duration; no impulse is applied while the vehicle boosts or is faster than the speed threshold.
 */
using UnityEngine;

public class RampForceEffect : MonoBehaviour {

	private Vector3 mForce;
	private Rigidbody mRb;
	private VehicleControler mVc;
    private bool mBoostActive;
    private float velocityThreshold;

	public void InitForce (Vector3 force, float duration, Rigidbody rb, float velocityThreshold) {
		mRb = rb;
		this.velocityThreshold = velocityThreshold;
		// The force is scaled by 80 × mass / 500; for example, a 1000 kg body gets 160 times the
		// input force.
		mForce = force * (80 * mRb.mass / 500.0f);
		Invoke("Decay", duration);
	}

	void Awake() {
		mVc = transform.root.GetComponent<VehicleControler>();
	}

	// Update is called once per frame
	void Update () {
        if (mVc != null) {
            mBoostActive = mVc.IsBoosting;
        }

		if( mRb != null && !mBoostActive)
		{
			if( velocityThreshold < 0.01f || mRb.velocity.magnitude < velocityThreshold )
			{
				mRb.AddForce (mForce * Time.deltaTime, ForceMode.Impulse);
			}
		}
	}

	void Decay() {
		Destroy(this);
	}
}
