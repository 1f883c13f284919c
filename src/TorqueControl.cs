/*
 * Turns a vehicle's up toward the floor beneath it: Update samples the floor normal by raycasting
 * 1 unit along local down onto Track, easing toward world up on a miss. FixedUpdate applies the
 * torque, but only when ActiveOnStart was set.
 */
using UnityEngine;

[RequireComponent(typeof(VehicleControler))]
public class TorqueControl : MonoBehaviour {

	public bool ActiveOnStart;

	private bool mActive;

	public float Stability = 0.3f;
	public float TorqueFactor = 2f;
	public float CorrectionSpeed = 1f;
	
	private bool mCorrectingRef;
	private Rigidbody rb;
	Vector3 mFloorNormal;
	LayerMask mMask;
	Vector3 mTorqueVector;

	public Vector3 FloorNormal {
		get {
			return mFloorNormal;
		}
	}

	public bool Active {
		get {
			return mActive;
		}
	}

	public bool CorrectingRef {
		get {
			return mCorrectingRef;
		}
	}

	public Vector3 TorqueVector {
		get {
			return mTorqueVector;
		}
	}

	void Start () {
		rb = GetComponent<Rigidbody>();
		mActive = ActiveOnStart;
		mMask = LayerMask.GetMask(new string[]{"Track"});
	}
	
	void OnEnable() {
		mFloorNormal = Vector3.up;
	}

	void Update () {
		RaycastHit hitinfo;
		if (Physics.Raycast(transform.position, transform.up*-1, out hitinfo, 1f, mMask)) {
			mFloorNormal = hitinfo.normal;
			mCorrectingRef = false;
		}
		else {
			float slerpSpeed = Time.deltaTime * CorrectionSpeed;
			// Limited to CorrectionSpeed radians per second: at 1, a sideways normal takes about
			// 1.57 s to return to up.
			mFloorNormal = Vector3.RotateTowards(mFloorNormal, Vector3.up, slerpSpeed, 0);
			mCorrectingRef = true;
		}
	}
	
	void FixedUpdate () {
		if (mActive) {
			// Pre-rotating up along the current spin by Stability/TorqueFactor of the angular
			// speed counters rotation already under way; the torque grows with the sine of the
			// remaining angle.
			Vector3 rotationalUp = Quaternion.AngleAxis(rb.angularVelocity.magnitude*Mathf.Rad2Deg*Stability/TorqueFactor, rb.angularVelocity) * transform.up;
			mTorqueVector = Vector3.Cross(rotationalUp, mFloorNormal);
			rb.AddTorque(mTorqueVector*TorqueFactor*TorqueFactor);
		}
	}
}
