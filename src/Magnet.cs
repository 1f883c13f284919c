/*
 * Player ability that pulls each magnetizable vehicle toward a point in front of it. The pull
 * lasts Duration seconds after Use pays pressure, and a cooldown follows. Use starts the effects
 * and MagnetizeVehicles, and schedules DeactivateMagnet through Invoke. Deactivation ends the pull
 * loop by clearing mActive and starts the Cooldown coroutine.
 */
using UnityEngine;
using System.Collections;

public class Magnet : MonoBehaviour, ICooldown
{
	public Animator MagnetEffect;
	public Animator MagnetWiggle;
	public float Duration;
	public float CooldownTime;
	public float ConsumedPressure;
	public float MagnetForce;

	public ParticleSystem MagnetParticles;

	bool mActive;
	PlayerInformation mInfo;
	float mCurrentCooldown;

	float ICooldown.Cooldown()
	{
		// Cooldown is set to the full time at activation and only counts down after deactivation,
		// so this reads 1 while the magnet is active.
		return mCurrentCooldown / CooldownTime;
	}

	void Start()
	{
		mInfo = GetComponentInParent<PlayerInformation> ();
	}

	void OnEnable()
	{
		StartCoroutine (Cooldown ());
	}

	void OnDisable()
	{
		var em = MagnetParticles.emission;
		em.enabled = false;
		CancelInvoke ("DeactivateMagnet");
		// Passing false ends the pull without starting a cooldown, and the next line then clears
		// any remaining cooldown.
		DeactivateMagnet (false);
		mCurrentCooldown = 0f;
	}

	public void ActivateMagnet()
	{
		MagnetEffect.SetTrigger ("MagnetOn");

		MagnetWiggle.SetTrigger ("wiggle");
        
		var em = MagnetParticles.emission;
		em.enabled = true;
		mActive = true;
		StartCoroutine (MagnetizeVehicles ());
        
		var audio = GetComponent<AudioSource>();
		audio.pitch = 1;
		audio.time = 0f;
		audio.Play();
	}

	public void DeactivateMagnet()
	{
		DeactivateMagnet (true);
	}

	public void DeactivateMagnet(bool setCooldown)
	{
		var em = MagnetParticles.emission;
		em.enabled = false;

		MagnetEffect.SetTrigger ("MagnetOff");

		mActive = false;
		if(setCooldown)
			StartCoroutine (Cooldown ());
	}

	public void Use()
	{
		if (!mActive && mCurrentCooldown <= 0f)
		{
			if (mInfo.TryToConsumePressure (ConsumedPressure)) 
			{
				ActivateMagnet ();
				mCurrentCooldown = CooldownTime;
				Invoke ("DeactivateMagnet", Duration);
			}
		}

	}

	IEnumerator Cooldown()
	{
		while (mCurrentCooldown > 0f)
		{
			mCurrentCooldown -= Time.deltaTime;
			yield return null;
		}
	}

	IEnumerator MagnetizeVehicles()
	{
		// The vehicle list is taken once per activation, so vehicles spawned while the magnet is
		// active are not pulled.
		var vehicles = FindObjectsOfType<VehicleControler> ();
		while (mActive)
		{
			// The pull target lies 6 units ahead of the magnet and 1 unit below it.
			Vector3 targetPosition = transform.position + transform.forward * 6 - transform.up;
			foreach (var vc in vehicles) 
			{
				if( vc!= null && vc.IsMagnetizeable )
				{
					float distance = Vector3.Distance( targetPosition, vc.transform.position );
					float factor = MagnetForce;
					// Full force within 20 units; beyond that it falls off, e.g. at 30 it is
					// MagnetForce / 10. Between 20 and 21 the divisor is held at 1 so the force
					// never exceeds MagnetForce.
					if (distance > 20)
					{
						factor /= Mathf.Max (1f, distance - 20);
					}
					else if (distance < 1)
					{
						// Vehicles within 1 unit of the target get no force, so they are not
						// pushed past it.
						factor = 0;
					}
				
					Vector3 direction = (targetPosition - vc.transform.position).normalized;
					vc.gameObject.GetComponent<Rigidbody>().AddForce(direction * factor, ForceMode.Impulse);
				}
			}
			yield return null;
		}
	}

	public bool EnoughPressureToStart()
	{
		return mInfo && mInfo.HasEnoughPressure (ConsumedPressure);
	}
}
