/*
 * Drives a boss that chases the players toward negative Z, steering its X along a queue of path
 * nodes and alternating two attacks. Start places it at the nearest player's Z plus 100 and keeps
 * its Damageable invincible. Init must supply health before TakeDamage runs, and Activate switches
 * on the attacks and a closer speed offset. Each Update advances the node queue and sets speed
 * from a curve over the Z gap to the backmost player. It also moves that player ahead if the boss
 * overtakes them, and starts the next attack once mShootingRoutine is cleared. TakeDamage feeds
 * the boss bar and, at zero health, runs an explosion sequence that ends in BossDown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//======================================================================
/*                          Datei im UTF-8 format
*/
//======================================================================
public class TitancountPhase3 : MonoBehaviour
{
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region Konstanten/Enumerationen
	//------------------------------------------------------
	//------------------------------------------------------

	private const float cDefaultOffsetZ = -15f;
	/// <summary>
	/// Both constants are added to the Z gap before the speed curve is read. The initial value
	/// applies until Activate swaps in the default: with a 100-unit gap the curve is sampled at 40
	/// before activation and at 85 after.
	/// </summary>
	private const float cInitialOffsetZ = -60f;

	#endregion
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region Static Variablen
	//------------------------------------------------------
	//------------------------------------------------------
	
	public static TitancountPhase3 instance;
	
	#endregion
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region Member Variablen
	//------------------------------------------------------
	//------------------------------------------------------
	
	#pragma warning disable 0168 // variable declared but not used
	#pragma warning disable 0219 // variable assigned but not used
	#pragma warning disable 0414 // private field assigned but not used.

	//-----Oeffentliche Variablen (auch im Inspector sichtbar)----------

	public AnimationCurve												SpeedOverSignedDistance;
	/// <summary>
	/// Marker that AimAndShootAtPlayer slides toward the backmost player; Start detaches it so it
	/// moves in world space.
	/// </summary>
	public Transform													Aim;
	public Transform													RotationPivot;
	public float														RotationSpeed;
	/// <summary>
	/// Backmost player's position, refreshed in Update and read by the aiming coroutine every frame
	/// while it runs.
	/// </summary>
	private Vector3														mTargetPos;
	public Transform													ShredderRotatingCylinder;
	public float														ShredderRotatingCylinderDiameter;
	public Transform													ShredderFixedPart1;
	public Transform													ShredderFixedPart2;
	public Transform													Radkasten;
	public float														LeftTileXPos;
	public float														MiddleTileXPos;
	public float														RightTileXPos;
	public GameObject													MortarHitPrefab;
	public GameObject													MortarAimAndHitPrefab;
	public GameObject													ExplosionPrefab;
	public float														AimingTime;
	/// <summary>
	/// Scales the speed read from the curve; RampUpSpeedMultiplier raises it from 1 to 2.
	/// </summary>
	private float														mInternalSpeedMultiplier		= 1f;
	public ParticleSystem												MortarParticles;
	/// <summary>
	/// Handle of the running attack. Each attack sets it back to null at its end, which is what
	/// lets Update start the next one.
	/// </summary>
	private Coroutine													mShootingRoutine;
	/// <summary>
	/// Alternates the attacks; it starts false, so the first attack after Activate is the aimed
	/// shot.
	/// </summary>
	private bool														mBreakTilesNext;
	/// <summary>
	/// Once set it stays true and enables the overtaking check in Update.
	/// </summary>
	private bool														bossHasBeenBehindPlayer;
	/// <summary>
	/// Boss Z minus backmost player Z, so it is positive while the boss has the higher Z.
	/// </summary>
	private float														mDeltaZ;
	private float														mOffsetZ;
	private float														mSpeed;
	/// <summary>
	/// Holds the Track and Walls layers after Start; the ground probe in teleportToFront hits only
	/// these.
	/// </summary>
	private LayerMask													teleportRaycastMask				=	-1;
	
	//------------private Variablen (nicht im Inspector sichtbar)-------------

	private Vector3														mPreviousNode;
	/// <summary>
	/// Nodes bracketing the boss's Z. mNextNode has the lower Z, and the boss advances past it
	/// while moving toward negative Z.
	/// </summary>
	private Vector3														mNextNode;
	/// <summary>
	/// Remaining nodes, consumed from the front in order; AppendPathnodes adds to the back.
	/// </summary>
	private List<Vector3>												mPathNodes						=	new List<Vector3>();
	
	/// <summary>
	/// Set by Activate and cleared by PreBossDown; it gates only the attack loop, while movement
	/// runs regardless.
	/// </summary>
	private bool														mActive;
	public Animator														TitancountAnimator;
	private Damageable													mDamageable;
	private CollectableDropper											mCollectableDropper;

	/// <summary>
	/// Health shown on the boss bar, kept here rather than read from the Damageable that HitByLava
	/// damages.
	/// </summary>
	private float														mHealth;
	private float														mMaxHealth;
	private BossBarGUI													mBossBar;

	public GameObject													BossDeathScene;

	[Header("AudioSources")]
	public AudioSource													BossDriveSound;
	public AudioSource													LavaAtmoSound;
	public AudioClip[]													MortarShotLongClips;
	public AudioSource													MortarShotLongSound;
	public AudioClip[]													MortarShotShortClip;
	public AudioSource													MortarShotShortSound;
	public AudioClip[]													BossLavaDamageClips;
	public AudioSource													BossLavaDamageSound;
	/// <summary>
	/// Amount passed to the Damageable on each HitByLava call.
	/// </summary>
	public float														DamageByLava					= 40f;

	#pragma warning restore 0168 
	#pragma warning restore 0219
	#pragma warning restore 0414 	



	#endregion
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region MonoBehaviour
	//------------------------------------------------------
	//------------------------------------------------------

	public float Speed												{ get { return mSpeed; } }

	private void Start()
	{
		instance													=	this;
		var nearestPlayer											=	PlayerInformation.GetNearestPlayer(transform.position, true);
		// X is 0 and Z is the nearest player's Z plus 100. With a player at Z 500 the boss starts
		// at Z 600, and the initial offset turns that 100-unit gap into a curve input of 40.
		transform.position											=	new Vector3(0f, 0f, nearestPlayer.transform.position.z + 100f);
		mOffsetZ													=	cInitialOffsetZ;
		mDamageable													=	GetComponent<Damageable>();
		// The Damageable stays invincible except during the call inside HitByLava.
		mDamageable.SetInvincible(true);
		mBossBar													=	BossBarGUI.instance;
		// Unparented so the boss's movement and rotation do not carry the aim marker along.
		Aim.SetParent(null);

		string[] layers												=	new string[] {"Track", "Walls"};
		teleportRaycastMask											=	LayerMask.GetMask(layers);
		
		mCollectableDropper											=	GetComponent<CollectableDropper>();
	}

	/// <summary>
	/// Must run before any TakeDamage, because the boss bar ratio divides by mMaxHealth.
	/// </summary>
	public void Init(float health, float maxHealth)
	{
		mHealth														=	health;
		mMaxHealth													=	maxHealth;
	}
	
	/// <summary>
	/// Called by the phase trigger. It moves the curve input 45 units higher and lets the next
	/// Update start the attack loop.
	/// </summary>
	public void Activate()
	{
		mOffsetZ 													=	cDefaultOffsetZ;
		mActive														=	true;

		transform.eulerAngles										=	new Vector3(0f,0f,0f);
	}


	private void Update()
	{
		// With both players dead the boss freezes: no movement, path, aim target or attack
		// updates.
		if(PlayerInformation.BothPlayersDead)
		{
			return;
		}

		// Stays 0 when no nodes are queued, so the boss and the fixed shredder parts are set to X
		// 0.
		float Xpos													=	0; //Path X-Position Lookup
		
		//Path Nodes
		if(mPathNodes.Count > 0)
		{
			var myPos												=	transform.position;
			// Passing below mNextNode's Z shifts the pair forward by one node per frame, taking
			// the queue's head as the new next node.
			if(myPos.z < mNextNode.z)
			{
				mPreviousNode										=	mNextNode;
				mNextNode											=	mPathNodes[0];
				mPathNodes.RemoveAt(0);
			}
			float faktor											=	CarrotHelper.faktorAusProzentualenAnteilen(mNextNode.z, mPreviousNode.z, transform.position.z);
			// The Lerp runs from the next node (factor 0) to the previous node (factor 1), so the
			// factor computed from the three Z values places the boss between them.
			Xpos													=	Mathf.Lerp(mNextNode.x, mPreviousNode.x, faktor);
			// Turns the wheel housing gradually toward previous minus next, which points to higher
			// Z; a larger RotationSpeed turns it faster.
			var currentRot											=	Vector3.Lerp(Radkasten.forward, mPreviousNode - mNextNode, Time.deltaTime * RotationSpeed);
			Radkasten.forward										=currentRot;
		}
		

		mTargetPos													= PlayerInformation.GetBackmostPlayer(false).transform.position;
		mDeltaZ														= transform.position.z - mTargetPos.z;
		// Example: boss Z 120, player Z 100 and offset -15 give Evaluate(5). The result times the
		// multiplier is the units per second subtracted from Z below.
		mSpeed 														= SpeedOverSignedDistance.Evaluate(mDeltaZ + mOffsetZ) * mInternalSpeedMultiplier;

		var targetPlayer											=	PlayerInformation.GetBackmostPlayer(false).transform;
		var targetPlayerPosition									=	targetPlayer.position;
		if(bossHasBeenBehindPlayer == false)
		{ 
			// Arms the overtaking check once the boss's Z is no more than 1 unit below the
			// backmost player's Z.
			if((targetPlayerPosition.z - this.transform.position.z) < 1.0f)
			{
				bossHasBeenBehindPlayer								=	true;
			}
		}
		if(bossHasBeenBehindPlayer == true)
		{
			var playerTrueCenterPos									=	this.transform.position;
			// Triggers when the boss is more than 2 units lower in Z than the player. For example,
			// boss Z 97 against player Z 100 gives -3.
			if((playerTrueCenterPos.z - targetPlayerPosition.z) < -2.0f)
			{
				// put the player before me (that makes it feel less cheap !)
				teleportToFront(targetPlayer);
			}
		}

		// At speed 10 and a 0.02 s frame the boss moves 0.2 units toward negative Z; Y is kept and
		// X comes from the path lookup.
		transform.position											=	new Vector3(Xpos, transform.position.y, transform.position.z - mSpeed * Time.deltaTime);
			
		// shredder animation
		float angle													=	360f * mSpeed * Time.deltaTime / (Mathf.PI * ShredderRotatingCylinderDiameter);
		ShredderRotatingCylinder.Rotate(Vector3.right, angle);
		// The fixed shredder parts follow the path X in local space.
		ShredderFixedPart1.localPosition							= new Vector3(Xpos, ShredderFixedPart1.localPosition.y, ShredderFixedPart1.localPosition.z);	
		ShredderFixedPart2.localPosition							= new Vector3(Xpos, ShredderFixedPart2.localPosition.y, ShredderFixedPart2.localPosition.z);
		
		UpdateRotation();
		
		if(mActive)
		{
			// A new attack starts only when none is running. The flag flips before each start, so
			// aimed shots and tile breaks alternate.
			if(mShootingRoutine == null)
			{
				if(mBreakTilesNext)
				{
					mBreakTilesNext									=	false;
					mShootingRoutine								=	StartCoroutine(BreakTile());
				}
				else
				{
					mBreakTilesNext									=	true;
					mShootingRoutine								=	StartCoroutine(AimAndShootAtPlayer());
				}
			}
		}
	}

	
	#endregion
	//################################################################################################
	//------------------------------------------------------
	//------------------------------------------------------
	#region Member Funktionen
	//------------------------------------------------------
	//------------------------------------------------------

	private void teleportToFront(Transform target)
	{
		// Probe point 15 units lower in Z and 2 units higher than the boss. A 5-unit downward ray,
		// ignoring triggers, checks for Track or Walls below it.
		var raycastStartpoint											=	this.transform.position - Vector3.forward * 15.0f + Vector3.up * (2.0f);
		var isTargetOnRail												=	false;
		RaycastHit hit;
		isTargetOnRail													= Physics.Raycast(raycastStartpoint, Vector3.down, out hit, 5f, teleportRaycastMask.value, QueryTriggerInteraction.Ignore);
		if(isTargetOnRail == false)
		{
			// With no ground below, the point moves 15 units further, to 30 below the boss's Z,
			// and is used without a second raycast.
			raycastStartpoint											-=	Vector3.forward * (15.0f);
		}
		// The player is placed at the probe point itself, 2 units above the boss's Y.
		target.transform.position										=	raycastStartpoint;
		// Turns the player to face negative Z.
		target.transform.LookAt(target.transform.position - Vector3.forward, Vector3.up);
		Rigidbody targetRb												=	target.GetComponent<Rigidbody>();
		if(targetRb != null)
		{
			targetRb.angularVelocity									=	Vector3.zero;
			targetRb.velocity											=	-Vector3.forward * 5.0f; 
		}
	}

	/// <summary>
	/// This gives null when z lies outside the node span or when fewer than two nodes remain;
	/// otherwise the path's X at z, between the bracketing nodes as Update follows them.
	/// </summary>
	private float? GetPathXPosition(float z)
	{
		float previousZ													= 0f;
		float nextZ														= 0f;
		// Scans consecutive pairs of the remaining queue only; mPreviousNode and mNextNode,
		// already removed from it, are not searched.
		for (int i = 0; i < mPathNodes.Count-1; i++)
		{
			var node													= mPathNodes[i+1];
			nextZ 														= node.z;
			previousZ													= mPathNodes[i].z;
			
			// The span is half-open, (nextZ, previousZ]. With nodes at Z 200 and 100, z 150
			// matches, while z 100 falls to the following pair if that pair starts at 100.
			if(z > nextZ && z <= previousZ)
			{
				return Mathf.Lerp(node.x, mPathNodes[i].x, CarrotHelper.faktorAusProzentualenAnteilen(nextZ, previousZ, z));
			}
		}
		return null;
	}

	private IEnumerator AimAndShootAtPlayer()
	{
		// One second passes before the aim marker appears.
		yield return new WaitForSeconds(1f);
		TitancountAnimator.SetBool("tesla", true);
		Aim.gameObject.SetActive(true);
		
		MortarShotLongSound.clip					=	MortarShotLongClips[Random.Range(0, MortarShotLongClips.Length)];
		MortarShotLongSound.pitch					=	Random.Range(0.85f,1.15f);
		MortarShotLongSound.Play();
		
		// The marker starts 5 units lower in Z than the boss.
		Aim.position 											= transform.position - Vector3.forward * 5f;
		float t 												= 0f;
		float multiplicator										= 3f;

		while(t < AimingTime)
		{
			t 													+= Time.deltaTime;
			// The chase rate starts at 3 and rises by 0.5 per second. At 0.02 s frames the marker
			// first closes about 6% of the remaining distance per frame, then more.
			multiplicator										+= Time.deltaTime * 0.5f;

			// Update keeps refreshing mTargetPos, so the marker trails a moving point rather than
			// a fixed one.
			Aim.position 										= Vector3.Lerp(Aim.position, mTargetPos, Time.deltaTime * multiplicator);
			yield return null;
		}
		TitancountAnimator.SetBool("tesla", false);

		
		MortarParticles.Play();
		yield return new WaitForSeconds(0.1f);
		Vector3 aimpos											= Aim.position;
		// The impact lands at Y 0 under the marker's X and Z, a tenth of a second after the
		// particle burst.
		Vector3 pos 											= new Vector3(aimpos.x, 0f, Aim.position.z);
		MortarHitPrefab.Spawn(pos);
		Aim.gameObject.SetActive(false);
		// Two-second pause before the handle clears and Update may start the tile break.
		yield return new WaitForSeconds(2f);
		mShootingRoutine 										= null;
	}

	private IEnumerator BreakTile()
	{
		yield return new WaitForSeconds(1f);
		LayerMask trackMask 									= LayerMask.GetMask(new string[]{"Debris_Trigger"});
		RaycastHit hit;
		// Probes at X 0, 120 units lower in Z than the boss, for a Debris_Trigger collider within
		// 5 units below Y 2. On a miss the coroutine ends at once and Update starts an aimed shot
		// next.
		if(Physics.Raycast(new Vector3(0f, 2f, transform.position.z - 120f), Vector3.down, out hit, 5f, trackMask))
		{
			GameObject hitObj 									= hit.collider.gameObject;
			// The path X at the debris Z decides which lanes are hit; outside the queued span a
			// random X in -12..12 is used instead.
			float? maybePathXPosition							= GetPathXPosition(hitObj.transform.position.z);
			TitancountAnimator.SetBool("tesla", true);

			if(!maybePathXPosition.HasValue)
			{
				maybePathXPosition								= Random.Range(-12f, 12f);
			}

			Vector3 mortarPos1;
			Vector3 mortarPos2;

			// The two mortars take the lane positions among -12, 0 and 12 that the path X does not
			// fall on, split at ±6. For example, X -9 gives 0 and 12, and X 3 gives -12 and 12.
			if(maybePathXPosition.HasValue && maybePathXPosition.Value < -6)
			{
				mortarPos1										= new Vector3(0f, 0f, hitObj.transform.position.z);
				mortarPos2										= new Vector3(12f, 0f, hitObj.transform.position.z);
			}
			else if(maybePathXPosition.HasValue && maybePathXPosition.Value > 6)
			{
				mortarPos1										= new Vector3(0f, 0f, hitObj.transform.position.z);
				mortarPos2										= new Vector3(-12f, 0f, hitObj.transform.position.z);
			}
			else
			{
				mortarPos1										= new Vector3(-12f, 0f, hitObj.transform.position.z);
				mortarPos2										= new Vector3(12f, 0f, hitObj.transform.position.z);
			}

			yield return new WaitForSeconds(1f);

			// Mortars start at the boss's current Z on their target lanes and travel to the debris
			// Z.
			Vector3 startPos1 									= new Vector3(mortarPos1.x, mortarPos1.y, transform.position.z);
			Vector3 startPos2 									= new Vector3(mortarPos2.x, mortarPos2.y, transform.position.z);
			GameObject m1 										= MortarAimAndHitPrefab.Spawn(startPos1);
			GameObject m2 										= MortarAimAndHitPrefab.Spawn(startPos2);

			MortarShotShortSound.pitch 							= Random.Range(0.85f, 1.15f);
			MortarShotShortSound.clip							= MortarShotShortClip[Random.Range(0, MortarShotShortClip.Length)];
			MortarShotShortSound.Play();
			
			TitancountAnimator.SetBool("tesla", false);
			
			float t 											= 0f;
			// They move linearly over one second; Vector3.Lerp clamps t, so the last frame lands
			// exactly on target even when t passes 1.
			while(t < 1f)
			{
				t 												+= Time.deltaTime;
				m1.transform.position 							= Vector3.Lerp(startPos1, mortarPos1, t);
				m2.transform.position 							= Vector3.Lerp(startPos2, mortarPos2, t);
				yield return null;
			}
		}
		// Reached on both the hit and the miss path.
		mShootingRoutine 										= null;
	}

	public void HitByLava()
	{
		if(PlayerInformation.BothPlayersDead)
		{
			return;
		}
		
		// Invincibility is lifted only around this one Damage call and restored right after it.
		mDamageable.SetInvincible(false);
		mDamageable.Damage(DamageByLava, Damageable.DamageType.unknown, false, true, false, true);
		
		BossLavaDamageSound.clip									=	BossLavaDamageClips[Random.Range(0,BossLavaDamageClips.Length)];
		BossLavaDamageSound.Play();
		mDamageable.SetInvincible(true);
		
		// The dropper is optional. It receives an offset of 10 units toward negative Z and the
		// nearest player's transform.
		if(mCollectableDropper != null)
		{
			var nearestPlayer										=	PlayerInformation.GetNearestPlayer(transform.position, true);
			var nearestPlayerTransform								=	nearestPlayer.transform;
			mCollectableDropper.SpawnCollectables(Vector3.forward * (-10.0f), nearestPlayerTransform);
		}
	}
	

	private void UpdateRotation()
	{
		var player												= PlayerInformation.GetNearestPlayer(transform.position, true).transform;
		var deltaPosition										= player.position - transform.position;
		// Y is dropped so the angle is measured in the horizontal plane.
		deltaPosition											= new Vector3(deltaPosition.x, 0f, deltaPosition.z);

		// The sign of this dot product with the parent's right axis tells which side the player is
		// on, because Vector3.Angle alone returns only 0 to 180.
		float dot 												= CarrotHelper.dot2DWithoutNormalization(deltaPosition.x, deltaPosition.z, RotationPivot.parent.right.x, RotationPivot.parent.right.z);
		float angleSigned										= Vector3.Angle(-RotationPivot.parent.up, deltaPosition);
		// Applied as a local Z rotation: a player 30 degrees off on the right side gives +30, and
		// on the left side -30.
		RotationPivot.localRotation								= Quaternion.Euler(0f, 0f, dot >= 0 ? angleSigned : -angleSigned);
	}
	
	public void TakeDamage(float damage)
	{
		mHealth 												-= damage;
		// The bar receives the ratio, e.g. 250 of 1000 shows 0.25; health can drop below 0, which
		// makes the ratio negative.
		mBossBar.SetBossHealthPercentage(mHealth / mMaxHealth);

		if(mHealth <= 0)
		{
			// Stops the running attack and any speed ramp before the death sequence begins.
			StopAllCoroutines();
			StartCoroutine(PreBossDown());
		}
	}

	private IEnumerator PreBossDown()
	{
		// Blocks new attacks, while movement in Update continues.
		mActive													=	false;
		LevelInfo.Instance.LevelFinished = true;
		if(PlayerInformation.playerOne != null)
		{
			PlayerInformation.playerOne.GetComponent<Damageable>().SetInvincible(true);
		}
		if(PlayerInformation.playerTwo != null)
		{
			PlayerInformation.playerTwo.GetComponent<Damageable>().SetInvincible(true);
		}
		mBossBar.DisableHud();
		
		if(JoinInfo.Instance != null)
		{
			JoinInfo.Instance.gameObject.SetActive(false);
		}
		if(ComboMeterGUI.instance != null)
		{
			ComboMeterGUI.instance.Reset();
		}
		if(GameConsole.instance != null)
		{
			GameConsole.instance.ShowPlayerGameUI(false, -1);
			GameConsole.instance.ShowScoreUI(false);
		}
		TitancountAnimator.SetBool("tesla", false);
		TitancountAnimator.SetBool("rush", true);
		// Six explosions 0.8 to 1.2 s apart, so BossDown follows about 4.8 to 7.2 s later. Each
		// spawn gets the boss transform and an offset of about 10 up and 2 toward negative Z.
		for(int i = 0; i < 6; i++)
		{
			ExplosionPrefab.Spawn(transform, Vector3.up * 10f + Random.onUnitSphere - Vector3.forward * 2f);
			yield return new WaitForSeconds(Random.Range(0.8f, 1.2f));
		}
		BossDown();
	}

	private void BossDown()
	{
		// Shows the death scene and reapplies player invincibility, this time checking each
		// Damageable for null.
		this.BossDeathScene.SetActive(true);
		
		if(PlayerInformation.playerOne != null)
		{
			var d																=	PlayerInformation.playerOne.gameObject.GetComponent<Damageable>();
			if(d != null) { d.SetInvincible(true); }
		}
		if(PlayerInformation.playerTwo != null)
		{
			var d																=	PlayerInformation.playerTwo.gameObject.GetComponent<Damageable>();
			if(d != null) { d.SetInvincible(true); }
		}
	}

	/// <summary>
	/// Raises mInternalSpeedMultiplier from 1 to 2 over about one second; Lerp clamps, so it ends
	/// at exactly 2 and stays there.
	/// </summary>
	private IEnumerator RampUpSpeedMultiplier()
	{
		float t = 0f;
		while(t < 1f)
		{
			t 												+= Time.deltaTime;
			mInternalSpeedMultiplier 						= Mathf.Lerp(1f,2f,t);
			yield return null;
		}
	}

	/// <summary>
	/// Appends nodes shifted by offset to the back of the queue. If the queue was empty, including
	/// after earlier nodes were used up, the boss's position becomes the previous node and the
	/// first new node the next one. With an empty queue, an empty nodes array makes mPathNodes[0]
	/// throw.
	/// </summary>
	public void AppendPathnodes(Vector3[] nodes, Vector3 offset)
	{
		bool firstWave													= false;
		if(mPathNodes.Count == 0)
		{
			firstWave													= true;
		}
		foreach(Vector3 node in nodes)
		{
			mPathNodes.Add(node + offset);
		}
		
		if(firstWave)
		{
			mPreviousNode												= transform.position;
			mNextNode													= mPathNodes[0];
			mPathNodes.RemoveAt(0);
		}
	}
	#endregion
	//################################################################################################
}

//######################################################################
/*                           E N D E                                  
*/
