/*
 * Runs the first boss phase. Each frame the boss moves along -z at a speed read from a curve of
 * its z distance to the nearest player. While it passes a rail switch it slides between two lane x
 * positions, and it turns its gun pivot toward the aim marker or the player. When it is close it
 * runs a four-shot tesla pattern, and entering steam stuns it, which is the only place this class
 * lifts invincibility. At two thirds of max health it speeds off, and once it is more than 60
 * units from the player it hands its health to Phase2, activates it and recycles itself.
 */
using System.Collections;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class TitancountPhase1 : MonoBehaviour
{
	/// <summary>
	/// This value is added to the boss-to-player z distance before the speed curve is read;
	/// NextPhase swaps in the larger escape value so the same curve gives the getaway speed.
	/// </summary>
	private const float cDefaultOffsetZ 	= 25.0f;
	private const float cEscapeOffsetZ 		= 160.0f;

	public AnimationCurve SpeedOverSignedDistance;
	public AnimationCurve LookDirCurve;
	public AnimationCurve SwitchLerpCurve;

	public float LeftLaneX;
	public float RightLaneX;

	public ParticleSystem[] WheelSparks;

	public GameObject ShieldCollider;
	public GameObject OverflashEffect;
	public GameObject ShieldEffect;
	public GameObject ElectricityLight;

	public TitancountPhase2 Phase2;

	public Transform Aim;
	private GameObject mAimCross;

	public Transform RotationPivot;
	public EnemyTeslaGun TeslaGun;
	public float RotationSpeed;

	public float ShotDurarion;
	public float TeslaPauseTime;
	public float TeslaChargeTime;
	public float StunnedTime;

	private Vector3 		mTargetPos;

	private TitancountRailSwitch mCurrentSwitch;

	private bool 			mOnLeftRail;
	private float 			mDeltaZ;
	private float 			mOffsetZ;
	private float 			mSpeed;
	public float		    Speed {get {return mSpeed;}}
	public bool				OnLeftRail { get { return mOnLeftRail; } }

	private float 			mInternalSpeedMultiplier = 1.0f;

	private Coroutine mShootingRoutine;

	private float mPhaseFinishedThreshold;
	private bool mPhaseDone;

	public Animator TitancountAnimator;

	private Damageable mDamageable;
	private bool mStunned = false;
	private bool mInsideSteam;
	/// <summary>
	/// Only a change from false to true stuns, so setting true again while already inside steam
	/// does not restart the stun.
	/// </summary>
	public bool InsideSteam
	{
		get { return mInsideSteam; }
		set
		{
			if(value && !mInsideSteam)
			{
				Stun();
			}
			mInsideSteam = value;
		} 
	}

	public float MaxHealth_Easy;
	public float MaxHealth_Medium;
	public float MaxHealth_Hard;
	private float mHealth;
	private float mMaxHealth;

	private BossBarGUI mBossBar;

	[Header("Special Sounds")]
	public AudioClip[] StunnedAudioClips;
	public AudioSource StunnedSounds;
	public AudioClip[] SwitchLaneAudioClips;
	public AudioSource SwitchLaneSounds;

    void Start()
	{
		mOnLeftRail = true;
		transform.position = new Vector3(LeftLaneX, 0, -20);

		mOffsetZ = cDefaultOffsetZ;

		mDamageable = GetComponent<Damageable>();
		mDamageable.SetInvincible(true);

		// The aim cross is the first child of Aim and is shown only while a shot is charging.
		mAimCross = Aim.GetChild(0).gameObject;
		mAimCross.SetActive(false);

		switch (LevelInfo.Instance.Difficulty)
		{
			case LevelInfo.DifficultySetting.easy:
				mHealth = MaxHealth_Easy;
				break;
			case LevelInfo.DifficultySetting.normal:
				mHealth = MaxHealth_Medium;
				break;
			default:
				mHealth = MaxHealth_Hard;
				break;
		}

		mMaxHealth = mHealth;

		// For example, a max health of 300 ends the phase once health falls to 199.8 or below.
		mPhaseFinishedThreshold = mMaxHealth * 0.666f; //threshold is 2/3 health left

		mBossBar = BossBarGUI.instance as BossBarGUI;
		mBossBar.EnableHud();

		TitancountPhase2.instance = Phase2;
	}
	
	void Update()
	{
		if (PlayerInformation.BothPlayersDead == true)
		{
			return;
		}

		mTargetPos = PlayerInformation.GetNearestPlayer(transform.position, true).transform.position;

		mDeltaZ = transform.position.z - mTargetPos.z;
		// Example: boss at z 110 and player at z 100 give mDeltaZ 10, so with the default offset
		// the curve is read at 35. The multiplier stays 1 until NextPhase ramps it to 2.
		mSpeed = SpeedOverSignedDistance.Evaluate(mDeltaZ + mOffsetZ) * mInternalSpeedMultiplier;
		transform.position += -Vector3.forward * mSpeed * Time.deltaTime;

		// fix lane switching
		if (mCurrentSwitch != null)
		{
			Vector3 delta = transform.position - mCurrentSwitch.transform.position;
			if (delta.z < -30.0f)
			{
				LeaveSwitch();
			}
			else
			{
				//calculate lerp value 
				float lerpVal = Mathf.Clamp01(Mathf.Clamp(delta.z, -30, 0) * -0.0333f);
				lerpVal = SwitchLerpCurve.Evaluate(lerpVal);

				float posX = 0;
				// The slide goes from the current rail toward the other one; mOnLeftRail changes
				// only in LeaveSwitch, after the slide is over.
				if (mOnLeftRail == true)
				{
					posX = Mathf.Lerp(LeftLaneX, RightLaneX, lerpVal);
				}
				else
				{
					posX = Mathf.Lerp(RightLaneX, LeftLaneX, lerpVal);
				}

				//update position
				transform.position = new Vector3(posX, transform.position.y, transform.position.z);

				//update rotation
				Vector3 lookDir = Vector3.Lerp(Vector3.forward, -delta, LookDirCurve.Evaluate(lerpVal));
				transform.LookAt(transform.position + lookDir, Vector3.up);
			}
		}

		// A pattern starts only when none is running, the boss is not stunned or escaping, and it
		// is less than 2 units ahead of the target in z.
		if (mShootingRoutine == null && !mStunned && !mPhaseDone && mDeltaZ < 2f)
		{
			mShootingRoutine = StartCoroutine(ShootPattern());
		}

		// Init runs before SetActive, so Phase2's Start already has the handed-over health when it
		// computes its thresholds.
		if (mPhaseDone && Vector3.Distance(transform.position, mTargetPos) > 60f)
		{
			Phase2.Init(mHealth, mMaxHealth);
			Phase2.transform.SetParent(null, true);
			Phase2.gameObject.SetActive(true);
			gameObject.Recycle();
		}

		UpdateRotation();
	}

	public void TakeDamage(float damage)
	{
		mHealth -= damage;

		mBossBar.SetBossHealthPercentage(mHealth / mMaxHealth);

		// Every hit that leaves health at or under the threshold calls NextPhase.
		if (mHealth <= mPhaseFinishedThreshold)
		{
			NextPhase();
		}
	}

	private void NextPhase()
	{
		// This stops the shooting pattern and any stun routine before the speed ramp begins.
		StopAllCoroutines();

		StartCoroutine(RampUpSpeedMultiplier());

		mPhaseDone = true;
		mOffsetZ = cEscapeOffsetZ;
		mDamageable.SetInvincible(true);

		GenericSingletonBehaviour<TrackFactory>.Instance.SwitchToNextFactory();
		
	}

	private IEnumerator RampUpSpeedMultiplier()
	{
		float t = 0.0f;
		// Over about one second the multiplier rises linearly from 1 to 2; Lerp clamps t, so the
		// last frame lands on 2.
		while (t < 1.0f)
		{
			t += Time.deltaTime;
			mInternalSpeedMultiplier = Mathf.Lerp(1.0f, 2.0f, t);
			yield return null;
		}
	}

	private void Stun()
	{
		// An escaping boss cannot be stunned, which also keeps the StopAllCoroutines below from
		// killing the speed ramp.
		if (mPhaseDone)
		{
			return;
		}
		mStunned = true;
		// Clearing the handle lets Update start a fresh pattern after the stun ends, because the
		// running pattern is stopped below.
		mShootingRoutine = null;
		TeslaGun.Shoot(false);
		
		StunnedSounds.clip = StunnedAudioClips[Random.Range(0, StunnedAudioClips.Length )];
		StunnedSounds.Play();
		
		StopAllCoroutines();
		StartCoroutine(StunRoutine());

		mAimCross.SetActive(false);
	}

	private IEnumerator StunRoutine()
	{
		TitancountAnimator.SetBool("tesla", false);
		TitancountAnimator.SetBool("stunned", true);

		OverflashEffect.SetActive(true);
		ElectricityLight.SetActive(true);
		
		ShieldEffect.SetActive(false);
		ShieldCollider.SetActive(false);

		// For StunnedTime seconds the shield is off and invincibility is lifted; afterwards all of
		// it is restored.
		mDamageable.SetInvincible(false);

		yield return new WaitForSeconds(StunnedTime);

		TitancountAnimator.SetBool("stunned", false);
		mStunned = false;
		OverflashEffect.SetActive(false);
		ShieldCollider.SetActive(true);
		ShieldEffect.SetActive(true);
		ElectricityLight.SetActive(false);

		mDamageable.SetInvincible(true);
	}

	private IEnumerator ShootPattern()
	{
		yield return new WaitForSeconds(TeslaPauseTime);

		// The target is chosen once per pattern, and each of the four shots re-aims at that same
		// player's current x and z.
		PlayerInformation player = PlayerInformation.GetNearestPlayer(transform.position, true);
		TitancountAnimator.SetBool("tesla", true);
		
		for(int i = 0; i < 4; ++i)
		{
			yield return new WaitForSeconds(0.3f);

			Aim.position = new Vector3(player.transform.position.x, 0.0f, player.transform.position.z);
			mAimCross.SetActive(true);
		
			TeslaGun.Charge(TeslaChargeTime);
			yield return new WaitForSeconds(TeslaChargeTime);

			mAimCross.SetActive(false);

			TeslaGun.Shoot(true);
			ElectricityLight.SetActive(true);
			
			float time = 0.0f;
			while(time < ShotDurarion)
			{
				time += Time.deltaTime;
				yield return null;
			}

			TeslaGun.Shoot(false);
			ElectricityLight.SetActive(false);
		}

		TitancountAnimator.SetBool("tesla", false);
		mShootingRoutine = null;
	}

	public void SwitchLane(TitancountRailSwitch railswitch)
	{
		// Update slides x between the lanes until the boss is 30 units past this switch.
		mCurrentSwitch = railswitch;

		foreach (ParticleSystem wheelspark in WheelSparks)
		{
			ParticleSystem.EmissionModule wheelSparksEmissiom = wheelspark.emission;
			wheelSparksEmissiom.enabled = true;


			SwitchLaneSounds.clip = SwitchLaneAudioClips[Random.Range(0, SwitchLaneAudioClips.Length)];
			SwitchLaneSounds.Play();
		}
	}

	public void LeaveSwitch()
	{
		// The new rail comes from the sign of x: a positive x snaps to LeftLaneX and sets
		// mOnLeftRail, otherwise the boss snaps to RightLaneX.
		Vector3 position = transform.position;
		if(position.x > 0)
		{
			mOnLeftRail = true;
			transform.position = new Vector3(LeftLaneX, transform.position.y, transform.position.z);
		}
		else
		{
			mOnLeftRail = false;
			transform.position = new Vector3(RightLaneX, transform.position.y, transform.position.z);
		}
		mCurrentSwitch = null;

		foreach (ParticleSystem wheelspark in WheelSparks)
		{
			ParticleSystem.EmissionModule wheelSparksEmissiom = wheelspark.emission;
			wheelSparksEmissiom.enabled = false;
		}
	}


	private void UpdateRotation()
	{
		Transform target;

		if(TitancountAnimator.GetBool("tesla") == true)
		{
			target = Aim;
		}
		else
		{
			PlayerInformation player = PlayerInformation.GetNearestPlayer(transform.position, true);
			target = player.transform;
		}

		Vector3 deltaVec = target.position - transform.position;
        deltaVec = new Vector3(deltaVec.x, 0.0f, deltaVec.z);
		// The sign of the flattened dot product with the pivot parent's right vector decides
		// whether the unsigned angle becomes a positive or negative z rotation.
		bool rightSideX = CarrotHelper.dot2DWithoutNormalization(deltaVec.x, deltaVec.z, RotationPivot.parent.right.x, RotationPivot.parent.right.z) >= 0.0f;

		float angle = Vector3.Angle(-RotationPivot.parent.up, deltaVec);

		Quaternion localRotation = Quaternion.Euler(0, 0, rightSideX ? angle : -angle);
		// Slerping by deltaTime times RotationSpeed eases toward the target instead of snapping to
		// it.
		RotationPivot.localRotation = Quaternion.Slerp(RotationPivot.localRotation, localRotation, Time.deltaTime * RotationSpeed);
	}
}
