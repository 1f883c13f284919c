/*
 * Drives an AI vehicle each frame toward a lane and a screen-relative distance supplied by its
 * AIMovementKeys, turning the gap between target and actual position into throttle, brake and
 * steering calls on VehicleControler. Update converts the world position to sector-map coordinates
 * and destroys the vehicle once it drifts past the front or back removal threshold. Otherwise it
 * steers and sets shooting. A vehicle enabled behind the backmost player starts in a catch-up mode
 * with raised top speed and torque, which a coroutine ramps down once it has drawn level.
 * Overrides from AIOverride replace the lateral target, and MakeFriendly and MakeHostile switch
 * the allegiance of its guns; MakeFriendly also swaps its movement curves.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Introduce new AI types in PlayerMovementKeys.MovementType enum!
/// </summary>
[RequireComponent(typeof(AIMovementKeys))]
[RequireComponent(typeof(VehicleControler))]
public class AIBase : MonoBehaviour
{
    /// <summary>
    /// When true, the lateral key is read as a blend between the spawn lane and its mirror (see
    /// UpdateDriveToSectorTarget) instead of as an absolute lane.
    /// </summary>
    public bool LeftRightKeyIsMultiplikator;
    [HideInInspector]
    public float GoldFactor;
    [HideInInspector]
    public float ForntBackOffsetScreenRelative;

    /// <summary>
    /// FrontBackDiffMin and FrontBackDiffMax bound the front/back error (target minus current) that
    /// MoveToSectorTarget maps to throttle; the minimum is negated, so the range is
    /// -FrontBackDiffMin to FrontBackDiffMax.
    /// </summary>
    public float FrontBackDiffMax = 0.3f;
    public float FrontBackDiffMin = 0.3f;
    /// <summary>
    /// Screen-relative limits; Update destroys the vehicle once its value is above the front one or
    /// below the back one.
    /// </summary>
    public float RemoveThresholdFront = 1.5f;
    public float RemoveThresholdBack = -1.5f;
    /// <summary>
    /// Below MinSpeed a throttle floor applies; MaxSpeed is the normal top speed and CatchUpSpeed
    /// the raised one used while catching up.
    /// </summary>
    public float MinSpeed = 80.0f;
    public float MaxSpeed = 150.0f;
    public float CatchUpSpeed = 500.0f;
    /// <summary>
    /// Lateral sector coordinate at Start, used as one end of the mirrored lane blend.
    /// </summary>
    private float mStartLeftRight;
    /// <summary>
    /// Degrees, converted to radians in MoveToSectorTarget; scales the heading offset derived from
    /// the lateral error over the range plus or minus MaxLeftRightOffset.
    /// </summary>
    public float MaxCorrectionAngle = 20.0f;
    public float MaxLeftRightOffset = 0.2f;
    /// <summary>
    /// Degrees; bounds the range of heading error handed to the steering mapping.
    /// </summary>
    public float MaxAngleDifferenceSteering = 30.0f;
    /// <summary>
    /// Extra torque given to VehicleControler while catching up; RampDownCatchUpSpeed lowers it by
    /// this amount per second at rampSpeed 1.
    /// </summary>
    public float CatchUpTorque = 12000.0f;
    public bool BoostWhenRamming = true;
    /// <summary>
    /// When false, MoveToSectorTarget issues no throttle, brake or steering commands at all.
    /// </summary>
    public bool MovementEnabled = true;

    /// <summary>
    /// Screen-relative value refreshed each Update, whereas CurrentAbsoluteFrontBack is the raw
    /// sector-map y.
    /// </summary>
    public float CurrentRelativeFrontBack { get { return mCurrentRelativeFrontBack; } }
    public float CurrentAbsoluteFrontBack { get { return mSectorPos.y; } }

    public float TargetFrontBack { get { return mCurrentTargetRelativeFrontBack; } }
    public float TargetLeftRight { get { return mCurrentTargetRelativeLeftRight; } }

    /// <summary>
    /// Changed only through MakeFriendly and MakeHostile.
    /// </summary>
    public bool mFriendly { get; private set; }

    /// <summary>
    /// Caching for performance
    /// </summary>
    private VehicleControler mVehicleControler;
    private AIMovementKeys mKeys;
    private float mCurrentRelativeFrontBack;
    private float mCurrentTargetRelativeFrontBack;
    private float mCurrentTargetRelativeLeftRight;
    private float mCurrentMaxSpeed;

    /// <summary>
    /// Update acts only on driveToSectorTarget; mState is private and never assigned in this class,
    /// so it keeps its default, the first member.
    /// </summary>
    private enum AIState
    {
        driveToSectorTarget,
        rammingStartingPosition,
        ramming,
        driveToTargetEntity
    }

    private AIState mState;
    private Vector2 mSectorPos;
    /// <summary>
    /// Set by an OnEnable that found the vehicle behind the backmost player and cleared by Update
    /// once it no longer is.
    /// </summary>
    private bool mNeedsToCatchUp;

    /// <summary>
    /// Set by SetOverride; any value other than None makes mLeftRightOverride the lateral target.
    /// </summary>
    private AIOverride.OverrideType mOverride;
    private float mLeftRightOverride;

    /// <summary>
    /// Prefab whose AIMovementKeys values are copied onto this vehicle when it becomes friendly.
    /// </summary>
    public GameObject FriendlyBehaviour;
    public bool ImmuneToLove;

    void Start()
    {
        mKeys = GetComponent<AIMovementKeys>();
        // Records the spawn lane for the mirrored blend; Update refreshes mSectorPos every frame
        // after this.
        mSectorPos = Sectormap.instance.WorldToSectormap(transform.position);
        mStartLeftRight = mSectorPos.x;

        // The initial health is reported here and OnDestroy passes the same value to RemoveEnemy.
        if (AnalyticsLogger.IsLogging())
        {
            Damageable myHealth = GetComponent<Damageable>();
            if (myHealth != null)
            {
                GenericSingletonBehaviour<AnalyticsLogger>.Instance.AddEnemy(myHealth.InitialHealth);
            }
            else
            {
                GenericSingletonBehaviour<AnalyticsLogger>.Instance.AddEnemy(0f);
            }
        }
    }

    void OnEnable()
    {
        // Cached here rather than in Start because Unity calls OnEnable before Start, and this
        // method already needs the controller.
        mVehicleControler = GetComponent<VehicleControler>();
        // IsBehindBackmostPlayer reads mSectorPos as last stored; on the first enable Start has
        // not yet run, so it is still the zero vector.
        if (IsBehindBackmostPlayer())
        {
            // Catch up mode
            mNeedsToCatchUp = true;
            mCurrentMaxSpeed = CatchUpSpeed;
            mVehicleControler.IncreasedTorque = CatchUpTorque;
        }
        else
        {
            // Normal drive towards position mode
            mNeedsToCatchUp = false;
            mCurrentMaxSpeed = MaxSpeed;
            mVehicleControler.IncreasedTorque = 0;
        }
    }

    void OnDestroy()
    {
        if (AnalyticsLogger.IsLogging())
        {
            Damageable myHealth = GetComponent<Damageable>();
            if (myHealth != null)
            {
                GenericSingletonBehaviour<AnalyticsLogger>.Instance.RemoveEnemy(myHealth.InitialHealth);
            }
            else
            {
                // Should never reach this point.
                GenericSingletonBehaviour<AnalyticsLogger>.Instance.RemoveEnemy(0f);
            }
        }
        // The spawn monitor is told of the death only while its object is active.
        if (NPCSpawnMonitor.instance != null && NPCSpawnMonitor.instance.gameObject.activeSelf)
            NPCSpawnMonitor.instance.RegisterNPCDeath(gameObject);
    }

    void Update()
    {
        // Kept only for the diagnostic log below.
        Vector2 lastSectorPos = mSectorPos;
        mSectorPos = Sectormap.instance.WorldToSectormap(transform.position);
        // Leaving catch-up happens once: the flag is cleared and the coroutine lowers speed and
        // torque gradually instead of at once.
        if (!IsBehindBackmostPlayer() && mNeedsToCatchUp)
        {
            mNeedsToCatchUp = false;
            StartCoroutine(RampDownCatchUpSpeed());
        }
        // With the default thresholds, a value of 1.6 or -1.6 removes the vehicle below, while
        // exactly 1.5 does not.
        mCurrentRelativeFrontBack = Sectormap.instance.GetScreenRelativeFrontBack(mSectorPos.y);

        Vector3 trackDirection = Sectormap.instance.TrackDirectionAtPosition(mSectorPos);

        // Remove enemies that are too far ahead or behind, taking screenoffset into account
        if (mCurrentRelativeFrontBack > RemoveThresholdFront ||
            mCurrentRelativeFrontBack < RemoveThresholdBack)
        {
            // Log for debugging only!
            if (Mathf.Abs(mCurrentRelativeFrontBack) > 20.0f)
            {
                // We have a vehicle that should NEVER become this far off-screen. Investigate...
                float currentHealth = -1.0f;
                Damageable myHealth = GetComponent<Damageable>();
                if (myHealth != null)
                    currentHealth = myHealth.Health;

                // velocity
                Rigidbody myBody = GetComponent<Rigidbody>();
                Vector3 currentVelocity = Vector3.zero;
                if (myBody != null)
                    currentVelocity = myBody.velocity;

                // Player progress value
                PlayerInformation frontmost;
                frontmost = PlayerInformation.GetFrontmostPlayer();
                int frontmostPlayerIndex = -1;
                if (frontmost != null)
                    frontmostPlayerIndex = (int)frontmost.playerNumber;

                Debug.LogError("Vehicle destroyed - abnormal relative frontBack value: " + mCurrentRelativeFrontBack
                + "\nGameObject: " + gameObject.name
                + "\nCurrent sector coordinate: " + mSectorPos
                + "\nPrevious sector coordinate: " + lastSectorPos
                + (PlayerInformation.playerOne != null ? "\nPlayer1 sector coordinate: " + PlayerInformation.playerOne.MapCoord : string.Empty)
                + (PlayerInformation.playerTwo != null ? "\nPlayer2 sector coordinate: " + PlayerInformation.playerTwo.MapCoord : string.Empty)
                + "\nAveragePlayerFrontBack: " + PlayerInformation.AveragePlayerFrontBack
                + "\nCurrent world position: " + transform.position
                + "\nCurrent velocity: " + currentVelocity
                + "\nCurrent health: " + currentHealth
                + "\nPlayer progress: " + PlayerInformation.HighestProgress + " (player " + frontmostPlayerIndex + ")"
                + "\nVehicle destroyed: " + (mCurrentRelativeFrontBack < 0 ? "(back)" : "(front)"));
            }
            else
            {
                Debug.Log("Vehicle destroyed: " + (mCurrentRelativeFrontBack < 0 ? "(back)" : "(front)")
                    + " | " + gameObject.name + " | relFrontBack: " + mCurrentRelativeFrontBack);
            }

            // Destroy takes effect at the end of the frame, so the return keeps this frame's
            // steering and shooting from running on a vehicle being removed.
            Destroy(gameObject);
            return;
        }


        // A negative sector coordinate skips driving for this frame; the shooting update below
        // still runs.
        if (mSectorPos.x >= 0.0f && mSectorPos.y >= 0.0f)
        {
            switch (mState)
            {
                case AIState.driveToSectorTarget:
                    UpdateDriveToSectorTarget(mSectorPos, trackDirection);
                    break;
                default:
                    break;
            }
        }

        // Shooting is suppressed while catching up; otherwise it follows the keys' shooting curve.
        if (mNeedsToCatchUp)
        {
            mVehicleControler.Shoot(false);
        }
        else
        {
            mVehicleControler.Shoot(mKeys.Shooting);
        }
    }

    /// <summary>
    /// Builds this frame's targets, stores them for the TargetFrontBack and TargetLeftRight
    /// getters, and hands them to MoveToSectorTarget.
    /// </summary>
    private void UpdateDriveToSectorTarget(Vector2 currentSectorPos, Vector3 trackDirection)
    {
        float leftRightKey = mKeys.LeftRight;

        mCurrentTargetRelativeFrontBack = mKeys.RelativeFrontBack + ForntBackOffsetScreenRelative;
        if (mOverride == AIOverride.OverrideType.None)
        {
            // When aiming, the key is used as is, since AIMovementKeys then supplies the target
            // player's lateral coordinate.
            if (mKeys.AimAtPlayer)
            {
                mCurrentTargetRelativeLeftRight = leftRightKey;
            }
            else
            {
                // Lerp runs from the mirror of the spawn lane to the spawn lane: with
                // mStartLeftRight 0.8, key 0 gives 0.2, key 0.5 gives 0.5 and key 1 gives 0.8;
                // Mathf.Lerp clamps the key to 0..1.
                mCurrentTargetRelativeLeftRight = LeftRightKeyIsMultiplikator ? Mathf.Lerp(1.0f - mStartLeftRight, mStartLeftRight, leftRightKey) : leftRightKey;
            }
        }
        else
        {
            mCurrentTargetRelativeLeftRight = mLeftRightOverride;
        }

        MoveToSectorTarget(currentSectorPos, trackDirection, mCurrentTargetRelativeFrontBack, mCurrentTargetRelativeLeftRight);
    }

    /// <summary>
    /// The lane is rolled once per call, not every frame; param1 and param2 are read only for
    /// LeftRight.
    /// </summary>
    public void SetOverride(AIOverride.OverrideType overrideType, float param1 = 0.5f, float param2 = 0.5f)
    {
        mOverride = overrideType;

        if (overrideType == AIOverride.OverrideType.AvoidCenter)
        {
            // Uses the position stored by the last Update: right of centre picks a lane from 0.7
            // to 0.8, otherwise from 0.3 to 0.4, so the vehicle keeps to its own side.
            if (mSectorPos.x > 0.5f)
            {
                mLeftRightOverride = 0.7f + UnityEngine.Random.Range(0.0f, 0.1f);
            }
            else
            {
                mLeftRightOverride = 0.3f + UnityEngine.Random.Range(0.0f, 0.1f);
            }
        }
        else if (overrideType == AIOverride.OverrideType.LeftRight)
        {
            // Picks uniformly between param1 and param2, e.g. 0.2 and 0.6 with a roll of 0.5 give
            // 0.4; for None the old value stays but is ignored.
            mLeftRightOverride = param1 + ((param2 - param1) * UnityEngine.Random.Range(0.0f, 1.0f));
        }
    }

    /// <summary>
    /// Throttle comes from the front/back error; steering comes from the lateral error turned into
    /// a desired heading relative to the track and compared with the actual heading.
    /// </summary>
    private void MoveToSectorTarget(Vector2 currentSectorPos, Vector3 trackDirection, float frontBackTarget, float leftRightTarget)
    {
        if (MovementEnabled)
        {
            // Forward/Backward
            float frontBackMovement = frontBackTarget - mCurrentRelativeFrontBack;
            float accelerationFactor;

            // With the helper's result h, the factor is 2h - 0.8: h of 0.4 gives 0, no throttle; h
            // of 1 gives 1.2; h of 0 gives -0.8, which brakes.
            accelerationFactor = CarrotHelper.faktorAusProzentualenAnteilen(-FrontBackDiffMin, FrontBackDiffMax, frontBackMovement) * 2f - 0.8f;

            // Factor in min speed
            if (mVehicleControler.CurrentSpeed < MinSpeed)
            {
                // Max can only raise the factor, so under MinSpeed this floor, 1 minus the
                // helper's value for the speed deficit on a -5..0 range, can override a braking
                // request.
                accelerationFactor = Mathf.Max(accelerationFactor, 1f - CarrotHelper.faktorAusProzentualenAnteilen(-5f, 0f, mVehicleControler.CurrentSpeed - MinSpeed));
            }

            // Above the current top speed (raised while catching up) the vehicle never accelerates.
            if (mVehicleControler.CurrentSpeed > mCurrentMaxSpeed)
            {
                accelerationFactor = Mathf.Min(accelerationFactor, 0f);
            }

            // Any factor at or below zero brakes and drops the throttle, so there is no partial
            // braking.
            if (accelerationFactor > 0.0f)
            {
                mVehicleControler.Brake(false);
                mVehicleControler.AccelerateWithThrottle(accelerationFactor);
            }
            else
            {
                mVehicleControler.Brake(true);
                mVehicleControler.Accelerate(false);
            }

            // Sideward (Track relative)
            float maxCorrectionAngle = MaxCorrectionAngle * Mathf.Deg2Rad;
            float leftRightMovement = leftRightTarget - currentSectorPos.x;
            // Same shape as the throttle mapping: with h from the lateral error, the offset is
            // maxCorrectionAngle times (2h - 1), so h of 0.5 gives 0 and h of 1 gives the full 20
            // degrees, about 0.349 radians, at the default.
            float correctionAngle = maxCorrectionAngle * (CarrotHelper.faktorAusProzentualenAnteilen(-MaxLeftRightOffset, MaxLeftRightOffset, leftRightMovement) * 2f - 1f);

            Vector3 vehicleForward = transform.forward;
            // Flattened to the ground plane and renormalised so pitch does not change the heading
            // comparison.
            vehicleForward = new Vector3(vehicleForward.x, 0.0f, transform.forward.z);
            vehicleForward.Normalize();

            float trackDirectionVehicleForwardDot;
            trackDirectionVehicleForwardDot = CarrotHelper.dot2DWithoutNormalization(trackDirection.x, trackDirection.z, vehicleForward.x, vehicleForward.z);
            float angle = 0.0f;
            // Acos only gets values strictly inside -1..1; at or beyond either end, as rounding
            // can produce, the angle stays 0 instead of becoming NaN.
            if (trackDirectionVehicleForwardDot > -1.0f && trackDirectionVehicleForwardDot < 1.0f)
            {
                angle = Mathf.Acos(trackDirectionVehicleForwardDot);
            }

            // The sign of the 2D cross product tells which side of the track direction the vehicle
            // points, turning the unsigned Acos angle into a signed heading.
            if ((trackDirection.x * vehicleForward.z - trackDirection.z * vehicleForward.x) > 0.0f)
            {
                angle *= -1.0f;
            }

            // Steering input is 2h - 1, with h computed from how far the desired offset is from
            // the actual heading, within plus or minus MaxAngleDifferenceSteering.
            float currentAngleDifference = CarrotHelper.faktorAusProzentualenAnteilen(-MaxAngleDifferenceSteering * Mathf.Deg2Rad, MaxAngleDifferenceSteering * Mathf.Deg2Rad, correctionAngle - angle) * 2.0f - 1.0f;
            mVehicleControler.Steer(currentAngleDifference);
        }
    }

    /// <summary>
    /// Smaller sector y means farther back; with no backmost player found it reports false, so no
    /// catch-up starts.
    /// </summary>
    private  bool IsBehindBackmostPlayer()
    {
        PlayerInformation backMostPlayer;
        backMostPlayer = PlayerInformation.GetBackmostPlayer(false);
        if (backMostPlayer != null)
        {
            return (mSectorPos.y < backMostPlayer.MapCoord.y);
        }
        return false;
    }

    private IEnumerator RampDownCatchUpSpeed(float rampSpeed = 1.0f)
    {
        // The speed step is fixed from the starting gap, so the ramp is linear: at rampSpeed 1 the
        // default 500 falls to 150 and the torque 12000 to 0 in about one second each; the loop
        // ends once either reaches its limit.
        float deltaSpeed = mCurrentMaxSpeed - MaxSpeed;
        while (mCurrentMaxSpeed > MaxSpeed &&
                mVehicleControler.IncreasedTorque > 0)
        {
            if (mCurrentMaxSpeed > MaxSpeed)
            {
                mCurrentMaxSpeed -= deltaSpeed * Time.deltaTime * rampSpeed;
            }
            if (mVehicleControler.IncreasedTorque > 0)
            {
                mVehicleControler.IncreasedTorque -= CatchUpTorque * Time.deltaTime * rampSpeed;
            }
            yield return null;
        }
    }


    /// <summary>
    /// Call this function to make an enemy friendly
    /// </summary>
    public void MakeFriendly(Damageable.DamageType GunOwner=Damageable.DamageType.unknown)
    {
        // Set first because the turret and gun calls below read mFriendly.
        mFriendly = true;

        // The achievement is counted on every call, even if the vehicle is already friendly; counted
        // once it is friendly, so its recount of the friendly vehicles includes this one.
        GenericSingletonBehaviour<AchievementManager>.Instance.OnEnemyLovetouched();

        // when NPC friendly, update its turret
        VehicleControler vc = GetComponent<VehicleControler>();
        if (vc != null && vc.Gun != null)
            vc.Gun.SetFriendly(true);

        // Includes inactive children; if any turret exists, the generic gun pass below is skipped,
        // so only one of the two groups is updated.
        EnemyTurret[] turrets = gameObject.GetComponentsInChildren<EnemyTurret>(true);
        foreach (EnemyTurret t in turrets)
        {
            t.SetFriendly(mFriendly, GunOwner);
        }

        if (turrets.Length == 0) //updated for Boss
        {
            IAbstractGun[] guns = gameObject.GetComponentsInChildren<IAbstractGun>(true);
            foreach (IAbstractGun gun in guns)
            {
                gun.SetFriendly(mFriendly, GunOwner);
            }
        }

        // Without the includeInactive flag, GetComponentInChildren finds only active components,
        // unlike the turret search above.
        Wellnessmonger wm = gameObject.GetComponentInChildren<Wellnessmonger>();
        if (wm != null)
        {
            wm.Friendly = true;
        }

        DynaMite dm = gameObject.GetComponentInChildren<DynaMite>();
        if (dm != null)
        {
            dm.SetFriendly();
        }

        // update driving behaviour
        ApplyFriendlyMovementKeys();
    }

    /// <summary>
    /// Reverts gun and turret allegiance using the enemy damage type, but leaves DynaMite and the
    /// movement curves as they are.
    /// </summary>
    public void MakeHostile()
    {
        mFriendly = false;

        // when NPC enemy, update its turret
        VehicleControler vc = GetComponent<VehicleControler>();
        if (vc != null && vc.Gun != null)
            vc.Gun.SetFriendly(false);

        EnemyTurret[] turrets = gameObject.GetComponentsInChildren<EnemyTurret>(true);
        foreach (EnemyTurret t in turrets)
        {
            t.SetFriendly(mFriendly, Damageable.DamageType.enemy);
        }

        if (turrets.Length == 0) //updated for Boss
        {
            IAbstractGun[] guns = gameObject.GetComponentsInChildren<IAbstractGun>(true);
            foreach (IAbstractGun gun in guns)
            {
                gun.SetFriendly(mFriendly, Damageable.DamageType.enemy);
            }
        }

        Wellnessmonger wm = gameObject.GetComponentInChildren<Wellnessmonger>();
        if (wm != null)
        {
            wm.Friendly = false;
        }

        // update driving behaviour? - no because we want them to continue doin their thing :)
    }

    /// <summary>
    /// Takes values from a temporary instance of FriendlyBehaviour; nothing happens if either the
    /// keys or the prefab is missing.
    /// </summary>
    private void ApplyFriendlyMovementKeys()
    {
        AIMovementKeys keys = GetComponent<AIMovementKeys>();
        if (keys != null && FriendlyBehaviour != null)
        {
            // instantiate prefab with friendly behaviour to get the values
            GameObject inst = Instantiate(FriendlyBehaviour);
            AIMovementKeys friendlyKeys = inst.GetComponent<AIMovementKeys>();

            // The keys' elapsed time is not reset, so the new curves are evaluated from the
            // vehicle's current time rather than from zero; FrontBackOffset and
            // functionTriggerPoints keep their old values.
            keys.FrontBackOverTime = friendlyKeys.FrontBackOverTime;
            keys.LeftRightOverTime = friendlyKeys.LeftRightOverTime;
            keys.ShootingOverTime = friendlyKeys.ShootingOverTime;
            keys.LeftRightClamp = friendlyKeys.LeftRightClamp;

            if (friendlyKeys.animationTriggerPoints != null)
            {
                // A new array, but its elements are the instance's trigger objects; any with
                // passed still false and a triggerTime below the elapsed time fire on the keys'
                // next Update.
                keys.animationTriggerPoints = new AIMovementKeys.AnimationTriggerPoint[friendlyKeys.animationTriggerPoints.Length];

                for (int i = 0; i < keys.animationTriggerPoints.Length; i++)
                {
                    keys.animationTriggerPoints[i] = friendlyKeys.animationTriggerPoints[i];
                }
            }
            else
            {
                keys.animationTriggerPoints = new AIMovementKeys.AnimationTriggerPoint[0];
            }

            // The instance exists only to read values from and is destroyed right after copying.
            Destroy(inst);
        }

    }

}
