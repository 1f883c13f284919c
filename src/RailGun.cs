/*
 * A beam weapon driven by a coroutine. Shoot(true) sets Shooting and starts ShootCoroutine unless
 * mShootLock shows a loop is already running. Each loop pays pressure when a PlayerInformation was
 * found, optionally charges, then calls FireRay. FireRay raycasts to break Destructable parts and
 * briefly enables the trigger colliders, so OnTriggerEnter and the proxy colliders send hits
 * through HitTarget, which damages each Damageable at most once per shot. Update keeps the line
 * renderers aimed each frame, and the power-up setters scale Damage and ShootPeriod in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RailGun : IAbstractGun
{
	public float			ShootPeriod;
	public float			Damage;
	public float			RayRange;
	public float			ConsumePressure;
	public Vector3			RayOriginOffset;
	public LayerMask		EvironmentLayermask;
	public LayerMask		ObjectsLayermask;
	public string[]			IgnoreTags;
	public string[]			FriendlyIgnoreTags;

	public ParticleSystem	Particles;
	public GameObject		HitEffect;
	public GameObject		AimLine;
	public Material			DefaultMaterial;
	public Material			DD_Material;
	public Material			Sticky_Material;

	public GameObject[]		SplitColliders;
	public LineRenderer[]	SplitRayLines;
	public ParticleSystem[]	SpitParticles;
	public GameObject[]		SplitAimLines;
	public ParticleSystem[]	SplitChargeParticles;

	public Animator			GunAnimator;
	public string			ShootTrigger = "Fire";
	public AudioClip		ShootingSound;
	public AudioClip		ShootingSoundDD;

	[HideInInspector] public bool	Shooting  	= false;

	/// <summary>
	/// Damageables hit by the current shot. It is cleared at the start of FireRay, so a target
	/// touched by both the main and a split collider is damaged once, and its count just before
	/// clearing tells whether the previous shot hit anything.
	/// </summary>
	private List<Damageable> mAlreadyDamaged = new List<Damageable>();
	/// <summary>
	/// True while a ShootCoroutine loop is running or while SetLock(true) holds firing off; Shoot
	/// checks it so pressing fire again does not start a second loop.
	/// </summary>
	private bool 			mShootLock 			= false;
	private LineRenderer 	mLineRenderer		= null;
	private Animator     	RayAnimator     	= null;
	private AudioSource  	mAudio				= null;
	private Collider 	 	mCollider 			= null;
	private bool 		 	mSlowEffect			= false;
	private bool 		 	mSplitMode			= false;

	public Damageable.DamageType GunOwner;
	private bool 				 mFriendly 	= false;
	/// <summary>
	/// 1 normally and 0.5 under rapid fire; it multiplies ConsumePressure on each shot.
	/// </summary>
	private float 				 consumePressureFactor = 1f;

	public float			ChargeDelay;
	public ParticleSystem	ChargeParticles;
	public AudioSource		ChargeSound;

	[HideInInspector] public Damageable OwnerDamagable		= null;
	private PlayerInformation			mInfo;

	void OnEnable()
	{
		// FireRay, DisableRay and the power-up setters use these cached components without null
		// checks, so the object needs a LineRenderer, Animator, AudioSource and Collider.
		mLineRenderer 	= GetComponent<LineRenderer>();
		RayAnimator   	= GetComponent<Animator>();
		mAudio        	= GetComponent<AudioSource>();
		mCollider			= GetComponent<Collider>();
	}

	void OnDisable()
	{
		// Stopping the loop and clearing both flags lets a re-enabled gun start a fresh coroutine
		// from Shoot.
		StopAllCoroutines();
		Shooting = false;
		mShootLock = false;

		DisableRay();
		DisableCollider();
	}

	void Start()
	{
		mInfo = GetComponentInParent<PlayerInformation>();
	}

	public override void Shoot(bool shoot)
	{
		// Only a false-to-true change starts firing. Releasing only clears Shooting, which the
		// loop checks after its current shot and wait.
		if ( shoot && !Shooting ) {
            Shooting = true;

            if (!mShootLock) {
                StartCoroutine( ShootCoroutine() );
            }
		} else if ( !shoot ) {
			Shooting = false;
		}
	}
	
	public override void StartShooting() 
	{
		// Checks neither Shooting nor mShootLock; the loop body runs only if Shooting is already
		// true.
		StartCoroutine( ShootCoroutine() );
	}

	public override bool ShootingState()
	{
		return Shooting;
	}
	public override void SetShootingState(bool state)
	{
		Shooting = state;
	}

	public override void SetGunOwner(Damageable.DamageType owner, Damageable ownerDamageable) 
	{
		GunOwner = owner;
		OwnerDamagable = ownerDamageable;
	}

	/// <summary>
	/// Fires one shot: records a miss for the previous shot, clears the hit list, plays animation
	/// and sound, breaks destructibles by raycast, then shows the beam. In split mode it also
	/// enables the side colliders and lines and raycasts at -20 and +20 degrees about world up.
	/// </summary>
	void FireRay(bool splitray)
	{
		// Only encouraging accuracy for the player
		if( mInfo != null ) {
			LevelInfo.Instance.CountBullet( GunOwner, false );

			if( mAlreadyDamaged.Count == 0 ) {
				AchievementManager.Instance.OnRailgunMiss( mInfo );
			}
		}
		mAlreadyDamaged.Clear();

		// The trigger colliders stay live for 0.1 s; hits during that window reach HitTarget.
		Invoke( "DisableCollider", 0.1f );

		if ( GunAnimator != null ) {
			GunAnimator.SetTrigger( ShootTrigger );
		} 
		RayAnimator.SetTrigger( "Fire" );

		// Pitch jitters between 0.95 and 1.05 so repeated shots sound slightly different.
		mAudio.pitch = Random.Range( 0.95f, 1.05f );
		mAudio.Play();

		RailgunRaycast( Quaternion.identity );

		mCollider.enabled 		= true;
		mLineRenderer.enabled 	= true;

		Particles.Play();
		ParticleSystem.EmissionModule em = Particles.emission;
		em.enabled = true;

		if ( splitray ) {
			foreach ( GameObject obj in SplitColliders ) {
				obj.SetActive( true );
			}

			foreach ( LineRenderer ray in SplitRayLines ) {
				ray.enabled = true;
			}

			RailgunRaycast( Quaternion.AngleAxis(-20.0f, Vector3.up));
			RailgunRaycast( Quaternion.AngleAxis(20.0f, Vector3.up));

			foreach ( ParticleSystem ray in SpitParticles ) {
				ray.Play();
				ParticleSystem.EmissionModule em2 = ray.emission;
				em2.enabled = true;
			}
		}
	}

	private void RailgunRaycast( Quaternion rayRotation )
	{
		// Starts 0.02 units to the gun's right rather than at RayOriginOffset, and tests only
		// ObjectsLayermask up to RayRange.
		Ray ray = new Ray( transform.position + transform.right * 0.02f, rayRotation * transform.forward );
		RaycastHit[] hits = Physics.RaycastAll( ray, RayRange, ObjectsLayermask );
		for ( int i = 0; i < hits.Length; ++i ) {
			// Each hit Destructable breaks unless its Damageable is invincible; if the collider
			// has none, its direct parent is checked. Raycasts never deal Damageable damage.
			Destructable destrPart = hits[i].collider.TryToGetComponent<Destructable>();
			if ( destrPart != null ) {
				Damageable dpart = destrPart.GetComponent<Damageable>(); 
				if( !( dpart != null && dpart.isInvincible() ) ) {
					//RailGun is quite weak, must be half speed to see it on destructable parts
					destrPart.DestructInternal( transform.forward * 50, hits[i].point ); //Hit Happened
					HitEffect.Spawn(hits[i].point);		
				}
			}
			else { //let's search in parent. If we have parent collider, we need to find destrutor there
				if ( hits[i].collider.transform.parent != null ) {
					destrPart = hits[i].collider.transform.parent.GetComponent<Destructable>();
					if ( destrPart != null ) {
						Damageable dpart = destrPart.GetComponent<Damageable>(); 
						if( !( dpart != null && dpart.isInvincible() ) ) {
							//RailGun is quite weak, must be half speed to see it on destructable parts
							destrPart.DestructInternal( transform.forward * 50, hits[i].point ); //Hit Happened
							HitEffect.Spawn( hits[i].point );		
						}
					}
				}
			}
		}
	}

	void OnTriggerEnter( Collider other )
	{
		HitTarget( other );
	}

	public void HitTarget( Collider target )
	{
		// Check if we're colliding with this same Railgun
		RailGun gun = target.gameObject.GetComponentInChildren<RailGun>() as RailGun;
		if (gun != null && gun == this)
		return;

		// FriendlyIgnoreTags replaces IgnoreTags only when friendly and non-empty; a friendly gun
		// with an empty list falls back to IgnoreTags.
		if (mFriendly && FriendlyIgnoreTags.Length > 0) {
			// Just check Friend-specific ignores
			foreach (string tag in FriendlyIgnoreTags) {
				if (target.CompareTag (tag)) {
					return;
				}
			}
		} else {
			foreach ( string tag in IgnoreTags ) {
				if ( target.CompareTag( tag ) ) {
					return;
				}
			}
		}

		Damageable damagable = target.TryToGetComponent<Damageable>();
		if ( damagable != null ) {
			// A player-owned gun never damages an AI flagged friendly.
			if (GunOwner == Damageable.DamageType.playerOne || GunOwner == Damageable.DamageType.playerTwo) {
				AIBase aibase = damagable.GetComponent<AIBase>();
				if (aibase != null && aibase.mFriendly) {
					return;
				}
			}

			if (!mAlreadyDamaged.Contains(damagable)) {
				mAlreadyDamaged.Add(damagable);

				VehicleControler vc = damagable.gameObject.GetComponent<VehicleControler>();
				float power = Damage;

				// Uses the current Damage, which already includes any double-damage scaling.
				damagable.Damage( power, GunOwner, false, false, false, true );
				if( mInfo != null ) {
					AchievementManager.Instance.OnEnemyDamagedByRailgun( damagable, mInfo );
				}

				HitEffect.Spawn(target.transform.position);

				if( mSlowEffect ) {
					// Adds a slow SurfaceMod only to objects with a VehicleControler, and only
					// while fewer than 4 SurfaceMods are present, so the stack tops out at 4.
					if( damagable.gameObject.GetComponents<SurfaceMod>().Length < 4 && vc != null ) {
						SurfaceMod surface 	= damagable.gameObject.AddComponent<SurfaceMod>();
						surface.Type 		= SurfaceMod.SurfaceType.slow;
						surface.DecayTime 	= SurfaceMod.s_Slow_DecayTime;
						vc.UpdateSurfaceMods();
					}
				}

				if( mInfo != null ) {
					// Counted once per newly damaged target, alongside the CountBullet(GunOwner,
					// false) call in FireRay.
					LevelInfo.Instance.CountBullet( GunOwner, true );
				}
			}
		}
	}
	
	/// <summary>
	/// Charges (if power up applicable) and shoots rail beam
	/// </summary>
	/// <returns>The coroutine.</returns>
	IEnumerator ShootCoroutine()
	{
		// Cleared only when the loop exits normally; OnDisable and SetLock reset it themselves
		// after StopAllCoroutines.
		mShootLock = true;
		while( Shooting ) {
			// Split mode is read once per shot, so toggling it mid-charge does not change which
			// particle systems this shot drives.
			bool split = mSplitMode;

			// Only end if we have pressure, for player
			if ( mInfo != null ) {
				// Retries every half ShootPeriod until pressure is available; this wait does not
				// recheck Shooting.
				while (!mInfo.TryToConsumePressure (ConsumePressure * consumePressureFactor)) {
					yield return new WaitForSeconds (ShootPeriod * 0.5f);
				}
			}

			// Charge if applicable
			float t = 0;
			float tNorm = 0;
			ParticleSystem.MinMaxCurve emRate = new ParticleSystem.MinMaxCurve();
			ParticleSystem.EmissionModule em1;
			ParticleSystem.EmissionModule em2;
			ParticleSystem.EmissionModule em3;
			// All three handles are assigned in both branches because C# requires definite
			// assignment before the guarded writes; without split they all point at
			// ChargeParticles.
			if (split) {
				em1 = ChargeParticles.emission;
				em2 = SplitChargeParticles[0].emission;
				em3 = SplitChargeParticles[1].emission;
			} else {
				em1 = ChargeParticles.emission;
				em2 = ChargeParticles.emission;
				em3 = ChargeParticles.emission;
			}

			if (ChargeDelay > 0) {
				// Start charging
				ChargeSound.Play();

				while (t < ChargeDelay) {
					t += Time.deltaTime;
					tNorm = t / ChargeDelay;
					// The emission rate ramps linearly to 200 over ChargeDelay. For example,
					// ChargeDelay 0.5 at t 0.25 gives a rate of 100 and a pitch of 1.25.
					emRate.constantMax = 200 * tNorm;

					em1.rate = emRate;
					if (split) {
						em2.rate = emRate;
						em3.rate = emRate;
					}

					ChargeSound.pitch = Mathf.Lerp (1.0f, 1.5f, tNorm);
					yield return null;
				}

				// Resets charge emission to zero so particles stop before the beam fires.
				emRate.constantMax = 0;
				em1.rate = emRate;
				if (split) {
					em2.rate = emRate;
					em3.rate = emRate;
				}
			}

			// Stop charge sound
			if (ChargeSound != null) {
				ChargeSound.Stop();
			}

			// Fire
			FireRay( split );
			// A slowed player waits 1.5 times ShootPeriod; with ShootPeriod 0.4 that is 0.6 s.
			if (mInfo == null || !mInfo.IsSlowedDown) {
				yield return new WaitForSeconds (ShootPeriod);
			} else {
				yield return new WaitForSeconds (ShootPeriod * 1.5f);
			}
		}

		mShootLock = false;

		yield return null;
	} 
	
	void Update()
	{
		// Split lines rotate about the gun's own up axis, unlike the raycasts, which use world up.
		Quaternion	leftSplitRotation	= Quaternion.AngleAxis( -20f, transform.up );
		Quaternion 	rightSplitRotation	= Quaternion.AngleAxis( 20f, transform.up );
		// RayOriginOffset is local to the gun and converted to a world direction here.
		Vector3 	rayOrigin 			= transform.TransformDirection( RayOriginOffset );
		if ( mSplitMode ) {
			if ( mLineRenderer != null ) {
				mLineRenderer.SetPosition( 0, transform.position + rayOrigin );
				mLineRenderer.SetPosition( 1, transform.position + rayOrigin + transform.forward * RayRange );
			}

			if ( SplitRayLines.Length > 0 ) {
				if ( SplitRayLines[0] != null ) {
					SplitRayLines[0].SetPosition( 0, transform.position + rayOrigin );
					SplitRayLines[0].SetPosition( 1, transform.position + rayOrigin + rightSplitRotation * transform.forward * RayRange );
				}
			}

			if ( SplitRayLines.Length > 1 ) {
				if ( SplitRayLines[1] != null ) {
					SplitRayLines[1].SetPosition( 0, transform.position + rayOrigin );
					SplitRayLines[1].SetPosition( 1, transform.position + rayOrigin + leftSplitRotation * transform.forward * RayRange );
				}
			}
		} else {
			if( mLineRenderer != null ) {
				mLineRenderer.SetPosition( 0, transform.position + rayOrigin  );
				mLineRenderer.SetPosition( 1, transform.position + rayOrigin + transform.forward * RayRange );
			}
		}
	} //Update


	/// <summary>
	/// Called by name through Invoke in FireRay, 0.1 s after each shot.
	/// </summary>
	void DisableCollider()
	{
		mCollider.enabled = false;

		foreach ( GameObject obj in SplitColliders ){
			obj.SetActive( false );
		}
	}

	public void DisableRay()
	{
		mLineRenderer.enabled = false;

		foreach ( LineRenderer line in SplitRayLines ) {
			line.enabled = false;
		}
	}

	public override void SetDoubleDamage( bool active )
	{
		// Damage doubles on activation and halves on deactivation, so calls must alternate to
		// restore the base value: 10 becomes 20 and then 10 again. The clip is swapped only when
		// ShootingSoundDD is assigned.
		mLineRenderer.material = active ? DD_Material : DefaultMaterial;
		Damage				  *= active ? 2.0f : 0.5f;

		if (mAudio != null && ShootingSoundDD != null) {
			mAudio.clip = active ? ShootingSoundDD : ShootingSound;
		}
	}

	public override void SetRapidFire( bool active )
	{
		// ShootPeriod halves on activation and doubles on deactivation with the same pairing rule.
		// The pressure factor is set rather than multiplied.
		ShootPeriod *= active ? 0.5f : 2f;
		consumePressureFactor = active ? 0.5f: 1f;
	}

	public override void SetSplitFire(bool active)
	{
		mSplitMode = active;
		foreach (GameObject aimLine in SplitAimLines) {
			aimLine.SetActive (active);
		}
	}

	public override void SetStickyBullets(bool active)
	{
		// Shares the line material with SetDoubleDamage, so whichever was called last decides the
		// beam's look.
		mSlowEffect 		   = active;
		mLineRenderer.material = active ? Sticky_Material : DefaultMaterial;
	}

	public override void SetLock(bool locked) 
	{
		// While locked, Shoot(true) only sets Shooting. After unlocking, Shooting must return to
		// false before Shoot(true) can start a loop.
		StopAllCoroutines();
		Shooting = false;
		mShootLock = locked;
	}

	public override void SetFriendly(bool friendly, Damageable.DamageType GunOwner = Damageable.DamageType.unknown)
	{
		mFriendly = friendly;
		// The parameter shadows the field, hence this.GunOwner; passing unknown keeps the current
		// owner.
		if (GunOwner != Damageable.DamageType.unknown) {
			this.GunOwner = GunOwner;
		}

		// Colours change only when turning friendly; turning it off leaves them as they were.
		if (mFriendly) {
			// Recolor the bullet, so we can see it more easily
			mLineRenderer.SetColors( PowerUp.friendlyColor, PowerUp.friendlyColor );
			for( int i = 0; i < SplitRayLines.Length; ++i ) {
				SplitRayLines[i].SetColors( PowerUp.friendlyColor, PowerUp.friendlyColor );
			}
		}
	}
}
