/*
 * Fires bullet prefabs on a timed coroutine for as long as Shooting is true. Shoot(true) starts
 * ShootCoroutine unless mShootLock is held. The coroutine holds that lock while it runs, so
 * repeated calls do not start a second loop. Each shot first pays pressure through
 * PlayerInformation, then spawns a volley via ProduceBullet or spaced single bullets via
 * ShootBurst, and advances nextShootTime by ShootPeriod. When Shooting turns false, the loop ends,
 * stops looping muzzle particles and releases the lock. The power-up setters swap the bullet
 * prefab, muzzle effect, clip and period that later shots read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class VehicleGun : IAbstractGun
{
	public GameObject BulletPrefab;

	public GameObject BulletPrefabDD;

	public GameObject BulletPrefabSB;

	public GameObject BulletPrefabST;

	public GameObject BulletsFriendly;

	public bool TrackShotBullets;

	/// <summary>
	/// The prefab each shot spawns. Set from BulletPrefab in Awake and replaced by the
	/// double-damage, sticky and friendly setters.
	/// </summary>
	private GameObject mCurrentlyUsedBullet;

	/// <summary>
	/// Shot bullets, newest first, each removed when its DamagingBullet reports an impact. Only
	/// filled when TrackShotBullets is set.
	/// </summary>
	[HideInInspector]
	public List<GameObject> TrackedBullets;

	public int BulletPerShot = 1;

	public float ShootPeriod;

	public float JitterRange;

	public float BulletBurstInterval;

	public float FanAngle;

	public float ConsumeHealth;

	public float VerticalShootVelocityOffset;

	public Animator GunAnimator;

	public string GunAnimationTrigger;

	public float BulletsInheritOwnerVelocity;

	public float BulletsInheritCameraVelocity = 1f;

	public Rigidbody OwnerRigidbody;

	public bool PlayMuzzleParticles;

	public ParticleSystem[] MuzzleEffect;

	public ParticleSystem[] MuzzleEffectDD;

	public ParticleSystem[] MuzzleEffectRapid;

	public ParticleSystem[] MuzzleEffectSB;

	public ParticleSystem[] MuzzleEffectST;

	public ParticleSystem[] MuzzleEffectSplit;

	public ParticleSystem[] MuzzleEffectFriendly;

	/// <summary>
	/// The muzzle effect set played on each shot. Whichever power-up setter ran last decides it,
	/// and turning any one off returns it to MuzzleEffect.
	/// </summary>
	private ParticleSystem[] mCurrentMuzzleEffect;

	public AudioClip ShootingSound;

	public AudioClip ShootingSoundDD;

	public AudioClip[] AlternateShootingSounds;

	public float AudioPitchBaseOffset;

	public float AudioPitchExtraOffset;

	[HideInInspector]
	public bool Shooting;

	/// <summary>
	/// Held while ShootCoroutine runs, or while SetLock(true) is in force. While held, Shoot(true)
	/// only raises Shooting and does not start a new loop.
	/// </summary>
	private bool mShootLock;

	/// <summary>
	/// Earliest time of the next shot. It persists across stops, so releasing and pressing again
	/// cannot fire faster than ShootPeriod.
	/// </summary>
	private float nextShootTime;

	private ContinuousSound mAudioCont;

	private AudioSource mAudio;

	private bool mSplitMode;

	public Damageable.DamageType GunOwner;

	[HideInInspector]
	public Damageable OwnerDamagable;

	public Vector3 BulletSpawnOffset;

	public Vector3 NoBulletProjectileVelocity;

	public Vector3 NoOwnerRigidbodyVelocity;

	public bool StartInShootingState;

	private PlayerInformation mInfo;

	public bool DontCountBulletsToStats;

	public bool KeepDirectionPlanar;

	/// <summary>
	/// 0.5 during rapid fire, which halves the pressure cost of each shot.
	/// </summary>
	private float pressureConsumtionFactor = 1f;

	public float ConsumePressure = 5f;

	/// <summary>
	/// Stopping coroutines without clearing mShootLock would block every later Shoot(true), so both
	/// are reset here.
	/// </summary>
	private void OnDisable()
	{
		StopAllCoroutines();
		Shooting = false;
		mShootLock = false;
	}

	private void Awake()
	{
		TrackedBullets = new List<GameObject>();
		mAudio = null;
		mAudioCont = GetComponent<ContinuousSound>();
		mAudio = GetComponent<AudioSource>();
		if (mAudio != null)
		{
			mAudio.clip = ShootingSound;
		}
		mCurrentlyUsedBullet = BulletPrefab;
		mCurrentMuzzleEffect = MuzzleEffect;
		// This first shot runs during Awake, before Start sets mInfo. It therefore skips the
		// pressure cost, and its DamagingBullets are marked not to count to stats.
		if (StartInShootingState)
		{
			Shoot(true);
		}
	}

	private void Start()
	{
		mInfo = GetComponentInParent<PlayerInformation>();
		if (OwnerDamagable == null)
		{
			OwnerDamagable = GetComponentInParent<Damageable>();
		}
		// Lets the first shot after start fire immediately.
		nextShootTime = Time.time;
	}

	public override void Shoot(bool shoot)
	{
		// A repeat Shoot(true) while already shooting only refreshes the continuous sound.
		// Shoot(false) just lowers the flag, and the running loop exits on its next check.
		if (shoot && !Shooting)
		{
			Shooting = true;
			if (!mShootLock)
			{
				StopAllCoroutines();
				if (base.gameObject.activeInHierarchy)
				{
					StartCoroutine(ShootCoroutine());
				}
			}
		}
		else if (!shoot)
		{
			Shooting = false;
		}
		if (mAudioCont != null)
		{
			mAudioCont.SetSoundState(shoot);
		}
	}

	/// <summary>
	/// Restarts the loop regardless of the lock. It only fires if Shooting is already true.
	/// </summary>
	public override void StartShooting()
	{
		StopAllCoroutines();
		StartCoroutine(ShootCoroutine());
	}

	public override bool ShootingState()
	{
		return Shooting;
	}

	public override void SetShootingState(bool state)
	{
		Shooting = state;
	}

	/// <summary>
	/// Expects a non-null ownerDamageable. The rigidbody used for velocity inheritance only changes
	/// if the owner has one on the same object.
	/// </summary>
	public override void SetGunOwner(Damageable.DamageType owner, Damageable ownerDamageable)
	{
		GunOwner = owner;
		OwnerDamagable = ownerDamageable;
		Rigidbody component = ownerDamageable.gameObject.GetComponent<Rigidbody>();
		if (component != null)
		{
			OwnerRigidbody = component;
		}
	}

	private void ProduceBullet(Quaternion bulletOrientation, int bulletCount, float advanceTime)
	{
		// A single jitter value is shared by every bullet in this call, so the whole fan turns
		// together.
		float jitter = Random.Range(-JitterRange, JitterRange);
		float angle = FanAngle * -0.5f;
		// Bullets start at -FanAngle/2 and step FanAngle/count about the gun's up axis. For
		// example, FanAngle 30 with 3 bullets gives -15, -5 and 5. A single bullet sits at
		// -FanAngle/2.
		float angleStep = FanAngle / (float)bulletCount;
		for (int i = 0; i < bulletCount; i++)
		{
			GameObject bullet = mCurrentlyUsedBullet.Spawn(base.transform.position + base.transform.TransformDirection(BulletSpawnOffset), bulletOrientation * Quaternion.AngleAxis(jitter + angle, base.transform.up));
			angle += angleStep;
			DamagingBullet damagingBullet = bullet.GetComponent<DamagingBullet>();
			if (damagingBullet != null)
			{
				damagingBullet.DontCountToStats = DontCountBulletsToStats;
				damagingBullet.BulletOwner = GunOwner;
				if (mInfo == null)
				{
					damagingBullet.DontCountToStats = true;
				}
				// In camera-velocity mode, the camera's scaled velocity replaces the owner's
				// rigidbody velocity, and the fixed NoOwnerRigidbodyVelocity is added on top.
				if (FollowTargetCamera.UseCameraVelocityForBullets && BulletsInheritCameraVelocity > 0f)
				{
					damagingBullet.VelocityOffset = FollowTargetCamera.instance.ScaledVelocity * BulletsInheritCameraVelocity + NoOwnerRigidbodyVelocity * BulletsInheritOwnerVelocity;
				}
				else if (BulletsInheritOwnerVelocity > 0f)
				{
					// Only horizontal owner velocity is inherited. The NaN check falls back to the
					// fixed velocity when the rigidbody reports an invalid value.
					if (OwnerRigidbody != null && !float.IsNaN(OwnerRigidbody.velocity.x))
					{
						damagingBullet.VelocityOffset = new Vector3(OwnerRigidbody.velocity.x, 0f, OwnerRigidbody.velocity.z) * BulletsInheritOwnerVelocity;
					}
					else
					{
						damagingBullet.VelocityOffset = NoOwnerRigidbodyVelocity * BulletsInheritOwnerVelocity;
					}
				}
				damagingBullet.VelocityOffset.y += VerticalShootVelocityOffset;
				damagingBullet.Init();
				// Pushes a late-spawned bullet along its path by how late it is. For example, 0.02
				// s late at Speed 50 moves it 1 unit forward.
				if (advanceTime > 0f)
				{
					bullet.transform.position += bullet.transform.forward * advanceTime * damagingBullet.Speed;
				}
			}
			else
			{
				Rigidbody projectileBody = bullet.GetComponent<Rigidbody>();
				if (projectileBody != null)
				{
					if (OwnerRigidbody != null)
					{
						// Projectiles without a DamagingBullet get NoBulletProjectileVelocity,
						// read in the gun's local space, plus the owner's horizontal velocity.
						projectileBody.velocity = base.transform.TransformDirection(NoBulletProjectileVelocity) + new Vector3(OwnerRigidbody.velocity.x, 0f, OwnerRigidbody.velocity.z) * BulletsInheritOwnerVelocity;
					}
					else
					{
						projectileBody.velocity = base.transform.TransformDirection(NoBulletProjectileVelocity) + NoOwnerRigidbodyVelocity * BulletsInheritOwnerVelocity;
					}
				}
			}
			// The Contains check keeps the same object from being listed or subscribed twice.
			if (TrackShotBullets && !TrackedBullets.Contains(bullet))
			{
				TrackedBullets.Insert(0, bullet);
				DamagingBullet trackedBullet = bullet.GetComponent<DamagingBullet>();
				if (trackedBullet != null)
				{
					trackedBullet.OnImpact.AddListener(TrackedBulletImpacktListener);
				}
			}
		}
		if (GunAnimator != null)
		{
			GunAnimator.SetTrigger(GunAnimationTrigger);
		}
		if (mAudio != null)
		{
			// For example, with base offset 0.05 and extra offset 0.1, the pitch lands between
			// 1.03 and 1.17.
			float p = Random.Range(0.98f - AudioPitchBaseOffset, 1.02f + AudioPitchBaseOffset) + AudioPitchExtraOffset;
			mAudio.pitch = p;
			if (AlternateShootingSounds != null && AlternateShootingSounds.Length > 0)
			{
				mAudio.clip = AlternateShootingSounds[Random.Range(0, AlternateShootingSounds.Length)];
			}
			mAudio.Play();
		}
		// Health is charged once per call. A volley costs it once, a burst costs it per bullet,
		// and split mode costs it three times.
		if (ConsumeHealth > 0f && OwnerDamagable != null)
		{
			OwnerDamagable.Damage(ConsumeHealth, GunOwner, false, true, false, true);
		}
		ParticleSystem[] array = mCurrentMuzzleEffect;
		foreach (ParticleSystem particleSystem in array)
		{
			if (!(particleSystem != null))
			{
				continue;
			}
			// Looping particles keep playing until the shooting loop ends. Otherwise each shot
			// emits a single particle.
			if (PlayMuzzleParticles)
			{
				particleSystem.Play();
			}
			else
			{
				particleSystem.Emit(1);
			}
		}
	}

	private void TrackedBulletImpacktListener(GameObject bullet)
	{
		DamagingBullet component = bullet.GetComponent<DamagingBullet>();
		if (component != null)
		{
			component.OnImpact.RemoveListener(TrackedBulletImpacktListener);
		}
		if (TrackedBullets.Contains(bullet))
		{
			TrackedBullets.Remove(bullet);
		}
	}

	private IEnumerator ShootBurst(Quaternion bulletOrientation)
	{
		// A local timeline shadowing the field. Bullets are spaced BulletBurstInterval apart, and
		// each is advanced by how late its frame came.
		float nextShootTime = Time.time;
		int i = 0;
		while (i < BulletPerShot)
		{
			ProduceBullet(bulletOrientation, 1, Time.time - nextShootTime);
			nextShootTime += BulletBurstInterval;
			while (Time.time < nextShootTime)
			{
				yield return null;
			}
			i++;
		}
	}

	private void Update()
	{
		// Flattens the gun's forward onto the horizontal plane every frame, which removes any
		// pitch.
		if (KeepDirectionPlanar)
		{
			Vector3 position;
			Vector3 forward = base.transform.forward;
			position = new Vector3(forward.x, 0f, base.transform.forward.z);
			base.transform.LookAt(base.transform.position + position);
		}
	}

	private IEnumerator ShootCoroutine()
	{
		mShootLock = true;
		// Enforces the remaining period from the previous shooting session before the first shot.
		while (Time.time < nextShootTime)
		{
			yield return null;
		}
		nextShootTime = Time.time;
		while (Shooting)
		{
			// Fires every shot whose time has passed, so a long frame can release several. For
			// example, with period 0.05 and a frame arriving 0.12 s late, shots go out advanced by
			// 0.12, 0.07 and 0.02, and the next is due 0.03 s later.
			while (Time.time >= nextShootTime && Shooting)
			{
				if (mInfo != null)
				{
					// Without enough pressure, it waits half a period, pushes the schedule back by
					// the same amount, and tries again.
					while (!mInfo.TryToConsumePressure(ConsumePressure * pressureConsumtionFactor))
					{
						nextShootTime += ShootPeriod * 0.5f;
						float continueShootingTime = Time.time + ShootPeriod * 0.5f;
						while (Time.time < continueShootingTime)
						{
							yield return null;
						}
					}
				}
				if (BulletBurstInterval > 0f)
				{
					StartCoroutine(ShootBurst(base.transform.rotation));
					if (mSplitMode)
					{
						StartCoroutine(ShootBurst(base.transform.rotation * Quaternion.AngleAxis(-20f, base.transform.up)));
						StartCoroutine(ShootBurst(base.transform.rotation * Quaternion.AngleAxis(20f, base.transform.up)));
					}
				}
				else
				{
					ProduceBullet(base.transform.rotation, BulletPerShot, Time.time - nextShootTime);
					if (mSplitMode)
					{
						ProduceBullet(base.transform.rotation * Quaternion.AngleAxis(-20f, base.transform.up), BulletPerShot, Time.time - nextShootTime);
						ProduceBullet(base.transform.rotation * Quaternion.AngleAxis(20f, base.transform.up), BulletPerShot, Time.time - nextShootTime);
					}
				}
				// A slowed owner fires at 1.5 times the period, for example every 0.3 s instead of
				// 0.2 s.
				if (mInfo != null && mInfo.IsSlowedDown)
				{
					nextShootTime += ShootPeriod * 1.5f;
				}
				else
				{
					nextShootTime += ShootPeriod;
				}
			}
			yield return null;
		}
		if (PlayMuzzleParticles)
		{
			ParticleSystem[] array = mCurrentMuzzleEffect;
			foreach (ParticleSystem ps in array)
			{
				if (ps != null)
				{
					ps.Stop();
				}
			}
		}
		mShootLock = false;
		yield return null;
	}

	public override void SetDoubleDamage(bool active)
	{
		mCurrentlyUsedBullet = ((!active) ? BulletPrefab : (BulletPrefabDD ?? BulletPrefab));
		mCurrentMuzzleEffect = ((!active) ? MuzzleEffect : (MuzzleEffectDD ?? MuzzleEffect));
		// The clip only switches when a double-damage clip is assigned.
		if (mAudio != null && ShootingSoundDD != null)
		{
			mAudio.clip = ((!active) ? ShootingSound : ShootingSoundDD);
		}
		if (mAudioCont != null)
		{
			mAudioCont.SetAlternativeSoundState(active);
		}
	}

	public override void SetRapidFire(bool active)
	{
		mCurrentMuzzleEffect = ((!active) ? MuzzleEffect : (MuzzleEffectRapid ?? MuzzleEffect));
		// Each call rescales the stored period. True then false restores it, but two true calls in
		// a row leave it at a quarter. With the half-period and half-cost factor together,
		// pressure spent per second stays the same.
		ShootPeriod *= ((!active) ? 2f : 0.5f);
		pressureConsumtionFactor = ((!active) ? 1f : 0.5f);
	}

	public override void SetSplitFire(bool active)
	{
		mCurrentMuzzleEffect = ((!active) ? MuzzleEffect : (MuzzleEffectSplit ?? MuzzleEffect));
		mSplitMode = active;
	}

	public override void SetStickyBullets(bool active)
	{
		mCurrentMuzzleEffect = ((!active) ? MuzzleEffect : (MuzzleEffectST ?? MuzzleEffect));
		mCurrentlyUsedBullet = ((!active) ? BulletPrefab : (BulletPrefabST ?? BulletPrefab));
	}

	public override void SetLock(bool locked)
	{
		// Also cancels bursts in flight. Passing false frees Shoot(true) to start a new loop.
		StopAllCoroutines();
		Shooting = false;
		mShootLock = locked;
	}

	public override void SetFriendly(bool friendly, Damageable.DamageType GunOwner = Damageable.DamageType.unknown)
	{
		// The parameter shadows the field, and the field is only overwritten when a nonzero owner
		// value is passed.
		if (GunOwner != 0)
		{
			this.GunOwner = GunOwner;
		}
		if (friendly && BulletsFriendly != null)
		{
			mCurrentlyUsedBullet = BulletsFriendly;
		}
		else if (!friendly && BulletPrefab != null)
		{
			mCurrentlyUsedBullet = BulletPrefab;
		}
		QuencherStream componentInChildren = GetComponentInChildren<QuencherStream>();
		if (componentInChildren != null)
		{
			componentInChildren.SetFriendly(friendly);
		}
		// Looping effects are stopped before the swap, since the old set would otherwise keep
		// playing.
		if (PlayMuzzleParticles)
		{
			ParticleSystem[] array = mCurrentMuzzleEffect;
			foreach (ParticleSystem particleSystem in array)
			{
				if (particleSystem != null)
				{
					particleSystem.Stop();
				}
			}
		}
		mCurrentMuzzleEffect = ((!friendly) ? MuzzleEffect : (MuzzleEffectFriendly ?? MuzzleEffect));
	}
}
