/*
 * Moves an object ballistically without a Rigidbody. Init sets velocity, an angular velocity in
 * radians per second and a center-of-mass offset. Each Update adds gravity to the velocity, moves
 * the object, and turns it about that offset point instead of its pivot.
 */
using UnityEngine;

public class PseudoPhysics : MonoBehaviour
{
    Quaternion _angularVelocityQuat = Quaternion.identity;
    Vector3 _centerOfMass = Vector3.zero;
    Vector3 _velocity = Vector3.zero;

    public void Init(Vector3 centerOfMass, Vector3 angularVelocity, Vector3 velocity)
    {
        // Radians are converted to degrees because Quaternion.Euler takes degrees.
        _angularVelocityQuat = Quaternion.Euler(angularVelocity.x * Mathf.Rad2Deg, angularVelocity.y * Mathf.Rad2Deg, angularVelocity.z * Mathf.Rad2Deg);
        _centerOfMass = -centerOfMass;
        _velocity = velocity;
    }

	// Update is called once per frame
	void Update ()
    {
        var pos = transform.position;
        _velocity += Physics.gravity * Time.deltaTime;
        pos += _velocity * Time.deltaTime;
        transform.position = pos;

        //simulate center of mass
        Vector3 centerOfMass = Vector3.zero;
        if (_centerOfMass.sqrMagnitude != 0.0f)
        {
            centerOfMass = transform.TransformDirection(_centerOfMass);
        }
        //offset by center of mass
        transform.position -= centerOfMass;
        //simulate angular velocity
        transform.rotation = Quaternion.Slerp(transform.rotation, transform.rotation * _angularVelocityQuat, Time.deltaTime);
        //undo centerof mass translation
        transform.position += transform.TransformDirection(_centerOfMass);
    }
}
