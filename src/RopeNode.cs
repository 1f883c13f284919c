/*
 * A rope segment that, while attached, slides toward Target by moving its transform directly, with
 * speed rising toward MaxSpeed. Disconnect hands it to physics by adding a Rigidbody and enabling
 * its collider. The enabled collider is also what stops Update's steering. SetVelocity does
 * nothing while no Rigidbody exists.
 */
using UnityEngine;

public class RopeNode : MonoBehaviour 
{
	public Transform Target        = null;
	public float     MaxSpeed      = 0.0f;
	public float     Acceletation  = 0.0f;
	public float     CurrentSpeed  = 0.0f;

	private Collider mCollider     = null;

	void OnEnable()
	{
		Rigidbody body = gameObject.GetComponent<Rigidbody>();
		if ( body != null ) {
			// The attached segment is moved by transform, so any physics body is removed.
			Object.Destroy( body );
		}
		
		mCollider 		  = gameObject.GetComponent<Collider>();
        mCollider.enabled = false;
	}

	void Update()
	{
        if ( mCollider.enabled ) {
            return;
        }

		// With Acceletation 2 and a frame time of 0.5, speed rises by 1 that frame. It can pass
		// MaxSpeed for one frame before being clamped.
		if ( CurrentSpeed < MaxSpeed ) {
			CurrentSpeed += Acceletation * Time.deltaTime;
		} else {
			CurrentSpeed = MaxSpeed;
		}

        if ( Target != null ) {
		    transform.position += ( Target.position - transform.position ).normalized * 
								  Time.deltaTime * CurrentSpeed; 
        }
	}

    public void Disconnect()
    {
		Rigidbody body = gameObject.GetComponent<Rigidbody>();
		if ( body == null ) {
			body = gameObject.AddComponent<Rigidbody>();
		}

		mCollider 		  = gameObject.GetComponent<Collider>();
        mCollider.enabled = true;

    }
	public void SetVelocity( Vector3 velocity )
	{
		Rigidbody body = gameObject.GetComponent<Rigidbody>();
		if ( body != null ) {
			body.velocity = velocity;
		}
	}
}
