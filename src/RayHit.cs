using UnityEngine;

public class RayHit : MonoBehaviour 
{
	/// <summary>
	/// On any trigger contact, the object is hidden and reset to its parent-local origin.
	/// </summary>
	void OnTriggerEnter( Collider other )
	{
        gameObject.SetActive( false );
        transform.localPosition = Vector3.zero;
	}
}
