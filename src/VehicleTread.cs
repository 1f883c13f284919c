/*
 * Scrolls a tread texture so it seems to move with the vehicle. Speed comes from a linked wheel
 * collider's rpm when there is one, otherwise from how far the object moved since the last frame.
 * The offset goes along the chosen UV axis of the main texture.
 */
using UnityEngine;

public class VehicleTread : MonoBehaviour
{
	public GameObject WheelCollider;

	public VehicleTread.UVAxis axisUv = VehicleTread.UVAxis.y_axis;

	public float SpeedFactor = 0.001f;

	private WheelCollider colliderComponent;

	private Vector3 previousPosition;

	private Renderer rend;

	private float mThreadOffset;

	private void Start()
	{
		this.previousPosition = base.transform.position;
		if (this.WheelCollider != null)
		{
			this.colliderComponent = this.WheelCollider.GetComponent<WheelCollider>();
		}
		// Setting offsets through material each frame works on the renderer's own material
		// instance, not the shared asset.
		this.rend = base.GetComponent<MeshRenderer>();
	}

	private void Update()
	{
		if (this.colliderComponent != null)
		{
			// rpm 500, factor 0.001 and deltaTime 0.02 advance the offset by 0.01 per frame.
			this.mThreadOffset += this.colliderComponent.rpm * this.SpeedFactor * Time.deltaTime;
		}
		else
		{
			// Without a collider, distance moved is scaled by 1000 and also by deltaTime.
			this.mThreadOffset += Vector3.Distance(base.transform.position, this.previousPosition) * 1000f * this.SpeedFactor * Time.deltaTime;
			this.previousPosition = base.transform.position;
		}
		if (this.axisUv == VehicleTread.UVAxis.y_axis)
		{
			this.rend.material.SetTextureOffset("_MainTex", new Vector2(0f, this.mThreadOffset));
		}
		else
		{
			this.rend.material.SetTextureOffset("_MainTex", new Vector2(this.mThreadOffset, 0f));
		}
		// Wrapping happens after the offset is applied and only upward; a negative rpm lets the
		// offset go below 0 without wrapping.
		if (this.mThreadOffset >= 1f)
		{
			this.mThreadOffset -= 1f;
		}
	}

	public enum UVAxis
	{
		x_axis,
		y_axis
	}
}
