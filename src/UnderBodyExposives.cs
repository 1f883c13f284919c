/*
 * Fires a one-shot blast under the vehicle on Use. If the cooldown is over, the blast costs less
 * than the remaining health and pressure can be paid, it launches the vehicle, plays sound and
 * particles, and damages and pushes nearby non-player bodies. Finally it applies the self-damage.
 * The Cooldown coroutine counts mCurrentCooldown down each frame and drives the "empty" and
 * "reload" animator triggers. ICooldown reads that countdown as a fraction, and OnDisable clears
 * it.
 */
using System;
using DG.Tweening;
using Rewired;
using UnityEngine;

public class UnderBodyExposives : MonoBehaviour, ICooldown
{
	public float CooldownTime;

	public float PushForce;

	public Vector3 PushDirection;

	public float DamageOnUse;

	public float PressureOnUse;

	/// <summary>
	/// Scales BlastForce for hit bodies that carry a DamagingBullet. At the default 5E-10, a
	/// BlastForce of 1000 gives them an impulse of only 5E-7, so bullets are barely pushed.
	/// </summary>
	public float BulletForceFactor = 5E-10f;

	public float BlastForce;

	public LayerMask RaycastLayermask;

	public float EnemyDamage;

	public float ExplosionRadius;

	public Animator[] TriggeredAnimators;

	public float ReloadDuration;

	public LayerMask hitObjectsLayermask;

	public ParticleSystem[] Particles;

	private PlayerInformation mInfo;

	private Damageable mDamagable;

	private Rigidbody mRigidbody;

	private float mCurrentCooldown;

	/// <summary>
	/// Set in Start from which player owns the vehicle. If the owner is neither player, it keeps
	/// the enum's default value.
	/// </summary>
	private Damageable.DamageType mOwner;

	/// <summary>
	/// Ground height plus one, taken from the last downward raycast that hit. It keeps its old
	/// value when the ray finds nothing within 20 units.
	/// </summary>
	private float mTrackHeight = 1f;

	private VehicleControler mVehicle;

	/// <summary>
	/// Set once "reload" has fired for the current cooldown, so each cooldown sends the trigger
	/// only once.
	/// </summary>
	private bool animationsTriggered;

	/// <summary>
	/// Fraction of the cooldown still left. For example, with CooldownTime 4 and 1 second left, it
	/// returns 0.25, and it returns 0 once the countdown ends.
	/// </summary>
	float ICooldown.Cooldown()
	{
		return mCurrentCooldown / CooldownTime;
	}

	private void Start()
	{
		mInfo = GetComponentInParent<PlayerInformation>();
		mVehicle = GetComponentInParent<VehicleControler>();
		if (mInfo == PlayerInformation.playerOne)
		{
			mOwner = Damageable.DamageType.playerOne;
		}
		else if (mInfo == PlayerInformation.playerTwo)
		{
			mOwner = Damageable.DamageType.playerTwo;
		}
	}

	private void OnDisable()
	{
		mCurrentCooldown = 0f;
		StopCoroutine(Cooldown());
		// If the object is disabled mid-cooldown before "reload" fired, this sends it now so the
		// animators are not left in the empty state.
		if (!animationsTriggered)
		{
			animationsTriggered = true;
			Animator[] triggeredAnimators = TriggeredAnimators;
			foreach (Animator animator in triggeredAnimators)
			{
				animator.SetTrigger("reload");
			}
		}
	}

	public void Use()
	{
		if (mDamagable == null)
		{
			mDamagable = GetComponentInParent<Damageable>();
		}
		if (mRigidbody == null)
		{
			mRigidbody = GetComponentInParent<Rigidbody>();
		}
		// The checks short-circuit in order, so pressure is only consumed once the cooldown is
		// over and DamageOnUse is strictly below current health. That means the self-damage can
		// never bring health to zero.
		if (!(mCurrentCooldown <= 0f) || !(DamageOnUse < mDamagable.Health) || !mInfo.TryToConsumePressure(PressureOnUse))
		{
			return;
		}
		GenericSingletonBehaviour<AchievementManager>.Instance.OnExplosionTriggered(mInfo);
		mCurrentCooldown = CooldownTime;
		StartCoroutine(Cooldown());
		// PushDirection.x scales world up and .y scales the vehicle's forward. For example, with
		// (1, 0.5) and PushForce 10, velocity changes by 10 up and 5 forward, regardless of mass.
		mRigidbody.AddForce(((Vector3.up * PushDirection.x + base.transform.forward * PushDirection.y) * PushForce), ForceMode.VelocityChange);
		AudioSource audioSource = GetComponent<AudioSource>();
		audioSource.pitch = UnityEngine.Random.Range(0.95f, 1.05f);
		audioSource.Play();
		RaycastHit hitInfo;
		if (Physics.Raycast(base.transform.position, Vector3.down, out hitInfo, 20f, (int)RaycastLayermask))
		{
			mTrackHeight = hitInfo.point.y + 1f;
		}
		ParticleSystem[] particles = Particles;
		foreach (ParticleSystem particleSystem in particles)
		{
			particleSystem.Play();
			// When grounded, particles sit on the track surface found by the raycast. Otherwise
			// they sit at the vehicle's own position.
			if (mVehicle.isGrounded)
			{
				particleSystem.transform.position = new Vector3(base.transform.position.x, mTrackHeight, base.transform.position.z);
			}
			else
			{
				particleSystem.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z);
			}
			particleSystem.transform.LookAt(Vector3.down);
		}
		DamageEnemies();
		if (!(DamageOnUse > 0f))
		{
			return;
		}
		// Self-damage is halved while mid-air, for example 20 becomes 10.
		if (mVehicle.isMidAir)
		{
			mDamagable.Damage(DamageOnUse * 0.5f, Damageable.DamageType.unknown, audio: true, force: false, forceStagger: true, knockBack: false);
		}
		else
		{
			mDamagable.Damage(DamageOnUse, Damageable.DamageType.unknown, audio: true, force: false, forceStagger: true, knockBack: false);
		}
	}

	private void DamageEnemies()
	{
		LevelInfo.Instance.CountBullet(mOwner, false, false);
		// Sweeps a sphere of ExplosionRadius a short 0.1 units upward and includes trigger
		// colliders. Each hit collider is handled separately, so a body reached through several
		// colliders is damaged and pushed once per collider.
		RaycastHit[] hits = Physics.SphereCastAll(base.transform.position, ExplosionRadius, Vector3.up, 0.1f, hitObjectsLayermask, QueryTriggerInteraction.Collide);
		if (hits == null)
		{
			return;
		}
		for (int i = 0; i < hits.Length; i++)
		{
			Rigidbody hitRigidbody = hits[i].collider.GetComponentInParent<Rigidbody>();
			if (hitRigidbody == null)
			{
				continue;
			}
			PlayerInformation playerInfo = hitRigidbody.GetComponent<PlayerInformation>();
			// Bodies carrying PlayerInformation, including this vehicle, are skipped entirely: no
			// damage and no push.
			if (!(playerInfo != null))
			{
				Damageable damageable = hitRigidbody.GetComponent<Damageable>();
				if (damageable != null)
				{
					float distance = Vector3.Distance(base.transform.position, damageable.transform.position);
					// Mathf.Lerp clamps t to 0..1. With radius 10 and distance 5, t is 1 and the
					// hit takes full EnemyDamage. At distance 8, t is 0.25, giving 0.3E + 0.25 ×
					// 0.7E = 0.475E.
					float t = (ExplosionRadius - distance) / distance;
					float damage = Mathf.Lerp(EnemyDamage * 0.3f, EnemyDamage, t);
					damageable.Damage(damage, mOwner, false, true, false, true);
				}
				DamagingBullet bullet = hitRigidbody.GetComponent<DamagingBullet>();
				hitRigidbody.AddExplosionForce(BlastForce * ((!(bullet != null)) ? 1f : BulletForceFactor), base.transform.position, ExplosionRadius, 0.25f, ForceMode.Impulse);
			}
		}
	}

	private System.Collections.IEnumerator Cooldown()
	{
		Animator[] triggeredAnimators = TriggeredAnimators;
		foreach (Animator animator in triggeredAnimators)
		{
			animator.SetTrigger("empty");
		}
		// "reload" fires once ReloadDuration seconds have passed since use. For example, with
		// CooldownTime 5 and ReloadDuration 1.5, it fires when 3.5 seconds remain.
		float reloadMoment = CooldownTime - ReloadDuration;
		animationsTriggered = false;
		// The countdown depends on mCurrentCooldown, so zeroing it elsewhere ends this loop on the
		// next frame.
		while (mCurrentCooldown > 0f)
		{
			mCurrentCooldown -= Time.deltaTime;
			if (mCurrentCooldown <= reloadMoment && !animationsTriggered)
			{
				animationsTriggered = true;
				Animator[] array = TriggeredAnimators;
				foreach (Animator animator2 in array)
				{
					animator2.SetTrigger("reload");
				}
			}
			yield return null;
		}
	}

	public bool EnoughPressureToStart()
	{
		// Returns false until Start has found a PlayerInformation.
		return (bool)mInfo && mInfo.HasEnoughPressure(PressureOnUse);
	}
}
