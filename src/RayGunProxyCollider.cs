/*
 * Forwards trigger hits from a split-beam collider to the RailGun on its parent, so side beams
 * share its hit list and rules.
 */
using UnityEngine;

public class RayGunProxyCollider : MonoBehaviour
{
	private RailGun mRailGun;

	void OnEnable()
	{
		mRailGun = transform.parent.GetComponent<RailGun>();
	}
	
	void OnTriggerEnter( Collider other )
	{
		if ( mRailGun != null ) {
			mRailGun.HitTarget( other );
		}
	}
}
