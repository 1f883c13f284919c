/*
 * Runs a timed shield paid for up front with ConsumePressurePerSecond × Duration pressure. While
 * it lasts, the owner is invincible, the shield collider is on, and non-melee damage reports are
 * converted into pressure and capped healing. UseShield activates the shield, waits until
 * mDeactivateAtTime and deactivates it. Deactivation starts the cooldown that both Use and the
 * ICooldown fraction read.
 */
using DG.Tweening;
using UnityEngine;

public class VehicleShield : MonoBehaviour, ICooldown
{
	public Animator ShieldEffect;

	public Collider ShieldCollider;

	public float Duration;

	public float ConsumePressurePerSecond;

	public float ConvertDamageToPressureFactor;

	public float ConvertDamageToHealthFactor;

	public float CooldownDuration;

	public float MaxHealingPerShieldUsage = 50f;

	private bool mActive;

	public PlayerInformation mInfo;

	private Damageable mDamagable;

	private VehicleControler mVehicleControler;

	private float mDeactivateAtTime;

	private float mCooldownUntilTime;

	private float healingPerShieldUsage;

	/// <summary>
	/// Returns 1 while the shield is up, then the fraction of cooldown left. For example, with
	/// CooldownDuration 8 and 2 seconds left, it returns 0.25.
	/// </summary>
	float ICooldown.Cooldown()
	{
		if (mActive)
		{
			return 1f;
		}
		if (Time.time > mCooldownUntilTime)
		{
			return 0f;
		}
		return (mCooldownUntilTime - Time.time) / CooldownDuration;
	}

	private void Start()
	{
		mInfo = GetComponentInParent<PlayerInformation>();
		mVehicleControler = base.transform.root.GetComponent<VehicleControler>();
	}

	private void OnDisable()
	{
		DeactivateShield();
		// Clearing the cooldown set by DeactivateShield lets the shield be used immediately after
		// re-enabling.
		mCooldownUntilTime = 0f;
		ShieldEffect.transform.localScale = Vector3.zero;
	}

	public void ActivateShield()
	{
		if (mDamagable == null)
		{
			mDamagable = GetComponentInParent<Damageable>();
		}
		mDamagable.SetInvincible(true, true);
		// Removing the handler before adding it keeps repeated activations from subscribing it
		// twice.
		mDamagable.OnPotentialDamageRecieved -= PotentialDamageRecieved;
		mDamagable.OnPotentialDamageRecieved += PotentialDamageRecieved;
		ShieldEffect.SetTrigger("ShieldOn");
		ShieldCollider.enabled = true;
		mActive = true;
		AudioSource component = GetComponent<AudioSource>();
		component.pitch = 1f;
		component.time = 0f;
		component.Play();
		if (mVehicleControler != null)
		{
			mVehicleControler.RestoreCenterOfMass();
		}
	}

	public void DeactivateShield()
	{
		if ((bool)mDamagable)
		{
			mDamagable.SetInvincible(inv: false);
			mDamagable.OnPotentialDamageRecieved -= PotentialDamageRecieved;
		}
		ShieldEffect.SetTrigger("ShieldOff");
		ShieldCollider.enabled = false;
		mActive = false;
		AudioSource component = GetComponent<AudioSource>();
		// A negative pitch starting at one second plays the activation sound backwards.
		component.pitch = -1.5f;
		component.time = 1f;
		component.Play();
		if (mVehicleControler != null)
		{
			mVehicleControler.RestoreCenterOfMass();
		}
		mCooldownUntilTime = Time.time + CooldownDuration;
	}

	public void Use()
	{
		if (Time.time > mCooldownUntilTime)
		{
			mDeactivateAtTime = Time.time + Duration;
			if (!mActive && mInfo.TryToConsumePressure(ConsumePressurePerSecond * Duration))
			{
				StartCoroutine(UseShield());
			}
		}
	}

	public void Release()
	{
	}

	private System.Collections.IEnumerator UseShield()
	{
		ActivateShield();
		// The healing cap counts per activation.
		healingPerShieldUsage = 0f;
		while (Time.time < mDeactivateAtTime)
		{
			yield return null;
		}
		DeactivateShield();
	}

	public void PotentialDamageRecieved(float value, bool meeleDamage)
	{
		if (!meeleDamage)
		{
			if (value * ConvertDamageToPressureFactor != 0f)
			{
				mInfo.Pressure += value * ConvertDamageToPressureFactor;
			}
			// The cap is checked before adding, so the last heal can overshoot it. For example, at
			// cap 50 with 48 already healed, a conversion of 10 brings the total to 58.
			if (value * ConvertDamageToHealthFactor != 0f && healingPerShieldUsage <= MaxHealingPerShieldUsage)
			{
				float num = value * ConvertDamageToHealthFactor;
				healingPerShieldUsage += num;
				mDamagable.Health += num;
			}
		}
	}

	public bool EnoughPressureToStart()
	{
		// Returns false until Start has found a PlayerInformation, and uses the same cost that Use
		// charges.
		return (bool)mInfo && mInfo.HasEnoughPressure(ConsumePressurePerSecond * Duration);
	}
}
