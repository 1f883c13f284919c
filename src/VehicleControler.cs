/*
 * Drives a four-wheeled Rigidbody vehicle. Callers set throttle, brake, steering and boost through
 * public methods, which mostly just store target values; FixedUpdate then turns those into
 * WheelCollider motor, brake and steer values plus body torques and forces. Each physics step
 * refreshes the grounded flags and forward speed, drains or refills the boost timer, applies
 * torques, and raises lift-off and touch-down events when the grounded state changes. A repeating
 * raycast tracks a moving ground rigidbody, whose velocity is subtracted from speed. When a
 * PlayerInformation component is present, engine and boost draw on its pressure, and pulling
 * forces and a reverse-steering override also apply. Weapon mounting, the death plane and surface
 * drag are handled here too.
 */
using UnityEngine;
using System.Linq;
using System;

[RequireComponent (typeof (Rigidbody))]
public class VehicleControler : MonoBehaviour { 
	
	/// <summary>
	/// Set only by UpdateSurfaceInternal to the largest Drag among attached SurfaceMod components,
	/// then added to the grounded drag in UpdateDrag.
	/// </summary>
	[HideInInspector]
	public float DragModifier;
	/// <summary>
	/// Subtracted along world-up from the centre of mass captured in OnEnable, so a value of 0.5
	/// moves the centre of mass 0.5 units down.
	/// </summary>
	public float LowerCenterOfMass;
	/// <summary>
	/// Evaluated with currentSpeed in km/h to get drive torque; the result is then scaled by
	/// throttle and split front/back in ApplyMotorTorque.
	/// </summary>
	public AnimationCurve TorqueToSpeed;
	public AnimationCurve BoostTorqueToSpeed;
	//strongly related to shop_item stat "BOOST" threshold and cooldown arrays
	[TooltipAttribute("Update ShopItem stat value calculation if you change this! It is also cool down time.")]
	public float MaxBoostTime;
	public ForceControl BoostInitForce;
	public ForceControl BoostEndForce;
	/// <summary>
	/// Boost seconds regained per second of refill; 0.5 with a 3 s MaxBoostTime refills an empty
	/// tank in 6 s.
	/// </summary>
	public float BoostRefillFactor;

	/// <summary>
	/// Pressure drained per second while the engine delivers torque; ApplyPullingForces also reuses
	/// it as a rate scale.
	/// </summary>
	const float EnginePressureDrain = 10f;
	/// <summary>
	/// Pressure drained per second while boosting; if the drain cannot be paid, the boost ends.
	/// </summary>
	public float BoostPressureDrain = 40f;
	/// <summary>
	/// A negative value marks that the base boost values have not yet been captured by
	/// SetBoostUpgrade.
	/// </summary>
	private float MaxBoostTime_original = -1;
	private float BoostRefillFactor_original;
	private float BoostPressureDrain_original;

	public float MaxReverseTorque;
	public float MaxSteeringAngle;
	public float MaxSteeringAngleWhileBoost;
	public float MaxBrakingTorque;
	public float MaxReverseSpeed;
	public float TorqueRatioFrontBack;
	public float DragRampFactor = 4f;
	public float MidAirTorque;
	public float OnGroundTorque;
	public float DefaultDrag;
	public float MidairBoostForce = 0.3f;
	public float PullingForceFactor = 1;
	public bool FrontCollisionCorrection = true;

	public delegate void LiftOffDelegate();
	public LiftOffDelegate OnLiftOff;
	public delegate void TouchDownDelegate();
	public TouchDownDelegate OnTouchDown;
	public delegate void CollisionDelegate(Collision collision, Rigidbody rb);
	public CollisionDelegate OnCollision;
	
	public WheelCollider Wheel_BR;
	public WheelCollider Wheel_BL;
	public WheelCollider Wheel_FR;
	public WheelCollider Wheel_FL;
	public IAbstractGun Gun;
	public GameObject SecondaryWeaponFront;
	public GameObject SecondaryWeaponRear;
	public GameObject SecondaryWeaponTop;
	public GameObject SecondaryWeaponBottom;
	public VehiclePlayerSoundSystem vehiclePlayerSoundSystem {
		get;
		private set;
	}

	[TooltipAttribute("ParticleSystem group which will be spawned on Start if wheel colliders exist at the left and right rear.")]
	public GameObject DrivingTrailParticlesystemPrefab;

	/// <summary>
	/// Lazily fetched, so the property works even if read before Awake.
	/// </summary>
	public PlayerInformation Info {
		get {
			if (mInfo == null) {
				mInfo = GetComponent<PlayerInformation>();
			}
			return mInfo;
		}
	} 

	/// <summary>
	/// The front-left wheel stands in for all four; 0 when that wheel is not assigned.
	/// </summary>
	public float CurrentTorque {
		get {
			if( Wheel_FL != null ) {
				return Wheel_FL.motorTorque;
			} else {
				return 0;
			}
		}
	}

	public float BrakeTorque {
		get {
			if( Wheel_FL != null ) {
				return Wheel_FL.brakeTorque;
			} else {
				return 0;
			}
		}
	}

	public float BoostTime {
		get {
			return mBoostTime;
		}
	}
	public bool IsBoosting {
		get {
			return mBoostActive;
		}
	}

	public float Steering {
		get {
			return mSteering;
		}
	}

	public float DriveTorque {
		get {
			return mDriveTorque;
		}
	}
	
	public Vector3 GroundVelocity {
		get {
			return mGroundVelocity;
		}
	}
	
	public float CurrentGroundDistance {
		get; private set;
	}
	
	/// <summary>
	/// Sets the flag directly, without the force, drag and steering-angle changes that EnableBoost
	/// and DisableBoost make through SetBoost.
	/// </summary>
	public void SetBoostState(bool state) {
		mBoostActive = state;
	}

	private void Awake() {
		mInfo = GetComponent<PlayerInformation>();
		aibase = GetComponent<AIBase>();
	}

	void Start() {
        // The sound system is looked up only here, so UpdateSurfaceInternal can change its water
        // flag only after Start.
        vehiclePlayerSoundSystem = GetComponentInChildren<VehiclePlayerSoundSystem>();

        if (DrivingTrailParticlesystemPrefab != null) {

			var tmpParticleSystem = Instantiate<GameObject>(DrivingTrailParticlesystemPrefab).transform;
            tmpParticleSystem.SetParent(transform);
            tmpParticleSystem.localPosition = Vector3.zero;
            tmpParticleSystem.localRotation = Quaternion.identity;

			// sync particles with wheel colliders
			var wheelColliders = GetComponentsInChildren<WheelCollider>( true );

			// Assigned rear wheels are preferred; if either is missing, the loop below searches
			// all wheel colliders and can replace both, with the last match on each side winning.
			Transform leftRearWheel = (Wheel_BL != null) ? Wheel_BL.transform : null;
			Transform rightRearWheel = (Wheel_BR != null) ? Wheel_BR.transform : null;
			if( leftRearWheel == null || rightRearWheel == null ) {
				for( int i = 0; i < wheelColliders.Length; i++ ) {
					// Negative local z means behind the pivot and negative local x means the left
					// side; positive x is the right side.
					if( wheelColliders[i].transform.localPosition.z < 0 && wheelColliders[i].transform.localPosition.x < 0 ) {
						leftRearWheel = wheelColliders[i].transform;
					}
					if( wheelColliders[i].transform.localPosition.z < 0 && wheelColliders[i].transform.localPosition.x > 0 ) {
						rightRearWheel = wheelColliders[i].transform;
					}
				}
			}
			
			if( leftRearWheel != null && rightRearWheel != null ) {
				for( int i = 0; i < tmpParticleSystem.childCount; i++ ) {
                    var childName = tmpParticleSystem.GetChild(i).gameObject.name;
                    // Trail children are matched to a side by the last character of their name,
                    // 'L' or 'R'; children ending in anything else keep their prefab position.
                    if (childName[childName.Length - 1] == 'L') {
                        tmpParticleSystem.GetChild(i).transform.position = leftRearWheel.position;
                    } else if (childName[childName.Length - 1] == 'R') {
                        tmpParticleSystem.GetChild(i).transform.position = rightRearWheel.position;
                    }
				}
			} else {
				Debug.LogWarning("A trail particle system should be spawned but left and right wheel couldn't be identified!");
			}


            // Particles come from the spawned trail group if one exists, otherwise from any child;
            // either way they get a back-reference to this controller.
            vehicleParticles = tmpParticleSystem.GetComponentInChildren<VehicleParticles>(true);
		} else {
            vehicleParticles = GetComponentInChildren<VehicleParticles>(true);
        }

		if (vehicleParticles != null) {
			vehicleParticles.VehicleObject = this;
		}
		UpdateGroundRigidbody();
	}

	void OnEnable() {
        // Refills the boost tank and records the unboosted steering angle that SetBoost restores
        // when a boost ends.
        mBoostTime = MaxBoostTime;
        mDefaultSteeringAngle = MaxSteeringAngle;
        rb = GetComponent<Rigidbody>();

		// Captured only on the first enable, so re-enabling does not lower the centre of mass a
		// second time.
		if( mInitialCenterOfMass == null ) {
			mInitialCenterOfMass = rb.centerOfMass;
		}
		RestoreCenterOfMass();

		if( mInfo == null ) {
			mInfo = GetComponent<PlayerInformation>();
		}

		// Vehicles with player information re-sample the ground every 0.2 s, all others every 1 s.
		if (mInfo == null) {
			InvokeRepeating("UpdateGroundRigidbody", 0.1f, 1);
		} else {
			InvokeRepeating( "UpdateGroundRigidbody", 0.1f, 0.2f );
		}
	}

	void OnDisable() {
		CancelInvoke("UpdateGroundRigidbody");

		// Surface modifiers are dropped on disable, so drag from them does not carry over when the
		// vehicle is re-enabled.
		SurfaceMod[] mods = gameObject.GetComponents<SurfaceMod>();
		foreach (var mod in mods)
			Destroy(mod);
	}

	void FixedUpdate() {
		updateGroundedStateVariables();

		// Wheel circumference in metres times rpm gives metres per minute; times 60 and 0.001
		// gives km/h. Radius 0.5 at 300 rpm gives about 942 m/min, 56.5 km/h.
		currentSpeedWheels = 2 * Mathf.PI * Wheel_FL.radius * Wheel_FL.rpm * 60 * 0.001f;

		if( mGroundRigidbody != null ) {
			// Horizontal velocity relative to the ground body, projected on the vehicle's forward
			// axis and converted from m/s to km/h; moving at 10 m/s along forward on a static
			// surface gives 36 km/h, backward motion gives negative values.
			currentSpeed = ((rb.velocity.x - mGroundVelocity.x) * transform.forward.x + (rb.velocity.z - mGroundVelocity.z) * transform.forward.z) * 3.6f;
		} else {
			currentSpeed = (rb.velocity.x * transform.forward.x + rb.velocity.z * transform.forward.z) * 3.6f;
		}

		// While boosting, the tank drains one second per second and Accelerate(true) forces full
		// drive torque each step; the boost ends once fewer than 0.01 s remain.
		if(mBoostActive && mBoostTime > 0)
		{
				mBoostTime -= Time.fixedDeltaTime ;
				if (mBoostTime < 0.01f) {
					DisableBoost();
				} else {
					Accelerate(true);
				}
		} else if(mBoostTime < MaxBoostTime ) {
			// Refill is not clamped, so the tank can end slightly above MaxBoostTime, which still
			// passes the full-tank check in EnableBoost.
			mBoostTime += Time.fixedDeltaTime*BoostRefillFactor;
			if (mBoostTime >= MaxBoostTime) {
				// A full tank cancels any end force still pending from a mid-air boost end.
				mActivateBoostEndForceOnTouchDown = false;
				BoostEndForce.Deactivate();
			}
		}

		ApplyMotorTorque(mDriveTorque);
		ApplyBrakeTorque(mBrakeTorque);
		// Mid-air yaw torque is applied every step; on the ground only when steering input is
		// non-zero.
		if(isMidAir) {
			ApplySteeringTorque(mMidAirTorque);
		}
		else if(mGroundTorque != 0) {
			ApplySteeringTorque(mGroundTorque);
		}

		ApplyMidAirBoostForce();

		// Pulling and the reverse-steering override need the map coordinate in PlayerInformation,
		// so they run only for vehicles that have one.
		if( mInfo != null ) {
			ApplyPullingForces();
		
			BackwardsSteeringOverride();
		}
		if( isMidAir && mInfo != null ){

			// lastHeight is refreshed only while grounded, so this is how far the vehicle has
			// risen since it left the ground.
			var driveStrength = transform.position.y - lastHeight;

			// Rising more than 2.5 units while still climbing faster than 10 m/s removes half the
			// rise from vertical speed each step; a rise of 4 removes 2 m/s.
			if( driveStrength > 2.5f ) {
				if (rb.velocity.y > 10) {
					var tmp = Mathf.Max(0.5f * driveStrength, -3f);
					rb.velocity -= Vector3.up * tmp;
				}
			}
			
		} else {
			lastHeight = transform.position.y;
		}

		// Edge detection: LiftOff and TouchDown fire once per change, compared against the
		// previous physics step.
		if(mMidAirInPreviousFrame != isMidAir) {
			if(isMidAir) {
				LiftOff();
			} else {
				TouchDown();
			}
		}
		mMidAirInPreviousFrame = isMidAir;
	}

	void Update() {
		// Players must carry the "player" tag and a PlayerInformation in a parent to be handled;
		// other vehicles need an AIBase and are checked against a death plane that depends on
		// their track position.
		if (transform.position.y < LevelInfo.Instance.DeathPlaneYCoordinate) {
			if (gameObject.CompareTag("player") && (gameObject.GetComponentInParent<PlayerInformation>() != null)) {
				Debug.Log("Player: bottom reached", gameObject);
				LevelInfo.Instance.TemporaryDeath(gameObject, null, null);
			} else {
				if (aibase != null) {
					if (transform.position.y < LevelInfo.Instance.getDeathPlaneYCoordinate(aibase.CurrentAbsoluteFrontBack)) {
						Debug.Log("Enemy: bottom reached. aibase: " + aibase + " LevelInfoY: " + LevelInfo.Instance.DeathPlaneYCoordinate + " ownY: " + LevelInfo.Instance.getDeathPlaneYCoordinate(aibase.CurrentAbsoluteFrontBack) + " frontback: " + aibase.CurrentAbsoluteFrontBack);
						var d = GetComponent<Damageable>();
						// Damageable vehicles die through their own death handling; others are
						// simply destroyed.
						if (d != null) {
							d.Die(Damageable.DamageType.unknown, true, false);
						} else {
							Destroy(gameObject);
						}
					}
				}
			}
		}


		UpdateDrag();
	}

	void UpdateGroundRigidbody() {
		RaycastHit hit;
		// The ray starts one unit above the pivot and runs 80 units along the vehicle's down axis,
		// ignoring triggers; ground distance is therefore measured from that raised point.
		if(Physics.Raycast(transform.position + Vector3.up, transform.up*-1, out hit, 80f, Physics.AllLayers, QueryTriggerInteraction.Ignore)) {
			CurrentGroundDistance = hit.distance;
			// Only a hit within 1.2 units updates the ground body; a farther hit keeps the
			// previous one, and only a miss clears it.
			if(hit.distance < 1.2f) {
				mGroundRigidbody = hit.rigidbody;
			}
		} else {
			CurrentGroundDistance = -1;
			mGroundRigidbody = null;
		}

		// Unmatched tags leave the particle ground type as it was.
		if (vehicleParticles != null && hit.collider != null) {
			if (hit.collider.CompareTag("riverbed") || hit.collider.CompareTag("matDirt")) {
				vehicleParticles.changeBasicGroundType(VehicleParticles.GroundType.Dirt);
			}
			else if (hit.collider.CompareTag("matTiles") || hit.collider.CompareTag("matWood")) {
				vehicleParticles.changeBasicGroundType(VehicleParticles.GroundType.Tiles);
			}
			else if (hit.collider.CompareTag("matRock")) {
				vehicleParticles.changeBasicGroundType(VehicleParticles.GroundType.Rock);
			}
			else if (hit.collider.CompareTag("matMetal")) {
				vehicleParticles.changeBasicGroundType(VehicleParticles.GroundType.Metal);
			}
			
		}

		// Ground velocity is a snapshot taken at the invoke rate, so speed calculations use a
		// value up to 0.2 s or 1 s old.
		if(mGroundRigidbody != null) {
			mGroundVelocity = mGroundRigidbody.velocity;
		} else {
			mGroundVelocity = Vector3.zero;
		}

	}

	public bool Accelerating {
		get { return mDriveState; }
	}

	public void Accelerate(bool accelerate) {
		mDriveState = accelerate;
		// The conditional binds looser than '+', so IncreasedTorque is added only on the normal
		// curve; the boost curve is used only when boosting with all four wheels grounded.
		mDriveTorque = accelerate ? (mBoostActive && isGrounded ? BoostTorqueToSpeed.Evaluate(currentSpeed) : TorqueToSpeed.Evaluate(currentSpeed) + IncreasedTorque) : 0;
	}

	[HideInInspector]
	public float IncreasedTorque = 0;


	public void AccelerateWithThrottle(float throttle) {
		// Throttle below 0.05 still yields a small torque but counts as not driving, which lets
		// ApplyBrakeTorque release brakes and apply reverse logic.
		mDriveState = throttle > 0.05f;
		mDriveTorque = (mBoostActive && isGrounded ? BoostTorqueToSpeed.Evaluate(currentSpeed) : TorqueToSpeed.Evaluate(currentSpeed) + IncreasedTorque) * throttle;
	}

	public void Brake(bool brake) {
		// Braking cancels the drive state, so ApplyBrakeTorque's reverse branch can engage.
		if(mDriveState) {
			if(brake) {
				mDriveState = false;
			}
		}
		mBrakeState = brake;
		mBrakeTorque = brake ? MaxBrakingTorque : 0;
	}

	public void BlockWheels() {
		// Writes wheel brake torque directly, bypassing mBrakeTorque; it lasts only until
		// ApplyBrakeTorque next writes these wheels.
		Wheel_FL.brakeTorque = 1e5f;
		Wheel_FR.brakeTorque = 1e5f;
		Wheel_BL.brakeTorque = 1e5f;
		Wheel_BR.brakeTorque = 1e5f;

	}

	/// <summary>
	/// Clears both the stored targets and the wheel values, so the next FixedUpdate also applies
	/// zero.
	/// </summary>
	public void SetTorquesToZero() {
		mDriveState = false;
		mBrakeState = false;
		mDriveTorque = 0;
		mBrakeTorque = 0;
		Wheel_FL.motorTorque = 0;
		Wheel_FR.motorTorque = 0;
		Wheel_BL.motorTorque = 0;
		Wheel_BR.motorTorque = 0;
	}

	[SerializeField]
	private bool mBrakeState;
	private float mMidAirTorque;
	private float mGroundTorque;
	/// <summary>
	/// Input is applied only when steerOverride matches the current override state: while the
	/// reverse override is active, normal calls are ignored, and override calls are ignored
	/// otherwise.
	/// </summary>
	public void Steer(float value, bool steerOverride = false) {
		if( Wheel_FR!= null && Wheel_FL != null &&  steerOverride == mOverrideSteering) {
			mSteering = value * MaxSteeringAngle;
			Wheel_FR.steerAngle = mSteering;
			Wheel_FL.steerAngle = mSteering;
			// The same input also scales the yaw torques FixedUpdate applies in the air and on the
			// ground.
			mMidAirTorque = value * MidAirTorque;
			mGroundTorque = value * OnGroundTorque;
		}
	}

	bool mBoostActive;
	bool mBoostLocked = false;

	/// <summary>
	/// Upgrades are applied to the base values captured on the first call, so they never compound:
	/// a 3 s tank with modifier 1.5 becomes 4.5 s, and a later call with 2 gives 6 s, not 9 s.
	/// </summary>
	public void SetBoostUpgrade(float boostRefillFactorModfier, float pressureConsumeModfier, float boostTimeModfier, float initialForceAtBoostActivation, float pencentageOfBoostTimeConsumedAtBoostActivation, float pressureConsumptionAtBoostActivation, int numberOfFramesToApplyExtraBoost) {

		if (MaxBoostTime_original < 0) {
			MaxBoostTime_original = MaxBoostTime;
			BoostRefillFactor_original = BoostRefillFactor;
			BoostPressureDrain_original = BoostPressureDrain;
		} else {
			MaxBoostTime = MaxBoostTime_original;
			BoostRefillFactor = BoostRefillFactor_original;
			BoostPressureDrain = BoostPressureDrain_original;
		}

		MaxBoostTime *= boostTimeModfier;
		// Refills the tank to the new maximum.
		mBoostTime = MaxBoostTime;
		BoostRefillFactor *= boostRefillFactorModfier;
		BoostPressureDrain *= pressureConsumeModfier;
		mPencentageOfBoostTimeConsumedAtBoostActivation = pencentageOfBoostTimeConsumedAtBoostActivation;
		mPressureConsumptionAtBoostActivation = pressureConsumptionAtBoostActivation;
		BoostInitForce.SetBoostForceModfier(initialForceAtBoostActivation, numberOfFramesToApplyExtraBoost);
		// Clears any extra force configured on the end force.
		BoostEndForce.SetBoostForceModfier(0, 0);
	}
	public void EnableBoost( bool onlyEnableBoostWithMaxBoostTime = true ) {
		if (mBoostActive) {
			return;
		}
		if (mBoostLocked) {
			return;
		}
		// By default a boost can start only from a full tank.
		if( mBoostTime < MaxBoostTime && onlyEnableBoostWithMaxBoostTime ) {
			return;
		}
		if( mBoostTime <= 0) {
			return;
		}
		
		// Players pay pressure up front and lose a share of the tank; a share of 0.2 with a 4 s
		// tank removes 0.8 s. Vehicles without PlayerInformation skip this cost.
		if( mInfo != null) {
			if(mInfo.TryToConsumePressure(mPressureConsumptionAtBoostActivation)) {
				mBoostTime -= mPencentageOfBoostTimeConsumedAtBoostActivation * MaxBoostTime;
			} else {
				return;
			}
		}
			
		BoostEndForce.Deactivate();
		BoostInitForce.Activate();
		SetBoost(true);
	}

	/// <summary>
	/// In the air the end force waits for TouchDown via a flag, since it is only activated on the
	/// ground.
	/// </summary>
	public void DisableBoost() {
		if( !mBoostActive ) {
			return;
		}

		BoostInitForce.Deactivate();
		if(!isMidAir) {
			BoostEndForce.Activate();
		} else {
			mActivateBoostEndForceOnTouchDown = true;
		}

		SetBoost(false);
	}

	void SetBoost(bool isActive) {

		mBoostActive = isActive;
		UpdateDrag();
	
		// Swaps between the boost steering limit and the angle recorded in OnEnable; Steer reads
		// MaxSteeringAngle, so the change takes effect on the next steering call.
		MaxSteeringAngle = mBoostActive ? MaxSteeringAngleWhileBoost : mDefaultSteeringAngle;
	}

	/// <summary>
	/// While locked, EnableBoost refuses to start a boost; an active boost is not stopped.
	/// </summary>
	public void LockBoost(bool locked) { 
		mBoostLocked = locked;
	}


	public void Shoot(bool shootState) {
		if( Gun != null && Gun.enabled ) { 
			Gun.Shoot(shootState);
		}
	}

	public void UseFrontSecondaryWeapon() {
		if( SecondaryWeaponFront != null) {
			// Weapons receive "Use" and "Release" messages; objects without a handler ignore them.
			SecondaryWeaponFront.SendMessage("Use", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void UseRearSecondaryWeapon() {
		if( SecondaryWeaponRear  != null) {
			SecondaryWeaponRear.SendMessage("Use", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void ReleaseRearSecondaryWeapon() {
		if( SecondaryWeaponRear  != null) {
			SecondaryWeaponRear.SendMessage("Release", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void UseTopSecondaryWeapon() {
		if( SecondaryWeaponTop  != null) {
			SecondaryWeaponTop.SendMessage("Use", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void ReleaseTopSecondaryWeapon() {
		if( SecondaryWeaponTop  != null) {
			SecondaryWeaponTop.SendMessage("Release", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void UseBottomSecondaryWeapon() {
		if( SecondaryWeaponBottom != null) {
			SecondaryWeaponBottom.SendMessage("Use", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void ReleaseBottomSecondaryWeapon() {
		if( SecondaryWeaponBottom  != null) {
			SecondaryWeaponBottom.SendMessage("Release", SendMessageOptions.DontRequireReceiver);
		}
	}

	void ApplyMotorTorque(float torque) {


		if( mInfo != null ) {
			// Slowed vehicles get a quarter of the torque, and this reduced value feeds the wheel
			// split below.
			if( mInfo.IsSlowedDown ) {
				torque *= 0.25f;
			}
			// Engine drain is attempted but its result ignored, so the engine keeps running
			// without pressure; only the boost drain can end the boost.
			if( torque != 0 && mInfo.EngineConsumesPressure ) {
				mInfo.TryToConsumePressure(EnginePressureDrain * Time.fixedDeltaTime);
			}
			
			if( mBoostActive ) {
				var shouldContinueBoost = mInfo.TryToConsumePressure(BoostPressureDrain * Time.fixedDeltaTime);
				if( !shouldContinueBoost ){
					DisableBoost();
				}
			}
		}
		
		// Front wheels get 1 - ratio of the torque, rear wheels get ratio; ratio 0.3 with 1000
		// torque gives 700 to each front wheel and 300 to each rear wheel.
		var baseTorque = 1f - TorqueRatioFrontBack;
		var bonusTorque = TorqueRatioFrontBack ;
		
		// Wheels off the ground get no torque unless AccelerateOnSpawn is set; TouchDown clears
		// that flag on the first landing.
		Wheel_FL.motorTorque = (Wheel_FL.isGrounded || this.AccelerateOnSpawn) ? torque*baseTorque : 0f;
		Wheel_FR.motorTorque = (Wheel_FR.isGrounded || this.AccelerateOnSpawn) ? torque*baseTorque : 0f;
		Wheel_BR.motorTorque = (Wheel_BR.isGrounded || this.AccelerateOnSpawn) ? torque*bonusTorque : 0f;
		Wheel_BL.motorTorque = (Wheel_BL.isGrounded || this.AccelerateOnSpawn) ? torque*bonusTorque : 0; 
	}

	void ApplyBrakeTorque(float torque) {

		// While moving forward, brake torque goes to all four wheels.
		if(currentSpeed > 0)
		{
			Wheel_FL.brakeTorque = torque;
			Wheel_FR.brakeTorque = torque;
			Wheel_BR.brakeTorque = torque;
			Wheel_BL.brakeTorque = torque;
		}

		// Runs after the block above and overrides it: when not driving and above MaxReverseSpeed,
		// brakes are released and the brake input becomes reverse motor torque, replacing what
		// ApplyMotorTorque set this step. With MaxReverseSpeed at -20, reverse torque stops once
		// the vehicle reaches -20 km/h backward.
		if(!mDriveState && currentSpeed > MaxReverseSpeed)
		{
			Wheel_FL.brakeTorque = 0;
			Wheel_FR.brakeTorque = 0;
			Wheel_BR.brakeTorque = 0;
			Wheel_BL.brakeTorque = 0;
			var reverseTorque = mBrakeState ? -MaxReverseTorque : 0;
			Wheel_FL.motorTorque = reverseTorque;
			Wheel_FR.motorTorque = reverseTorque;
			Wheel_BR.motorTorque = reverseTorque;
			Wheel_BL.motorTorque = reverseTorque;
		}
	}

	bool mOverrideSteering;

	void BackwardsSteeringOverride() {
		if(currentSpeed < 0) {


			// Despite its name, dot holds the angle in degrees between the vehicle's heading and
			// the track direction.
			var currentDirection = Sectormap.instance.TrackDirectionAtPosition(mInfo.MapCoord).normalized;
			var dot = Vector3.Angle(transform.forward, currentDirection);
		 
			// Reversing while facing more than 90 degrees away from the track forces full steering
			// lock, toward +1 when the map x coordinate is past 0.5 and -1 otherwise.
			if( dot > 90 ) {
				// The flag is set before calling Steer so its override guard accepts the call.
				mOverrideSteering = true;

				if( mInfo.MapCoord.x > 0.5f ) {
					Steer(1, true);
				} else {
					Steer(-1, true);
				}
			}
			else {
				mOverrideSteering = false;
			}

		} else {
			mOverrideSteering = false;
		}
	}

	void ApplySteeringTorque(float torque) {
		rb.AddRelativeTorque(Vector3.up*torque);
	}

	void ApplyMidAirBoostForce() {
		// Needs all four wheels off the ground; the threshold compares rigidbody speed in m/s, not
		// the km/h used by currentSpeed.
		if(mBoostActive && !Wheel_BL.isGrounded && !Wheel_BR.isGrounded && !Wheel_FL.isGrounded && !Wheel_FR.isGrounded) {
			if( rb.velocity.magnitude < MidairBoostForceVelocityThreshold ) {
				// A velocity change each physics step; 0.3 per step at 50 steps per second adds up
				// to 15 m/s per second.
				rb.AddForce(transform.forward*MidairBoostForce, ForceMode.VelocityChange);	
			}
		}
	}

    private bool mActivateBoostEndForceOnTouchDown;
	private float mPencentageOfBoostTimeConsumedAtBoostActivation;
	private float mPressureConsumptionAtBoostActivation;
    private float mSteeringTorqueFactor;

    public float FrontCollisionCorrectionForceFactor;


	public bool ExtraPushOnLiftOff;
	public float ExtraPushForceFactor;
	public bool IsMagnetizeable;
	

	Rigidbody mGroundRigidbody;
	Vector3 mGroundVelocity;
	Rigidbody rb;
	float mBoostTime;
	float mDefaultSteeringAngle;
	bool mMidAirInPreviousFrame;
	PlayerInformation mInfo;
	Vector3? mInitialCenterOfMass = null;
	Transform mPullingVehicle;
	float mPullingDistance;
	float mPullingDistanceDelta;
	SpringJoint mSpring;

	float mSteering;
	float mDriveTorque;
	bool mDriveState;
	float mBrakeTorque;
	public bool AccelerateOnSpawn;

	void ApplyPullingForces() {

		if( mPullingVehicle != null ) {

			// A positive delta shrinks the target distance; delta 1 at a 0.02 s step removes 0.2
			// units per step, 10 per second, never going below 3.
			mPullingDistance -= mPullingDistanceDelta * Time.fixedDeltaTime * EnginePressureDrain;
			if( mPullingDistance < 3 ) {
				mPullingDistance = 3;
			}

			Vector3 attachPoint = transform.position + transform.forward*1.7f;

			float dist = Sectormap.instance.GetMiddleTrackDistance(attachPoint, mPullingVehicle.position);
			
			var currentDirection = Sectormap.instance.TrackDirectionAtPosition(mInfo.MapCoord).normalized;

			// The force grows with both the excess distance and the distance itself; factor 1,
			// distance 8 and target 5 give an impulse of 24 along the track, and a distance under
			// the target gives a negative value that pushes back.
			var forceMagnitude = PullingForceFactor *  (dist - mPullingDistance) * dist;

			// Applied 1.7 units ahead of the pivot, so the pull also turns the nose toward the
			// track direction.
			rb.AddForceAtPosition(currentDirection * forceMagnitude, attachPoint, ForceMode.Impulse);
		}
	}


	private AIBase aibase;
	[HideInInspector]
	private VehicleParticles vehicleParticles;

	[HideInInspector]
	public VehicleControler lastCollidingVehicle;

	public float lastHeight;
	/// <summary>
	/// Seconds a colliding vehicle stays recorded in lastCollidingVehicle after the latest hit.
	/// </summary>
	readonly static float lastCollidingVehicleResetDelay = 3f;


	public float CurrentSpeed {
		get {
			return currentSpeed;
		}
	}

	public float CurrentSpeedWheels {
		get {
			return currentSpeedWheels;
		}
	}

	/// <summary>
	/// Recomputes speed from the current velocity instead of the value cached in the last
	/// FixedUpdate, with the same km/h formula; rb is fetched on demand if OnEnable has not run
	/// yet.
	/// </summary>
	public float CurrentSpeedRecalculated {
		get {
			if (rb == null) {
				rb = GetComponent<Rigidbody>();
			}

			if (mGroundRigidbody != null) {
				return ((rb.velocity.x - mGroundVelocity.x) * transform.forward.x + (rb.velocity.z - mGroundVelocity.z) * transform.forward.z) * 3.6f;
			} else {
				return (rb.velocity.x * transform.forward.x + rb.velocity.z * transform.forward.z) * 3.6f;
			}
		}
	}

	private void ResetLastCollidingVehicle() {
		lastCollidingVehicle = null;
	}


	[HideInInspector]
	public bool isMidAir {
		get; private set;
	}
	[HideInInspector]
	public bool isGrounded {
		get; private set;
	}

	readonly static float MidairBoostForceVelocityThreshold = 60f;

	float currentSpeed;
	float currentSpeedWheels;

	/// <summary>
	/// isMidAir needs all four wheels off the ground and isGrounded all four on it; with some
	/// wheels down, both are false.
	/// </summary>
	void updateGroundedStateVariables() {
		if (!rb.isKinematic || (Wheel_BL != null && Wheel_BR != null && Wheel_FL != null && Wheel_FR != null)) {
			isMidAir = !Wheel_BL.isGrounded && !Wheel_BR.isGrounded && !Wheel_FL.isGrounded && !Wheel_FR.isGrounded;
			isGrounded = Wheel_BL.isGrounded && Wheel_BR.isGrounded && Wheel_FL.isGrounded && Wheel_FR.isGrounded;
		} else {
			isMidAir = false;
			isGrounded = true;
		}
	}

	public bool IsTilted(float min, float max) {
		// eulerAngles.x reads 0 to 360, so min 10 and max 40 match readings between 320 and 350, a
		// rotation of -10 to -40 degrees about the local X axis.
		return transform.eulerAngles.x < 360 - min && transform.eulerAngles.x > 360 - max;
	}
	/// <summary>
	/// Passing null ends the pull. A pull starts with the current separation as the target and no
	/// shrink rate, and pressure drain for the engine stays off while being pulled.
	/// </summary>
	public void PulledBy(Transform pullingVehicle) {
		mPullingVehicle = pullingVehicle;
		mPullingDistanceDelta = 0;
		if( pullingVehicle != null ) {
			mPullingDistance = Vector3.Distance(mPullingVehicle.position, transform.position);

			if( mInfo != null ) {
				mInfo.EngineConsumesPressure = false;
			}
		} else {
			mPullingDistance = 0;
			if( mInfo != null ) {
				mInfo.EngineConsumesPressure = true;
			}
		}
	}

	public void ChangePulledDistance(float deltaPerSecond) {
		mPullingDistanceDelta = deltaPerSecond;
	}

	public bool isBeingPulled {
		get {
			return mPullingVehicle != null;
		}
	}

	public Transform pulledByTransform {
		get {
			return mPullingVehicle;
		}
	}

	/// <summary>
	/// Looks up the cooldown icon for the slot named by the mount; an unknown mount name leaves the
	/// icon null, and the index must be valid for that slot's list.
	/// </summary>
	public void EquipWeapon(GameObject weaponPrefab, string mountName, int sidegradeIconIndex, int pLevel)
	{
		Sprite SidegradeIcon = null;
		switch (mountName) {
		case "TopMount":
			SidegradeIcon = PlayerSpawn.sWeaponDB.TopSlot[sidegradeIconIndex].SidegradeIcon;
			break;

		case "FrontMount":
			SidegradeIcon = PlayerSpawn.sWeaponDB.FrontSlot[sidegradeIconIndex].SidegradeIcon; 
			break;
			
		case "RearMount":
			SidegradeIcon = PlayerSpawn.sWeaponDB.RearSlot[sidegradeIconIndex].SidegradeIcon;
			break;
			
		case "BottomMount":
			SidegradeIcon = PlayerSpawn.sWeaponDB.BottomSlot[sidegradeIconIndex].SidegradeIcon;
			break;
			
		case "GunMount":
			SidegradeIcon = PlayerSpawn.sWeaponDB.PrimaryWeapons[sidegradeIconIndex].SidegradeIcon;
			break;
		}

		EquipWeapon(weaponPrefab, mountName, SidegradeIcon, pLevel);
	}

	public void EquipWeapon(GameObject weaponPrefab, string mountName, Sprite sidegradeIcon, int pLevel)
	{
		if (weaponPrefab != null) {
			Transform mountTransform = transform.FindChild(mountName);
			
			// remove old weapon...
			for (int i = mountTransform.childCount - 1; i >= 0; --i) {
				DestroyImmediate(mountTransform.GetChild(i).gameObject);
			}

			// instantiate new weapon

			GameObject sWeapon = Instantiate(weaponPrefab, mountTransform.position, mountTransform.rotation);
			
			sWeapon.transform.parent = mountTransform;
			IAbstractGun abstractGun = sWeapon.GetComponent<IAbstractGun>();
			PlayerInformation playerInfo = gameObject.GetComponent<PlayerInformation>();
			// Gun ownership follows which global player this vehicle's information matches; a
			// PlayerInformation matching neither gets the unknown owner.
			if (playerInfo != null && abstractGun != null) {
				if (playerInfo == PlayerInformation.playerOne) {
					abstractGun.SetGunOwner(Damageable.DamageType.playerOne, gameObject.GetComponent<Damageable>());
				} else if (playerInfo == PlayerInformation.playerTwo) {
					abstractGun.SetGunOwner(Damageable.DamageType.playerTwo, gameObject.GetComponent<Damageable>());
				} else {
					Debug.LogWarning("No player information set while equipping a weapon - cannot set weapon owner.");
					abstractGun.SetGunOwner(Damageable.DamageType.unknown, gameObject.GetComponent<Damageable>());
				}
			}

			// Gun is replaced only when the new weapon exposes IAbstractGun; secondary slots are
			// assigned by mount name, so "GunMount" only ever sets Gun.
			if (abstractGun != null) {
				Gun = abstractGun;
			}

			switch (mountName) {
			case "TopMount":
				SecondaryWeaponTop  = sWeapon;
				break;
			case "FrontMount":
				SecondaryWeaponFront  = sWeapon;
				break;
			case "RearMount":
				SecondaryWeaponRear  = sWeapon;
				break;
			case "BottomMount":
				SecondaryWeaponBottom  = sWeapon;
				break;
			}

			// The cooldown is registered with the GUI of the matching player; vehicles without
			// player information register none.
			if (playerInfo != null && playerInfo.playerNumber == PlayerInformation.PlayerNumber.one) {
				PlayerInfoGUI.playerOne.RegisterCooldown(mountName, sidegradeIcon, sWeapon.GetComponent<ICooldown>(), pLevel);
			}
			else if (playerInfo != null && playerInfo.playerNumber == PlayerInformation.PlayerNumber.two) {
				PlayerInfoGUI.playerTwo.RegisterCooldown(mountName, sidegradeIcon, sWeapon.GetComponent<ICooldown>(), pLevel);
			}

			FlashEffect flashEffect = GetComponent<FlashEffect>();
			if (flashEffect != null) {
				flashEffect.updateParts();
			}
			
		} else {
			Debug.LogError("weapon could not be loaded!");
		}
		// Runs even when the prefab is null; this and RestoreCenterOfMass need OnEnable to have
		// set rb and the initial centre of mass, otherwise they throw.
		RestoreCenterOfMass();
		if (mInfo != null) {
			mInfo.UpdatePlayerColors();
		}

	}

	public void RestoreCenterOfMass() {
		// Always lowers from the captured initial value, so repeated calls give the same result
		// rather than sinking further.
		rb.centerOfMass = mInitialCenterOfMass.Value - Vector3.up * LowerCenterOfMass;
	}

	private void OnCollisionEnter(Collision collision) {
		VehicleControler collidingVehicle = collision.collider.GetComponentInParent<VehicleControler>();

		if (collidingVehicle != null) {
			// Players remember the last enemy that hit them and other vehicles remember the last
			// player; each new hit restarts the 3 s reset timer.
			if (mInfo != null && collidingVehicle.gameObject.CompareTag("enemy")) {
				lastCollidingVehicle = collidingVehicle;
				CancelInvoke("ResetLastCollidingVehicle");
				Invoke("ResetLastCollidingVehicle", lastCollidingVehicleResetDelay);
			} else if (mInfo == null && collidingVehicle.gameObject.CompareTag("player")) {
				lastCollidingVehicle = collidingVehicle;
				CancelInvoke("ResetLastCollidingVehicle");
				Invoke("ResetLastCollidingVehicle", lastCollidingVehicleResetDelay);
			}
		}

		if (OnCollision != null) {
			OnCollision.Invoke(collision, rb);
		}

		// Only contacts with colliders on the "Track" layer are checked for head-on hits.
		if (collision.collider.gameObject.layer == LayerMask.NameToLayer("Track")) {
			HandleFrontCollision(collision);
		}
	}

	/// <summary>
	/// Same bookkeeping as OnCollisionEnter for hits passed in from elsewhere, without raising
	/// OnCollision or the front-collision check.
	/// </summary>
	public void CollisionFromRam(Collision collision) {
		VehicleControler collidingVehicle = collision.collider.GetComponentInParent<VehicleControler>();

		if (collidingVehicle != null) {
			if (mInfo != null && collidingVehicle.gameObject.CompareTag("enemy")) {
				lastCollidingVehicle = collidingVehicle;
				CancelInvoke("ResetLastCollidingVehicle");
				Invoke("ResetLastCollidingVehicle", lastCollidingVehicleResetDelay);
			} else if (mInfo == null && collidingVehicle.gameObject.CompareTag("player")) {
				lastCollidingVehicle = collidingVehicle;
				CancelInvoke("ResetLastCollidingVehicle");
				Invoke("ResetLastCollidingVehicle", lastCollidingVehicleResetDelay);
			}
		}
	}

	void OnCollisionStay(Collision collision) {
		if (collision.collider.gameObject.layer == LayerMask.NameToLayer("Track")) {
			HandleFrontCollision(collision);
		}
	}

	/// <summary>
	/// Pushes forward along the vehicle's facing once at take-off when enabled, then notifies
	/// achievements and listeners.
	/// </summary>
	void LiftOff() {
		if( ExtraPushOnLiftOff ) {
			rb.AddForce(transform.forward * ExtraPushForceFactor, ForceMode.Impulse);
		}

		if( mInfo != null ) {
			GenericSingletonBehaviour<AchievementManager>.Instance.OnPlayerLiftOff(mInfo.playerNumber);
		}			

		if(OnLiftOff != null) {
			OnLiftOff();
		}
	}

	void TouchDown() {
		this.AccelerateOnSpawn = false;

		if( mInfo != null ) {
			GenericSingletonBehaviour<AchievementManager>.Instance.OnPlayerTouchDown(mInfo.playerNumber);
		}

		// Completes a boost that ended in the air by activating the end force that DisableBoost
		// deferred.
		if(mActivateBoostEndForceOnTouchDown ) {
			mActivateBoostEndForceOnTouchDown = false;
			BoostEndForce.Activate();
		}
		if(OnTouchDown != null) {
			OnTouchDown();
		}
	}



    private void HandleFrontCollision(Collision collision) {
        mFrontCollision = false;

        for (int i = 0; i < collision.contacts.Length; i++) {

			// A contact normal within 20 degrees of the backward axis means the vehicle hit
			// something head-on; relative speed must also exceed 2 for it to count.
			if( Vector3.Angle(collision.contacts[i].normal, -transform.forward) < 20 ) {
                if (collision.relativeVelocity.magnitude > 2f) {
                    mFrontCollision = true;
                    break;
                }
            }
        }

        if (mFrontCollision) {
            if (FrontCollisionCorrection) {
				BumpTowardsTrackDirection();
            }
        }
    }

    public void BumpTowardsTrackDirection() {
		// The track direction is used as returned, so its length also scales the impulse.
		var currentDirection = Sectormap.instance.TrackDirectionAtPosition(Sectormap.instance.WorldToSectormap(transform.position, false));
		// Only corrects when the heading is more than 15 degrees off the track, pushing at a point
		// 2 units ahead to turn the nose back.
		if( Vector3.Angle(transform.forward, currentDirection ) > 15 ) {
			rb.AddForceAtPosition(currentDirection * FrontCollisionCorrectionForceFactor, transform.position + transform.forward*2, ForceMode.Impulse);
		}
	}

	bool mFrontCollision;

	public void UpdateDrag() {
		if( rb != null ) {
			if( isGrounded ) {
				// On the ground the drag is reset to the default, or to 0 while boosting, plus the
				// surface modifier.
				rb.drag = (mBoostActive ? 0 : DefaultDrag) + DragModifier;
			} else if( rb.drag > 0 ) {
				// In the air the drag ramps down by DragRampFactor per second; drag 2 with factor
				// 4 reaches zero after 0.5 s, and a step that overshoots below zero is clamped on
				// the next call.
				rb.drag = rb.drag - Time.deltaTime * DragRampFactor;
			} else if( rb.drag < 0 ) {
				rb.drag = 0;
			}
		}
	}

	public void UpdateSurfaceMods() {
		// The 0.1 s delay lets SurfaceMod components added or destroyed in the same frame settle
		// before they are read.
		Invoke("UpdateSurfaceInternal", 0.1f);
	}

	private void UpdateSurfaceInternal() {
		SurfaceMod[] mods = gameObject.GetComponents<SurfaceMod>();
		DragModifier = 0f;
		if (vehiclePlayerSoundSystem != null) {
			vehiclePlayerSoundSystem.drivingThroughWater = false;
		}

		for(int i=0; i<mods.Length; i++) {
			// Drag modifiers do not add up; the largest wins, so mods of 0.5 and 1.2 give 1.2, and
			// negative values are never used since the search starts at 0.
			if(mods[i].Drag > DragModifier) {
				DragModifier = mods[i].Drag;
			}

			if (mods[i].Type == SurfaceMod.SurfaceType.water && vehiclePlayerSoundSystem != null) {
				vehiclePlayerSoundSystem.drivingThroughWater = true;
			}

		}

		UpdateDrag();
	}
}
