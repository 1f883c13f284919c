/*
 * Editor helper that outlines a selected object's mesh renderer bounds with a yellow wire box and
 * a small sphere at its centre.
 */
using UnityEngine;

public class DrawBoundingBox : MonoBehaviour {
	MeshRenderer rend;
	
	void OnDrawGizmosSelected() 
	{
		Gizmos.color = Color.yellow;
		// The renderer is looked up lazily and cached; while none exists the lookup is retried on
		// each gizmo draw, and nothing is drawn.
		if (rend == null) rend = GetComponent<MeshRenderer>();
		if (rend != null) {
			Gizmos.DrawSphere(rend.bounds.center,0.1f);
			Gizmos.DrawWireCube(rend.bounds.center, rend.bounds.size);
		}
	}
}
