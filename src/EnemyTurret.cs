/*
 * Turns a turret each frame toward a target direction and coordinates its aim with its gun's
 * firing. When AimWhileShooting is off, Update watches the gun's shooting state: the start of a
 * shot locks the aim, and the lock is released at once or after AimAfterShootingDelay through a
 * coroutine. While unlocked, the turret picks a direction (the nearest player, the nearest enemy
 * when friendly, or back along the track from Sectormap). It flattens that direction into its own
 * plane, clamps it to MaxRotation around the reference body and rotates toward it at
 * RotationSpeed. SetFriendly switches the targeting side and passes the owner on to the child gun.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Apply to a gameobject that serves as a rotating turret.
/// </summary>
public class EnemyTurret : MonoBehaviour
{
    public Transform ReferenceBody;
    public Vector3 ReferenceVectorUp;
    public Vector3 ReferenceVectorForward;
    public Vector3 ReferenceVectorLeft;
    public float RotationSpeed = 1f;
    public float MaxRotation;
    public bool AimWhileShooting;
	public float AimAfterShootingDelay;
	public bool KeepAbsoluteDirWhenNotAiming;
	public IAbstractGun Gun;
    public bool ShootWhenTargetNearby_AiOverride;
    public float ShootWhenTargetNearbyRange = 50f;
    public bool AllowFreeRotation;
    public LineRenderer AimLine;
    public Color LockColor;
    public Color UnlockColor;
    public enum AimMode {AimAtPlayer, AimInSectorDownDir};
    public AimMode AimingMode;
	/// <summary>
	/// True while a shot holds the current facing; _previousShootState lets Update detect the
	/// frames where shooting starts and stops.
	/// </summary>
	bool _aimLock;
	bool _previousShootState;
    bool _friendly;
    Vector3 _lastAimDir;

	/// <summary>
	/// Unless SetFriendly(true) ran before Start, the child gun is set up as enemy-owned.
	/// </summary>
	void Start()
    {
        if (!_friendly)
            SetFriendly(false, Damageable.DamageType.enemy);
	}

	/// <summary>
	/// Waits the configured delay before unlocking, so the turret keeps its facing for a while
	/// after a shot ends.
	/// </summary>
	IEnumerator ReleaseAimLock()
	{
        yield return new WaitForSeconds(AimAfterShootingDelay);
        if (AimLine != null)
            AimLine.SetColors(UnlockColor, UnlockColor);
		_aimLock = false;
	}

	void Update()
	{
		// Check if we are shooting
		if (Gun != null)
		{
			bool isShootingState = Gun.ShootingState();
			if (!AimWhileShooting)
			{
				// First frame of shooting: the aim locks and, if requested, the current world
				// forward is stored to be held.
				if (isShootingState && !_previousShootState)
				{
					_aimLock = true;
                    if(AimLine != null)
                        AimLine.SetColors (LockColor, LockColor);
					if (KeepAbsoluteDirWhenNotAiming)
						_lastAimDir = transform.forward;
				}
				else if (isShootingState == false && _previousShootState == true)
				{
					if (AimAfterShootingDelay > 0f)
						StartCoroutine (ReleaseAimLock ());
					else {
                        if(AimLine != null)
                            AimLine.SetColors (UnlockColor, UnlockColor);
						_aimLock = false;
					}
				}
			}
			// Stored after the checks above so the next frame compares against this frame's state.
			_previousShootState = isShootingState;

			// Reapplied every locked frame, so the stored world direction holds even if the parent
			// body turns.
			if (_aimLock && !AimWhileShooting)
				if (KeepAbsoluteDirWhenNotAiming)
					transform.LookAt (transform.position + _lastAimDir);
		}

		        
        // Aiming runs when there is no gun, when aiming during shots is allowed, or when no lock
        // is held; with no target found, dir stays the current forward and the turret holds still.
        if (AimWhileShooting || _aimLock == false || Gun == null)
        {
            Vector3 dir = transform.forward;

            // Check which Aiming mode
            if (AimingMode == AimMode.AimAtPlayer)
            {
                Transform target = null;
                if (_friendly)
                {
                    // Look for nearest enemy instead
                    target = GetNearestEnemy();
                }
                else
                {
                    // Get nearest player
                    PlayerInformation player = PlayerInformation.GetNearestPlayer(transform.position, false);
                    if (player != null)
                        target = player.transform;
                }
					
				// Set the target of the Missle Launcher if possible
				if (Gun != null && Gun.GetType() == typeof(MissleLauncher))
				{
					MissleLauncher mL = (MissleLauncher)Gun;
					mL.MissleTarget = target;
				}	

                if (target != null)
                {
                    // If turret is very close to player, simply start shooting
                    if (Gun != null && ShootWhenTargetNearby_AiOverride )
                    {
						// Close-range override: the gun is switched on and StopShootingGun is
						// scheduled 5 s later; the ShootingState check keeps this from firing
						// again every frame.
						if (!Gun.ShootingState() && Vector3.Distance(transform.position, target.position) < ShootWhenTargetNearbyRange)
	                    {
	                        Invoke("StopShootingGun", 5f);
	                        Gun.SetShootingState(true);
	                        Gun.StartShooting();
	                    }
                    }

                    dir = target.position - transform.position;
                }
            }
            else if (AimingMode == AimMode.AimInSectorDownDir)
            {
                Vector2 sectorCoord = Sectormap.instance.WorldToSectormap(transform.position);
                // An x of -1 marks a position outside the sector map, which leaves dir at the
                // current forward.
                if (sectorCoord.x != -1)
                    dir = -Sectormap.instance.TrackDirectionAtPosition(sectorCoord);
            }

            // Limit direction laterally to not allow looking upwards (if parented to a laying body)
            Vector3 inBodyDir = transform.InverseTransformDirection(dir);
            // Dropping the local y component keeps the aim in the turret's own horizontal plane.
            Vector3 projectedDir = transform.TransformDirection(inBodyDir.x, 0f, inBodyDir.z);

            Vector3 dirRef = ReferenceBody.TransformDirection(ReferenceVectorForward);
            Vector3 dirT = projectedDir;
            float currentRotation = Vector3.Angle(dirRef, dirT);
            if (MaxRotation > 0 && currentRotation > MaxRotation)
			{
				Vector3 sideVector = ReferenceBody.TransformDirection(ReferenceVectorLeft);
				Vector3 upVector = ReferenceBody.TransformDirection(ReferenceVectorUp);

				// The 2D dot product with the reference side vector shows which side the target
				// lies on, so the clamp turns by +MaxRotation or -MaxRotation about the reference
				// up. Example: with MaxRotation 60, a target 90 degrees off the reference forward
				// is aimed at 60 degrees on that side.
				float sign = CarrotHelper.dot2DWithoutNormalization (projectedDir.x, projectedDir.z, sideVector.x, sideVector.z);

                if (sign < 0)
                    dirT = Quaternion.AngleAxis(MaxRotation, upVector) * dirRef;
                else
					dirT = Quaternion.AngleAxis(-MaxRotation, upVector) * dirRef;
            }

            if (AllowFreeRotation)
            {
                // Let the direction be partially in the (true) target direction
                dirT = 0.9f * dirT + 0.1f * dir;
            }

            currentRotation = Vector3.Angle(transform.forward, dirT);
            // The angle is measured from the current facing, so the step size depends on how far
            // the turret still has to turn.
            if (currentRotation <= Time.deltaTime * RotationSpeed)
            {
                transform.rotation = Quaternion.LookRotation(dirT, ReferenceBody.TransformDirection(ReferenceVectorUp));
            }
            else
            {
                // RotationSpeed is in degrees per second. Example: speed 90 and deltaTime 0.02
                // give a 1.8 degree step; with 45 degrees left, t = 0.04, so the Slerp turns the
                // turret by 1.8 degrees this frame.
                float thetaStep = Time.deltaTime * RotationSpeed / currentRotation;
                Quaternion dirTQuat = Quaternion.LookRotation(dirT, ReferenceBody.TransformDirection(ReferenceVectorUp));
                transform.rotation = Quaternion.Slerp(transform.rotation, dirTQuat, thetaStep);
            }            
        }
    }

    void StopShootingGun()
    {
        Gun.SetShootingState(false);
    }

    /// <summary>
    /// Sets the targeting side through _friendly and forwards the owner type to the first
    /// IAbstractGun found on this object or its children, which is looked up here rather than taken
    /// from the Gun field.
    /// </summary>
    public void SetFriendly(bool friendly, Damageable.DamageType GunOwner = Damageable.DamageType.unknown)
    {
        _friendly = friendly;
        IAbstractGun gun = gameObject.GetComponentInChildren<IAbstractGun>();
        if (gun != null)
        {
            gun.SetFriendly(friendly, GunOwner);
        }
    }

    public Transform GetNearestEnemy()
    {
        // Linear scan over objects tagged enemy; on equal distances the earlier one is kept, and
        // null is returned when none exist.
        GameObject[] targets = GameObject.FindGameObjectsWithTag("enemy");

        // If there is enemies...
        if (targets.Length > 0)
        {
            GameObject target = targets[0];
            foreach (GameObject newTarg in targets)
            {
                // Is target closer?
                float distanceTarget = Vector3.Distance(target.transform.position, transform.position);
                float distanceNewTarg = Vector3.Distance(newTarg.transform.position, transform.position);

                // Switch target if enemie is closer
                if (distanceNewTarg < distanceTarget)
                    target = newTarg;
            }

            return target.transform;
        }

        // There is no target
        return null;
    }
    

}
