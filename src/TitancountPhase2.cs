/*
 * Runs the second boss phase on three lanes indexed 0 to 2. The boss trails the average player
 * position at a z offset that Activate switches from inactive to default, and while its lane is
 * powered it alternates quencher bursts with rock drops. A power supply event calls
 * PowerLaneUpdate. If its lane loses power, the boss drops its shield and invincibility and starts
 * RetreatRoutine: it picks another lane, backs off, jumps to that lane and rushes back with an
 * EMP. The next lane also decides which tile selection the track factory gets, and at one third of
 * max health the boss escapes and hands off to Phase3.
 */
using System.Collections;
using UnityEngine;

public class TitancountPhase2 : MonoBehaviour
{
	/// <summary>
	/// These offsets are added to the z distance before the speed curve lookup: default while
	/// fighting, inactive before Activate and during a retreat, escape after NextPhase, and the
	/// small attack value during a rush.
	/// </summary>
	private const float cDefaultOffsetZ = 32.0f;
	private const float cEscapeOffsetZ 	= 200.0f;
	private const float cInactiveOffsetZ = 200.0f;
	private const float cAttackOffsetZ = 5.0f;

	public static TitancountPhase2 instance;

	public TrackFactory Phase2Factory;

	public AnimationCurve SpeedOverSignedDistance;

	public AnimationCurve LookDirCurve;
	public AnimationCurve SwitchLerpCurve;

	public AnimationCurve SpeedVariation;
	/// <summary>
	/// This is the position in the 0 to 1 variation cycle. It advances 0.3 per second, so one cycle
	/// takes about 3.3 seconds, and it also drives the quencher gun's sideways speed.
	/// </summary>
	private float mSpeedVariationTime = 0.0f;
	
	public AnimationCurve QuencherGunVariation;

	public float LeftLaneX;
	public float MiddleLaneX;
	public float RightLaneX;

	public ParticleSystem[] WheelSparks;

	public GameObject ShieldCollider;
	public GameObject ShieldEffect;
	public GameObject RedLight;
	public GameObject SpotLight;
	public GameObject GlowingEyes;


	public GameObject RockDropPrefab;
	public Transform RockDropPivot;
	private Coroutine mAttackCr;

	public GameObject EmpPrefab;
	public VehicleGun QuencherGun;

	/// <summary>
	/// Attacks alternate, and starting false makes the first attack a quencher burst.
	/// </summary>
	private bool mDropRocksNext = false;

	//Rotation
	public Transform RotationPivot;
	public float RotationSpeed;

	private Vector3 		mTargetPos;
	
	private TitancountRailSwitch mCurrentSwitch;

	/// <summary>
	/// 0 is left, 1 middle and 2 right. mNextRailIndex is the lane a retreat will jump to, and its
	/// tiles are the ones given to the factory.
	/// </summary>
	private int mRailIndex;
	public int RailIndex { get { return mRailIndex; } }
	private int mNextRailIndex;

	public int[] LeftTileSelection;
	public int[] MiddleTileSelection;
	public int[] RightTileSelection;

	/// <summary>
	/// This is set once health reaches half; the harder arrays take effect at the next
	/// UpdateTrackFactoryTiles call.
	/// </summary>
	private bool mChooseDifficultTiles = false;
	public int[] LeftTileSelection2;
	public int[] MiddleTileSelection2;
	public int[] RightTileSelection2;
	
	private float 			mDeltaZ;
	private float 			mOffsetZ;
	private float 			mSpeed;
	public float		    Speed {get {return mSpeed;}}

	private bool mActivated;

	private Coroutine mShootingRoutine;

	private float mDifficultyThreshold;
	private float mPhaseFinishedThreshold;
	private bool mPhaseDone;

	public Animator TitancountAnimator;

	public TitancountPhase3 Phase3;

	[Header("Sounds")]
	public AudioSource DriveSound;
	public AudioClip[] RockDropAudioClips;
	public AudioSource[] RockDropSounds;
	public AudioClip[] SwitchLaneAudioClips;
	public AudioSource SwitchLaneSounds;

	public AudioClip[] BossPowerDownClips;
	public AudioSource BossPowerDownSound;
	public AudioClip[] BossRushClips;
	public AudioSource BossRushSound;

	private Damageable mDamageable;

	/// <summary>
	/// This must run before Start, which derives both thresholds from mMaxHealth; Phase1 calls it
	/// before activating this object.
	/// </summary>
	public void Init(float health, float maxHealth)
	{
		mHealth = health;
		mMaxHealth = maxHealth;
	}

	public void Activate()
	{
		mActivated = true;
		mOffsetZ = cDefaultOffsetZ;
	}

	private bool mPowerState;
	private Coroutine mRetreatCr;
	/// <summary>
	/// This is true only during the back-off and rush part of RetreatRoutine; while it is set,
	/// PowerLaneUpdate neither changes visuals nor cancels the retreat.
	/// </summary>
	private bool mRetreatingInProgress;

	void Start()
	{
		instance = this;
		PlayerInformation player = PlayerInformation.GetNearestPlayer(transform.position, true);

		// The boss begins in the middle lane 100 units behind the nearest player and keeps the
		// inactive offset until Activate.
		transform.position = new Vector3(MiddleLaneX, 0, player.transform.position.z - 100);
		mRailIndex = mNextRailIndex = 1;

		UpdateTrackFactoryTiles();

		mOffsetZ = cInactiveOffsetZ;

		mDamageable = GetComponent<Damageable>();
		mDamageable.SetInvincible(true);

		mPhaseFinishedThreshold = mMaxHealth * 0.333f; //threshold is 1/3 health left
		// For example, a max health of 300 switches to harder tiles at 150 and ends the phase at
		// 99.9 or below.
		mDifficultyThreshold = mMaxHealth * 0.5f; //threshold is 1/2 health left

		mChooseDifficultTiles = false;

		mRetreatCr = null;
		mAttackCr = null;
		// The pivot is detached so Update can place it at the target's z each frame, apart from
		// the boss's own movement and lane slides.
		RockDropPivot.SetParent(null);

		mBossBar = BossBarGUI.instance;

		TitancountPhase3.instance = Phase3;
	}

	private float mHealth;
	private float mMaxHealth;

	private BossBarGUI mBossBar;
	
	private void OnEnable() {
		
		// The boss starts powered, and the next power event or lane change corrects this.
		mPowerState = true;
		TitancountPowerSupply.instance.PowerEvent.AddListener(PowerLaneUpdate);
		
	}
	
	void Update()
	{
		if (PlayerInformation.BothPlayersDead == true)
		{
			return;
		}

		mTargetPos = PlayerInformation.AveragePlayerPosition;
		
		mDeltaZ = transform.position.z - mTargetPos.z;
		mSpeed = SpeedOverSignedDistance.Evaluate(mDeltaZ + mOffsetZ);
		mSpeed *= SpeedVariation.Evaluate(mSpeedVariationTime);
		mSpeedVariationTime += Time.deltaTime * 0.3f;
		if(mSpeedVariationTime > 1.0f)
		{
			mSpeedVariationTime -= 1.0f;
		}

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
				if (mRailIndex == 0)
				{
					posX = Mathf.Lerp(LeftLaneX, MiddleLaneX, lerpVal);
				}
				else if (mRailIndex == 1 && mCurrentSwitch.RightDirection == true)
				{
					posX = Mathf.Lerp(MiddleLaneX, RightLaneX, lerpVal);
				}
				else if (mRailIndex == 1 && mCurrentSwitch.RightDirection == false)
				{
					posX = Mathf.Lerp(MiddleLaneX, LeftLaneX, lerpVal);
				}
				else if (mRailIndex == 2)
				{
					posX = Mathf.Lerp(RightLaneX, MiddleLaneX, lerpVal);
				}
				
				//update position
				transform.position = new Vector3(posX, transform.position.y, transform.position.z);
				
				//update rotation
				Vector3 lookDir = Vector3.Lerp(Vector3.forward, -delta, LookDirCurve.Evaluate(lerpVal));
				transform.LookAt(transform.position + lookDir, Vector3.up);
			}
		}

		float quencherGunSpeed = QuencherGunVariation.Evaluate(mSpeedVariationTime);
		// The gun's velocity matches the boss's travel along -z, plus a sideways part from the
		// same variation cycle.
		QuencherGun.NoOwnerRigidbodyVelocity = new Vector3(quencherGunSpeed, 0.0f, -mSpeed);

		if (mPhaseDone && Vector3.Distance(transform.position, mTargetPos) > 150f)
		{
			Phase3.Init(mHealth, mMaxHealth);
			Phase3.transform.SetParent(null, true);
			Phase3.gameObject.SetActive(true);
			gameObject.Recycle();
		}

		RockDropPivot.rotation = Quaternion.identity; //Ensure it is faceing forwards.
		// At x 0 and the target's z, rock patterns land relative to the players, not the boss.
		RockDropPivot.position = new Vector3(0.0f, 0.0f, mTargetPos.z);

		// Aiming and attacks run only while the phase is ongoing, the lane is powered and the eyes
		// are lit.
		if(!mPhaseDone && mPowerState == true && GlowingEyes.activeSelf)
		{
			UpdateRotation();

			// A new attack needs no attack or retreat running, the boss less than 35 units ahead
			// of the target, and Activate already called.
			if(mAttackCr == null && mRetreatCr == null && mDeltaZ < 35.0f  && mActivated)
			{
				if(mDropRocksNext)
				{
					mAttackCr = StartCoroutine(RockDropCR());
					mDropRocksNext = false;
				}
				else
				{
					mAttackCr = StartCoroutine(UseQuencherCR());
					mDropRocksNext = true;
				}
			}
		}
	}

	/// <summary>
	/// This commits mNextRailIndex as the lane and snaps x to it without a slide.
	/// </summary>
	private void SwitchToOtherRandomLane()
	{
		mRailIndex = mNextRailIndex;

		if(mRailIndex == 0)
		{
			transform.position = new Vector3(LeftLaneX, transform.position.y, transform.position.z);
		}
		else if(mRailIndex == 1)
		{
			transform.position = new Vector3(MiddleLaneX, transform.position.y, transform.position.z);
		}
		else if(mRailIndex == 2)
		{
			transform.position = new Vector3(RightLaneX, transform.position.y, transform.position.z);
		}
	}

	/// <summary>
	/// Reads the power flag for the current lane. It runs on each power event, after leaving a
	/// switch, and at the end of a retreat.
	/// </summary>
	private void PowerLaneUpdate()
	{
		if(mPhaseDone)
		{
			return;
		}

		bool oldPowerState = mPowerState;

		if(RailIndex == 0)
		{
			mPowerState = TitancountPowerSupply.instance.LeftPower;
		}
		else if(RailIndex == 1)
		{
			mPowerState = TitancountPowerSupply.instance.MiddlePower;
		}
		else if(RailIndex == 2)
		{
			mPowerState = TitancountPowerSupply.instance.RightPower;
		}

		// The power-down sound plays only on a change from powered to unpowered.
		if (oldPowerState != mPowerState && !mPowerState)
		{
			BossPowerDownSound.clip = BossPowerDownClips[Random.Range(0, BossPowerDownClips.Length)];
			BossPowerDownSound.Play();
		}

		if(!mRetreatingInProgress)
		{
			UpdatePowerState();
		}

		// If power returns before the retreat's 3-second wait is over, the retreat is stopped and
		// the next lane is reset to the current one so the factory tiles match again.
		if(mPowerState == true && !mRetreatingInProgress && mRetreatCr != null)
		{
			Debug.Log("Cancel retreat");
			StopCoroutine(mRetreatCr);

			mRetreatCr = null;

			mNextRailIndex = mRailIndex;
			UpdateTrackFactoryTiles();
		}
		else if(mPowerState == false && mRetreatCr == null)
		{
			mRetreatCr = StartCoroutine(RetreatRoutine());
		}
	}

	/// <summary>
	/// A powered boss is shielded and invincible, with eyes and spotlight on; an unpowered one
	/// shows the red light and is not invincible. Losing power also aborts a running attack and
	/// stops the gun.
	/// </summary>
	private void UpdatePowerState()
	{
		if(!mPowerState)
		{
			TitancountAnimator.SetBool("tesla", false);
		}

		TitancountAnimator.SetBool("poweroff", !mPowerState);
		RedLight.SetActive(!mPowerState);
		SpotLight.SetActive(mPowerState);
		mDamageable.SetInvincible(mPowerState);
		ShieldCollider.SetActive(mPowerState);
		ShieldEffect.SetActive(mPowerState);
		GlowingEyes.SetActive(mPowerState);

		if(mAttackCr != null && !mPowerState)
		{
			StopCoroutine(mAttackCr);
			
			mAttackCr = null;
			
			TitancountAnimator.ResetTrigger("rock");
			QuencherGun.Shoot(false);
		}
	}

	private IEnumerator RetreatRoutine()
	{
		// Picks a lane other than the current one. Integer Random.Range excludes its max, so lane
		// 0 picks 1 or 2 and lane 2 picks 0 or 1.
		if(RailIndex == 0)
		{
			mNextRailIndex = Random.Range(1, 3);
		}
		else if(RailIndex == 1)
		{
			int[] rnd = new int[]{0, 2};
			mNextRailIndex = rnd[Random.Range(0, 2)];
		}
		else if(RailIndex == 2)
		{
			mNextRailIndex = Random.Range(0, 2);
		}
		
		// The tiles switch to the target lane's selection right away, before the boss moves.
		UpdateTrackFactoryTiles();

		// During this 3-second wait, regaining power cancels the retreat.
		yield return new WaitForSeconds(3);

		mRetreatingInProgress = true;
		float t = 0.0f;
		// t rises 0.25 per second, so the offset climbs from default to inactive over about 4
		// seconds and the boss falls back.
		while(t < 1.0f)
		{
			t += Time.deltaTime * 0.25f;

			mOffsetZ = Mathf.Lerp(cDefaultOffsetZ, cInactiveOffsetZ, t);

			yield return null;
		}

		yield return new WaitForSeconds(1);

		// The boss jumps straight to the new lane while it is far back, then gets its shield and
		// invincibility back; ShieldEffect comes later.
		SwitchToOtherRandomLane();

		GlowingEyes.SetActive(true);
		mDamageable.SetInvincible(true);
		ShieldCollider.SetActive(true);
		TitancountAnimator.SetBool("poweroff", false);


		BossRushSound.clip = BossRushClips[Random.Range(0, BossRushClips.Length )];
		BossRushSound.Play();
		
		yield return new WaitForSeconds(1);

		SetWheelSparks(true);

		TitancountAnimator.SetBool("rush", true);

		// The small attack offset makes the boss charge toward the players for about 1.25 seconds
		// before the EMP spawns at its position.
		mOffsetZ = cAttackOffsetZ;

		yield return new WaitForSeconds(0.5f);

		ShieldEffect.SetActive(true);

		yield return new WaitForSeconds(0.75f);

		EmpPrefab.Spawn(transform.position);

		SetWheelSparks(false);

		TitancountAnimator.SetBool("rush", false);

		mOffsetZ = cDefaultOffsetZ;
		
		mRetreatingInProgress = false;
		mRetreatCr = null;

		// Power is re-read for the new lane; if that lane is also unpowered, another retreat
		// starts at once.
		PowerLaneUpdate();
	}

	private IEnumerator RockDropCR()
	{
		yield return new WaitForSeconds(2);

		TitancountAnimator.SetTrigger("rock");

		// One child of RockDropPivot is picked as a pattern, and a rock spawns at each of its
		// children 0.4 seconds apart.
		Transform pattern = RockDropPivot.GetChild(Random.Range(0, RockDropPivot.childCount));

		int i = 0;
		foreach(Transform pos in pattern)
		{
			RockDropPrefab.Spawn(pos);

			// Each rock uses the next audio source; at the end of RockDropSounds the index wraps
			// to 0 and a warning is logged.
			RockDropSounds[i].clip = RockDropAudioClips[Random.Range(0, RockDropAudioClips.Length)];
			RockDropSounds[i].Play();
			
			i++;

			if(i >= RockDropSounds.Length)
			{
				i = 0;
				Debug.LogWarning("Size of array RockDropSounds is to smal!");
			}

			yield return new WaitForSeconds(0.4f);
		}

		// A random 1 to 2 second pause follows before mAttackCr clears and Update may start the
		// next attack.
		yield return new WaitForSeconds(Random.Range(1.0f, 2.0f));

		mAttackCr = null;
	}

	private IEnumerator UseQuencherCR()
	{
		// The wait is 1 to 2 seconds, then the tesla animation starts 0.3 seconds ahead of a
		// 3-second gun burst.
		yield return new WaitForSeconds(Random.Range(1.0f, 2.0f));

		TitancountAnimator.SetBool("tesla", true);
		
		yield return new WaitForSeconds(0.3f);

		QuencherGun.Shoot(true);

		yield return new WaitForSeconds(3);

		QuencherGun.Shoot(false);

		TitancountAnimator.SetBool("tesla", false);

		mAttackCr = null;
	}

	private void UpdateTrackFactoryTiles()
	{
		// The tile array is chosen for the lane the boss is heading to, from the harder set once
		// health is at half or below.
		if(mChooseDifficultTiles)
		{
			if(mNextRailIndex == 0)
			{
				Phase2Factory.SetTileSelection(LeftTileSelection2);
			}
			else if(mNextRailIndex == 1)
			{
				Phase2Factory.SetTileSelection(MiddleTileSelection2);
			}
			else if(mNextRailIndex == 2)
			{
				Phase2Factory.SetTileSelection(RightTileSelection2);
			}
		}
		else
		{
			if(mNextRailIndex == 0)
			{
				Phase2Factory.SetTileSelection(LeftTileSelection);
			}
			else if(mNextRailIndex == 1)
			{
				Phase2Factory.SetTileSelection(MiddleTileSelection);
			}
			else if(mNextRailIndex == 2)
			{
				Phase2Factory.SetTileSelection(RightTileSelection);
			}
		}
	}

	public void TakeDamage(float damage)
	{
		mHealth -= damage;

		if (mHealth <= mDifficultyThreshold)
		{
			mChooseDifficultTiles = true;
		}

		mBossBar.SetBossHealthPercentage(mHealth / mMaxHealth);

		if (mHealth <= mPhaseFinishedThreshold)
		{
			NextPhase();
		}
	}

	private void NextPhase()
	{
		// The attack and retreat handle fields are not cleared here; the mPhaseDone checks in
		// Update and PowerLaneUpdate keep those fields from being read afterwards.
		StopAllCoroutines();

		mPhaseDone = true;
		mOffsetZ = cEscapeOffsetZ;
		mDamageable.SetInvincible(true);

		GenericSingletonBehaviour<TrackFactory>.Instance.SwitchToNextFactory();
		RockDropPivot.gameObject.SetActive(false);
	}

	public void SwitchLane(TitancountRailSwitch railswitch)
	{
		// Switches are ignored until Activate has been called.
		if(mActivated)
		{
			mCurrentSwitch = railswitch;
			SetWheelSparks(true);

			SwitchLaneSounds.clip = SwitchLaneAudioClips[Random.Range(0, SwitchLaneAudioClips.Length)];
			SwitchLaneSounds.Play();
		}

	}

	private void SetWheelSparks(bool active)
	{
		foreach (ParticleSystem wheelspark in WheelSparks)
		{
			ParticleSystem.EmissionModule wheelSparksEmissiom = wheelspark.emission;
			wheelSparksEmissiom.enabled = active;
		}
	}

	public void LeaveSwitch()
	{
		Vector3 position = transform.position;
		// The boss snaps to whichever lane x lies within 5 units; if none does, the rail index and
		// x stay as they are.
		if(Mathf.Abs(position.x - LeftLaneX) < 5.0f)
		{
			mRailIndex = 0;
			transform.position = new Vector3(LeftLaneX, transform.position.y, transform.position.z);
		}
		else if(Mathf.Abs(transform.position.x - MiddleLaneX) < 5.0f)
		{
			mRailIndex = 1;
			transform.position = new Vector3(MiddleLaneX, transform.position.y, transform.position.z);
		}
		else if(Mathf.Abs(transform.position.x - RightLaneX) < 5.0f)
		{
			mRailIndex = 2;
			transform.position = new Vector3(RightLaneX, transform.position.y, transform.position.z);
		}

		// The next lane is set to the current one, and the yaw left over from the slide is
		// cleared.
		mNextRailIndex = mRailIndex;
		transform.rotation = Quaternion.identity;

		mCurrentSwitch = null;

		SetWheelSparks(false);

		// The new lane may be unpowered, so power is re-read before the tiles are set.
		PowerLaneUpdate();
		UpdateTrackFactoryTiles();
	}

	private void UpdateRotation()
	{
		// Unlike the attacks, aiming always follows the nearest player, not the average position.
		PlayerInformation player = PlayerInformation.GetNearestPlayer(transform.position, true);

		Transform target = player.transform;

		Vector3 deltaVec = target.position - transform.position;
		deltaVec = new Vector3(deltaVec.x, 0.0f, deltaVec.z);
		bool rightSideX = CarrotHelper.dot2DWithoutNormalization(deltaVec.x, deltaVec.z, RotationPivot.parent.right.x, RotationPivot.parent.right.z) >= 0.0f;
		
		float angle = Vector3.Angle(-RotationPivot.parent.up, deltaVec);
		
		Quaternion localRotation = Quaternion.Euler(0, 0, rightSideX ? angle : -angle);
		RotationPivot.localRotation = Quaternion.Slerp(RotationPivot.localRotation, localRotation, Time.deltaTime * RotationSpeed);
	}
}
