/*
 * Animates a wheel model from its WheelCollider. The first descendant transform spins by rpm
 * around the chosen axis. When enabled, the parent turns toward the collider's steer angle at a
 * limited rate, relative to its starting local yaw.
 */
using UnityEngine;

public class VehicleWheel : MonoBehaviour
{
	public GameObject WheelCollider;

	public VehicleWheel.Axis axis;

	public bool AnimateSteering;

	private WheelCollider colliderComponent;

	private Vector3 restingAngles;

	private Transform rotateTransform;

	public bool invertRotation;

	private float targetSteeringAngle;

	public float steeringAngleLerpSpeed = 120f;

	private void Start()
	{
		this.colliderComponent = this.WheelCollider.GetComponent<WheelCollider>();
		// The parent's starting local angles are the base for the steering yaw.
		this.restingAngles = base.transform.parent.localEulerAngles;
		// Index 0 is this object's own transform, so [1] is the first descendant in hierarchy
		// order. The wheel needs at least one child.
		this.rotateTransform = base.GetComponentsInChildren<Transform>()[1];
	}

	private void Update()
	{
		if (this.colliderComponent != null && this.rotateTransform != null)
		{
			this.lerpVisualSteeringAngle();
			if (this.AnimateSteering)
			{
				// Only the parent's local y changes; its x and z keep their current values.
				base.transform.parent.localEulerAngles = new Vector3(base.transform.parent.localEulerAngles.x, this.restingAngles.y + this.targetSteeringAngle, base.transform.parent.localEulerAngles.z);
			}
			switch (this.axis)
			{
			case VehicleWheel.Axis.x_axis:
				// Spins by rpm times -3 degrees per second; invertRotation flips the direction.
				this.rotateTransform.Rotate(Vector3.right, this.colliderComponent.rpm * -3f * Time.deltaTime * ((!this.invertRotation) ? 1f : -1f));
				break;
			case VehicleWheel.Axis.y_axis:
				this.rotateTransform.Rotate(Vector3.up, this.colliderComponent.rpm * -3f * Time.deltaTime * ((!this.invertRotation) ? 1f : -1f));
				break;
			case VehicleWheel.Axis.z_axis:
				this.rotateTransform.Rotate(Vector3.forward, this.colliderComponent.rpm * -3f * Time.deltaTime * ((!this.invertRotation) ? 1f : -1f));
				break;
			}
		}
	}

	/// <summary>
	/// Moves the visual angle toward the collider's steer angle by at most steeringAngleLerpSpeed
	/// degrees per second. At 120 and deltaTime 0.016 the step is 1.92°. Once within one step it
	/// stops rather than snapping onto the exact angle.
	/// </summary>
	private void lerpVisualSteeringAngle()
	{
		float steerAngle = this.colliderComponent.steerAngle;
		float difference = this.targetSteeringAngle - steerAngle;
		float absoluteDifference = Mathf.Abs(difference);
		if (absoluteDifference > this.steeringAngleLerpSpeed * Time.deltaTime)
		{
			if (difference < 0f)
			{
				this.targetSteeringAngle += this.steeringAngleLerpSpeed * Time.deltaTime;
			}
			else
			{
				this.targetSteeringAngle -= this.steeringAngleLerpSpeed * Time.deltaTime;
			}
		}
	}

	public enum Axis
	{
		x_axis,
		y_axis,
		z_axis
	}
}
