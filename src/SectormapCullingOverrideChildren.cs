using UnityEngine;

public class SectormapCullingOverrideChildren : MonoBehaviour
{
	// These bounds are relative to this transform's position; no scale is applied to them
	public Bounds bounds = new Bounds(Vector3.zero, Vector3.one * 20f);
}
