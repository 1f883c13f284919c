using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Pickup that is pulled toward a player and grants health, pressure and gold to both players and
/// power-ups to living players when it gets within cDestroyDistance on the XZ plane.
/// </summary>
public class Collectable : MonoBehaviour {
	private const float MAX_SPEED = 150.0f;
	private const float cDestroyDistance = 2.0f;
	private const float cFollowAcceleration = 20.0f;
  /// <summary>
  /// Applied as the SphereCollider radius in Awake, so the trigger catches players from 5 units
  /// away.
  /// </summary>
  private static readonly float GoldCoinCollectRadius = 5.0f; // this is super increased to suck in gold, and 1 will lead to the previously intended behaviour :)

	/// <summary>
	/// Nullable so the first Awake records the prefab's values once; Init restores them for each
	/// reuse of a recycled instance.
	/// </summary>
	private float?	prefabPressureValue		= null;
	private float?	prefabHealthValue			= null;
	private float?	prefabGoldValue				= null;

	// Gameparameters of the Collectables:
	public float	PressureValue = 0;
	public float	HealthValue   = 0;
	[SerializeField] private float goldValue = 0;

  public float GoldValue {
    get { return goldValue; }
    set { goldValue = value; }
  }
	public bool		CountAsCollectedCoin = false;
	public bool   PreventFallingFromTrack = true;
	public GameObject CollectedEffect;			//the effect that should be spawned after the collectable is collected
	public PowerUp.PowerUpParameters ActivatedPowerUp;
	public bool		CollectImmediate = false;
	public float  AutoCollectDistance = -1; //if this distance is set to something positive, the collectable will automatically be collected if a player is near by. Used for powerup drops.
	public float	MagneticStrength = 0f;	// If set, collecteables will be gravitated towards the nearest player.
	public float	MagneticMaxDistance = 0f; // This is the cut-off distance.

  /// <summary>
  /// Indexed by (int)LevelInfo.Instance.Difficulty in Collected, so every difficulty value needs an
  /// entry here or the lookup throws.
  /// </summary>
  private static readonly float[] difficultyPressureFactor = new float[] { 1.0f, 1.0f, 1.0f };

	private Transform		mPlayerWhoCollected;				// If set, the collectable is moving towards the player with the given transform.
	private PlayerInformation mPlayerWhoCollectedInfo;
	private Vector3			mCurrentBaseVelocity;						// The velocity at the time point of collecting - independed of the base player velocity
	private float			  mCurrentPlayerFollowSpeed;			// The current speed towards the player.
  private float				mStartY;
  private Transform   mMagneticNearestPlayer;

  private Rigidbody rb;
  private float     airintakeLerpFactor = 0;

  // Static !
  private static List<Collectable> sCurrentCollectables = new List<Collectable>();

  /// <summary>
  /// Iterates a snapshot of the list while CollectImmediately recycles each coin, so OnDisable
  /// shrinking the live list does not skip entries.
  /// </summary>
  public static void CollectAllCoins() {
    List<Collectable> coins = sCurrentCollectables.ToList();
    for (int i = 0; i < coins.Count; i++) {
      coins[i].CollectImmediately();
    }
  }

	// Methods:
  private void Awake() {
    // we keep the original values.
    if (!prefabPressureValue.HasValue) {
      prefabPressureValue = PressureValue;
    }

    if (!prefabHealthValue.HasValue) {
      prefabHealthValue = HealthValue;
    }

    if (!prefabGoldValue.HasValue) {
      prefabGoldValue = GoldValue;
    }

    // set up the collectable collider to collect radius
    SphereCollider sphereCollider = GetComponent<SphereCollider>();
    if (sphereCollider != null)
      sphereCollider.radius = GoldCoinCollectRadius;

  }

  void OnEnable() {
    if (rb != null) {
      rb.isKinematic = false;
    }

    if (!sCurrentCollectables.Contains(this)) {
      sCurrentCollectables.Add(this);
    }
  }

  void OnDisable() {
    if (sCurrentCollectables.Contains(this)) {
      sCurrentCollectables.Remove(this);
    }
  }

	/// <summary>
	/// Requires a non-null collectedBy, since its PlayerInformation is read at once.
	/// </summary>
	public void Init(Vector3 initVelocity, Transform collectedBy)	{
    if (prefabPressureValue.HasValue) {
      PressureValue = prefabPressureValue.Value;
    }
    if (prefabHealthValue.HasValue) {
      HealthValue = prefabHealthValue.Value;
    }
    if (prefabGoldValue.HasValue) {
      GoldValue = prefabGoldValue.Value;
    }

    mCurrentBaseVelocity = initVelocity;
		mCurrentPlayerFollowSpeed = 0;
		mPlayerWhoCollected = collectedBy;
		mPlayerWhoCollectedInfo = mPlayerWhoCollected.GetComponent<PlayerInformation>();

    resetAirintakeLerpFactor(mPlayerWhoCollectedInfo);
	}

  void Start() 
	{
		rb = GetComponent<Rigidbody>();
	}

  /// <summary>
  /// Sums the suck speed of both air intakes, clamped to 0..1, only for pickups carrying pressure;
  /// 0.6 + 0.7 gives 1.
  /// </summary>
  private void resetAirintakeLerpFactor(PlayerInformation collectingPlayer) {
    airintakeLerpFactor = 0;
    if (PressureValue > 0.0001f && collectingPlayer != null) {
      if (collectingPlayer.airIntake != null) {
        airintakeLerpFactor += collectingPlayer.airIntake.suckSpeedFactor;
      }
      if (collectingPlayer.airIntake2 != null) {
        airintakeLerpFactor += collectingPlayer.airIntake2.suckSpeedFactor;
      }
      airintakeLerpFactor = Mathf.Clamp(airintakeLerpFactor, 0, 1);
    }
  }

  /// <summary>
  /// Order matters: the track check, auto collect and magnetic pull all run before the follow
  /// logic, and magnetic pull takes priority over the follow branch.
  /// </summary>
  private void Update() {
    if (PreventFallingFromTrack && rb != null) {
      Vector2 sectormapPos;

      // Check, if the Collectable is on the Track only - otherwise make it fall!
      sectormapPos = Sectormap.instance.WorldToSectormap(transform.position);
      // Player is inside road, when 20 <= x <= 80.
      if (sectormapPos.x < 0.2f || sectormapPos.x > 0.8f) {
        // Outside 0.1..0.9 the pickup is thrown back toward the track centre with a slight upward
        // tilt; between that band and the 0.2..0.8 road it only slows by 5% per frame.
        if (sectormapPos.x < 0.1f || sectormapPos.x > 0.9f) {
          rb.velocity = Vector3.zero;
          Vector3 trackPosition = Sectormap.instance.SectormapToWorld(new Vector2(0.5f, 0.5f));
          Vector3 dirVector = (((trackPosition - transform.position).normalized) + (Vector3.up * 0.2f)) * Time.deltaTime * MAX_SPEED;
          rb.AddForce(dirVector, ForceMode.VelocityChange);
        }
        else {
          rb.velocity *= 0.95f;
        }
      }
    }

    // Automatic collection near players.
    if (AutoCollectDistance > 0 && mPlayerWhoCollected == null) {
      // The pickup becomes kinematic once claimed so that only the follow logic moves it.
      PlayerInformation player = PlayerInformation.GetNearestPlayer(transform.position);
      if (player != null) {
        float sqrDistance = CarrotHelper.DistanceSquared(player.transform.position, transform.position);
        if (sqrDistance < AutoCollectDistance * AutoCollectDistance) {
          mPlayerWhoCollected = player.transform;
          mPlayerWhoCollectedInfo = player;
          resetAirintakeLerpFactor(mPlayerWhoCollectedInfo);
          if (rb != null) {
            mCurrentBaseVelocity = rb.velocity;
            rb.isKinematic = true;
          }
        }
      }
      else if (rb != null) {
        rb.isKinematic = false;
        rb.velocity *= 0.95f;
      }
    }

    // Magnetic suck in to nearest player.
    if (MagneticMaxDistance > 0.01f && mPlayerWhoCollected == null) {
      if (mMagneticNearestPlayer == null) {
        PlayerInformation player = PlayerInformation.GetNearestPlayer(transform.position);
        if (player != null) {
          mMagneticNearestPlayer = player.transform;
        }
      }

      if (mMagneticNearestPlayer != null && rb != null) {

        Vector3 dir = mMagneticNearestPlayer.position - transform.position;
        dir.y = 0;
        float distance = dir.magnitude;
        // At zero distance this divides by zero; the pull is applied before the distance check.
        dir /= distance;
        
        // Quadratic falloff: at half of MagneticMaxDistance the factor is 0.25 times
        // MagneticStrength; at or beyond the cut-off it is 0.
        float force = 1.0f - (distance / MagneticMaxDistance);
        force = Mathf.Max(0.0f, force);
        force *= force;
        force *= MagneticStrength;
        dir *= force;
        
        rb.AddForce(dir, ForceMode.VelocityChange);

        // distance check to player.
        if (distance < cDestroyDistance) {
          mPlayerWhoCollected = mMagneticNearestPlayer;
          mPlayerWhoCollectedInfo = mPlayerWhoCollected.GetComponent<PlayerInformation>();
          Collected();
        }
      }
    }

		// If the coin has been collected by a player... (and we didn't have a magnetic collection)
		else if (mPlayerWhoCollected != null)	{
      // Dead player: Let them slide on the track..
			if (mPlayerWhoCollectedInfo != null && mPlayerWhoCollectedInfo.Dead)  {
				// Releasing the pickup lets a living player grab it again through the trigger or
				// auto collect.
				mPlayerWhoCollected = null;
				return;
			}

			UpdateVelocity(Time.deltaTime);

      Jump(Time.deltaTime);
		}

	}

	private void UpdateVelocity(float deltaT)	{
		float xVelocity;
		float zVelocity;

    // Direction and speed include Y, but only X and Z are translated here; height is handled by
    // Jump against mStartY.
    Vector3 dirVector = mPlayerWhoCollected.position - transform.position;
    float distance = dirVector.magnitude;
    float distanceToPlayerXZ = Mathf.Sqrt(dirVector.x * dirVector.x + dirVector.z * dirVector.z);
    dirVector /= distance;
		
    // Follow speed grows by 20 per second up to 150, so reaching full speed takes 7.5 s.
    mCurrentPlayerFollowSpeed += cFollowAcceleration * deltaT;
		mCurrentPlayerFollowSpeed = Mathf.Min(MAX_SPEED, mCurrentPlayerFollowSpeed);
		
    xVelocity = dirVector.x * mCurrentPlayerFollowSpeed;
		zVelocity = dirVector.z * mCurrentPlayerFollowSpeed;

    // We want to jump back on the y by our own logic.
    mStartY = mPlayerWhoCollected.position.y;

    // Collected recycles the object but this frame's movement still runs after it.
    if (distanceToPlayerXZ <= cDestroyDistance)	{
			Collected();
		}
		
		// We want to move forward on our own logic initially
    mCurrentBaseVelocity.x -= (mCurrentBaseVelocity.x * 0.25f) * deltaT;
    mCurrentBaseVelocity.z -= (mCurrentBaseVelocity.z * 0.25f) * deltaT;

    transform.Translate( (xVelocity + mCurrentBaseVelocity.x) * deltaT, 0, (zVelocity + mCurrentBaseVelocity.z) * deltaT , Space.World);

    if (airintakeLerpFactor > 0.00001f) {
      // With the factor at 1 and a 60 fps frame, the lerp step is about 1.67, so beyond 1 the
      // pickup passes the player's position.
      transform.position = Vector3.Lerp(transform.position, mPlayerWhoCollected.position, airintakeLerpFactor * Time.deltaTime * 100.0f);
    }
	}

  /// <summary>
  /// Grants only gold to both players, without the health, pressure, effect or power-up applied by
  /// Collected.
  /// </summary>
  public void CollectImmediately() {
    // auto-collect.
    if (PlayerInformation.playerOne != null) {
      PlayerInformation.playerOne.Gold += GoldValue;
    }
    if (PlayerInformation.playerTwo != null) {
      PlayerInformation.playerTwo.Gold += GoldValue;
    }
    
    if (CountAsCollectedCoin) {
      LevelInfo.Instance.GoldCollectedCount += GoldValue;
    }

    gameObject.Recycle();
  }

  private void Collected() {

    PlayerInformation info;
    Collider playerCollider = mPlayerWhoCollected.GetComponent<Collider>();

    if (playerCollider != null) {
      info = playerCollider.TryToGetComponent<PlayerInformation>();
    }
    else {
      info = mPlayerWhoCollected.gameObject.GetComponent<PlayerInformation>();
    }

    // A dead or inactive collector cancels the whole pickup, and nothing is granted to either
    // player.
    if (info == null || info.Dead || !info.gameObject.activeInHierarchy) {
      // already dead!
      return;
    }

    info.Health += HealthValue;

    if (HealthValue > 0.0001f) {
      VehicleControler vc = info.GetComponent<VehicleControler>();
      if (vc != null && vc.vehiclePlayerSoundSystem != null) {
        vc.vehiclePlayerSoundSystem.PlayRepairReceivedSound();
      }
    }


		// The pressure bonus comes from the collecting player only, but the result is added to
		// both players.
		float pressureValue = PressureValue * info.AirIntakePressureBonusFactor * difficultyPressureFactor[(int)LevelInfo.Instance.Difficulty];

    // always go to both players.. only if they are alive, of course
    if (PlayerInformation.playerOne != null) {
      PlayerInformation.playerOne.Pressure += pressureValue;
    }
    if (PlayerInformation.playerTwo != null) {
      PlayerInformation.playerTwo.Pressure += pressureValue;
    }

    if (PlayerInformation.playerOne != null) {
      PlayerInformation.playerOne.Gold += GoldValue;
    }
    if (PlayerInformation.playerTwo != null) {
      PlayerInformation.playerTwo.Gold += GoldValue;
    }

    if (CountAsCollectedCoin)		{
			LevelInfo.Instance.GoldCollectedCount += GoldValue;
		}

    if (CollectedEffect != null) {
      GameObject effect = CollectedEffect.Spawn(transform.position);
      AudioSource AS = effect.GetComponent<AudioSource>();
      if (AS != null) {
        AS.Play();
      }
    }

    if (ActivatedPowerUp.PUType != PowerUp.PowerUpType.None) {
      if (PlayerInformation.PlayerOneAlive) {
        ApplyPowerUp(PlayerInformation.playerOne.gameObject);
      }
      if (PlayerInformation.PlayerTwoAlive) {
        ApplyPowerUp(PlayerInformation.playerTwo.gameObject);
      }
    }

    gameObject.Recycle();
  }

  private void ApplyPowerUp(GameObject playerVehicle) {
    // Each application adds a new PowerUp component, so repeated pickups stack components.
    PowerUp powerup = playerVehicle.AddComponent<PowerUp>();
    powerup.Params = ActivatedPowerUp;
  }

  private void Jump(float deltaT) {
    Vector3 position = transform.position;

		// Above the player's height it falls at 120 per second squared and bounces with 75% of its
		// speed; below it, it rises. The bounce settles once the squared speed is under 0.2.
		if (position.y > mStartY) {
			mCurrentBaseVelocity.y -= 120.0f * deltaT;
      transform.Translate(0, mCurrentBaseVelocity.y * deltaT, 0, Space.World);

      Vector3 afterMove = transform.position;
      if (afterMove.y < mStartY) {
        mCurrentBaseVelocity.y = (Mathf.Abs(mCurrentBaseVelocity.y)) * 0.75f;
        if (mCurrentBaseVelocity.y * mCurrentBaseVelocity.y < 0.2f) {
          mCurrentBaseVelocity.y = 0;
          transform.position = new Vector3(transform.position.x, mStartY, transform.position.z);
        }
        else {
          // Mirrors the overshoot below mStartY back above it.
          transform.Translate(0, 2.0f * (mStartY - transform.position.y), 0, Space.World);
        }
      }
		}
		else {
			mCurrentBaseVelocity.y += cFollowAcceleration * deltaT;
      transform.Translate(0, mCurrentBaseVelocity.y * deltaT, 0, Space.World);
		}
	}

  // Used for collection.
	private void OnTriggerEnter(Collider other) {
		// Claims the pickup only for the first player; later triggers are ignored while
		// mPlayerWhoCollected is set.
		if (other.CompareTag("player") && mPlayerWhoCollected == null) {
			
      // There might be already someone else moving towards the Collectible
			PlayerInformation info = other.TryToGetComponent<PlayerInformation>();

      if (info != null) {
        // catch the collectible..
        mPlayerWhoCollected = other.transform;
        mPlayerWhoCollectedInfo = info;
        
        // Activate after all other settings are done, because of physics-reaction!
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null) {
          // The Rigidbody is destroyed, not made kinematic, so later rb checks in this object rely
          // on Unity's destroyed-object null comparison.
          Destroy(rb);
        }

        if (CollectImmediate) {
          Collected();
        }
      }
		}
	}
}
