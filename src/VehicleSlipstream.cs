/*
 * Builds a slipstream while something tagged as an enemy is straight ahead. Each frame, forward
 * raycasts from several offsets raise or lower an intensity between 0 and 1. That intensity sets
 * the particle emission rate and, through a curve, the parent vehicle's extra torque. Levels that
 * turn slipstream off deactivate the object in Start.
 */
using UnityEngine;

public class VehicleSlipstream : MonoBehaviour
{
	public LayerMask RayTestMask;

	public float IntensityIncreaseFactor;

	public float IntensityDecreaseFactor;

	public float Distance;

	public ParticleSystem StreamParticles;

	public VehicleControler ParentVehicle;

	public AnimationCurve IncreasedTorque;

	public Vector3[] RayOriginOffsets;

	private ParticleSystem.EmissionModule mEmission;

	private float mIntensity;

	private ParticleSystem.MinMaxCurve mRate = default(ParticleSystem.MinMaxCurve);

	private void Awake()
	{
		// The emission module is cached once and its rate is rewritten every frame.
		this.mEmission = this.StreamParticles.emission;
	}

	private void Start()
	{
		if (LevelInfo.Instance.DisableSlipstream)
		{
			base.gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		bool enemyAhead = false;
		foreach (Vector3 offset in this.RayOriginOffsets)
		{
			RaycastHit hit;
			if (Physics.Raycast(base.transform.position + offset, base.transform.forward, out hit, this.Distance, this.RayTestMask.value))
			{
				// A hit counts only when the hit collider's root object has the enemy tag, and one
				// such hit among all rays is enough.
				enemyAhead = (enemyAhead || hit.collider.transform.root.gameObject.CompareTag("enemy"));
			}
		}
		if (enemyAhead)
		{
			// The intensity changes at a per-second rate, then is clamped to 0..1.
			this.mIntensity += Time.deltaTime * this.IntensityIncreaseFactor;
		}
		else
		{
			this.mIntensity -= Time.deltaTime * this.IntensityDecreaseFactor;
		}
		this.mIntensity = Mathf.Clamp01(this.mIntensity);
		// Emission maximum scales to 50 at full intensity: 0.5 gives 25.
		this.mRate.constantMax = this.mIntensity * 50f;
		this.mEmission.rate = this.mRate;
		// Written every frame, so the vehicle's torque bonus falls back through the curve as the
		// intensity drops.
		this.ParentVehicle.IncreasedTorque = this.IncreasedTorque.Evaluate(this.mIntensity);
	}
}
