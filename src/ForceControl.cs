/*
 * Pushes the vehicle each physics step with a horizontal force along ForceVector, rotated into
 * world space, while active. For a set number of steps after activation that direction is scaled
 * by a fixed boost value and applied as an acceleration. Afterwards it is scaled by
 * ForceToVelocity, evaluated at the vehicle's current speed. SetBoostForceModfier configures the
 * boost, and Deactivate resets the step count so the next activation boosts again.
 */
using UnityEngine;

[RequireComponent(typeof(VehicleControler))]
public class ForceControl : MonoBehaviour {

	public bool ActiveOnStart;

    public AnimationCurve ForceToVelocity;

    public Vector3 ForceVector;

    private bool mActive;
	private Rigidbody rb;
	private VehicleControler vc;

    private float initialForceAtBoostActivation;
    private float timeSinceBoostStart;
    private int numberOfFramesToApplyExtraBoost;

    void Start () {
		rb = GetComponent<Rigidbody> ();
		vc = GetComponent<VehicleControler> ();
		mActive = ActiveOnStart;
        timeSinceBoostStart = 0;
	}

    void FixedUpdate () {

		if (mActive) {

			Vector3 forceVecInLocalSpace = rb.transform.TransformDirection(ForceVector);

			//only force in xz
			Vector3 forceWorldSpace = new Vector3 (forceVecInLocalSpace.x, 0, forceVecInLocalSpace.z);

            // The counter is in fixed steps, not seconds: with 3 boost frames, steps 1 to 3 boost
            // and step 4 uses the curve.
            timeSinceBoostStart++;
            if (timeSinceBoostStart <= numberOfFramesToApplyExtraBoost) {
                Vector3 finalForceVector = forceWorldSpace * initialForceAtBoostActivation;
                rb.AddForce(finalForceVector, ForceMode.Acceleration);

            } else {
                // After the boost, the default force mode applies, so the vehicle's mass scales
                // the result.
                Vector3 finalForceVector = forceWorldSpace * ForceToVelocity.Evaluate(vc.CurrentSpeed);
                rb.AddForce(finalForceVector);
            }
        }
	}

	public void Activate(){
		mActive = true;
	}

	public void Deactivate(){
        timeSinceBoostStart = 0;
		mActive = false;
	}

    public void SetBoostForceModfier(float initialForceAtBoostActivation, int numberOfFramesToApplyExtraBoost) {
        this.initialForceAtBoostActivation = initialForceAtBoostActivation;
        this.numberOfFramesToApplyExtraBoost = numberOfFramesToApplyExtraBoost;
    }
}
