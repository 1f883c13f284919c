/*
 * Holds one level's tuning data and run statistics as a scene singleton. It derives star
 * thresholds and difficulty-scaled checkpoint rewards in Start, and handles player respawn after a
 * temporary death. Each frame, Update folds bullet activity into quarter-second windows and tracks
 * which reset key lies behind the rearmost player; the death-plane and reset-offset properties
 * read that key. TemporaryDeath runs DieAndReset_cr on this component, which damages the vehicle,
 * leaves a wreck, and then either moves and reactivates the player after a delay or leaves it
 * dead. The Get*Stars methods compare results against thresholds filled in Start, so they give
 * meaningful answers only after Start has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelInfo : MonoBehaviour 
{
	/// <summary>
	/// Length in seconds of one bullet-counting window. Each player is counted at most once per
	/// window for shots and once for hits, however many bullets are fired inside it.
	/// </summary>
	private const float bulletCount_timeInterval = 0.25f;

	[Header("Manually inserted data:")]
	public float RespawnForwardOffset = 20;
	/// <summary>
	/// Also picks the world for GetExtraCoins (0–10, 11–21, 22 and up), the stricter score-star
	/// factors for levels 10, 21 and 32, and the shredder break at level 21.
	/// </summary>
	public int WorldMapLevelIndex;
	public bool UseProgressBar = true;
    public GameObject playerDeathExplosionPrefab;
	/// <summary>
	/// Wreck spawned when player one dies; player two uses playerWreckPrefab_2. A null prefab means
	/// no wreck is spawned.
	/// </summary>
	public GameObject playerWreckPrefab_1;
	public GameObject playerWreckPrefab_2;
	public GameObject RepairEffect;
	public LevelInfoDatabase LevelInfoDatabase;
	
	public bool DisableSlipstream;
	
	/// <summary>
	/// Backing field for Instance. Awake sets it, and Instance falls back to a scene search while
	/// it is null.
	/// </summary>
	private static LevelInfo mInstance;
	
	[Tooltip("Sets gold-amount of coins marked as obstructed accordingly. (Splits up this value among all those coins.)")]
	public float TotalTruckGold;

	[Tooltip("The amount of gold, pressure and health will be split up among the checkpoints.")]
	public float TotalCheckpointGold;
	public float TotalCheckpointPressure;
	public float TotalCheckpointHealth;

	[HideInInspector]
	public GameplayFloatParam Checkpoints_DifficultyFactor;

	private static readonly float[] STARS_PERFECTION_FACTOR_REQUIRED = { 0.5f, 0.72f, 0.85f, 0.94f };	// perfection factors required for 1-4 stars
	/// <summary>
	/// Smaller factors used for score stars on every level except 10, 21 and 32.
	/// </summary>
	private static readonly float[] STARS_PERFECTION_FACTOR_REQUIRED_SCORE = { 0.09f, 0.14f, 0.20f, 0.25f };
	/// <summary>
	/// Easy, normal and hard multipliers for checkpoint pressure and health. For example, a total
	/// of 100 becomes 125, 100 and 75.
	/// </summary>
	private static readonly float[] DEFAULT_DIFFICULTY_FACTORS = { 1.25f, 1f, 0.75f };

	[Tooltip("Level score is calculated by adding up all enemy scores and multipliying the sum with this value.")]
	public float Score_AverageComboFactor = 4.5f;

	public int LevelCompletedBonusScore = 0;

	[Header("Automatically generated data:")]
	public float LevelLength;
	public int CheckpointCount;
	public int TruckCount;
	public float CollectableGoldFromEnemies;
	public int EnemyCountFromSpawns;
	public int BestTimeNoBoost;
	public int BestScoreAverageCombo;

	[HideInInspector]
	public GameplayFloatParam LevelPressureFromCheckpoints;
	[HideInInspector]
	public GameplayFloatParam LevelHealthFromCheckpoints;
	
	public float LevelGoldTotal;

	private static readonly float RESPAWN_DAMAGE_TO_PLAYER = 0.1f;		// percentage of DamageableInitialHealth + BonusHealthArmor subtracted from max. health upon each respawn

	[System.Serializable]
	public struct GameplayFloatParam
	{
		public float Easy;
		public float Normal;
		public float Hard;

		/// <summary>
		/// Picks the per-difficulty value through LevelInfo.Instance.Difficulty, so it needs a
		/// LevelInfo in the scene. Any enum value outside the three cases falls back to Normal.
		/// </summary>
		public float Value
		{
			get
			{
				switch (LevelInfo.Instance.Difficulty)
				{
					case LevelInfo.DifficultySetting.easy:
						return Easy;
					case LevelInfo.DifficultySetting.normal:
						return Normal;
					case LevelInfo.DifficultySetting.hard:
						return Hard;
					default:
						return Normal;
				}
			}
		}
	}

	[System.Serializable]
	public enum DifficultySetting
	{
		/// <summary>
		/// Difficulty casts the profile's difficulty value straight to this enum, so these numbers
		/// have to match the values the profile stores.
		/// </summary>
		easy = 0, normal = 1, hard = 2
	}

	[System.Serializable]
	public struct StarValues
	{
		public float oneStar;
		public float twoStars;
		public float threeStars;
		public float fourStars;
	};
    
	private static readonly float[] enemyGoldFactorWorlds = {1, 1, 2};		// frost, trans, dark; enemy gold drop factors; if smaller than 1: custom gold adjustments must be done (i.e. add/subtract gold within appropriate enemy prefabs)!

	
	/// <summary>
	/// Read from the loaded profile on every access. Without a profile manager it logs an error and
	/// returns normal.
	/// </summary>
	public DifficultySetting Difficulty
	{
		get 
		{
			if (ProfileDataManager.Instance != null)
			{
				return (LevelInfo.DifficultySetting)ProfileDataManager.Instance.GetProfileDifficulty ();
			}
			Debug.LogError ("No Profile loaded, using normal difficulty!");
			return LevelInfo.DifficultySetting.normal;
		}
	}
	
	[SerializeField]
	public StarValues TimeRating;
	[SerializeField]
	public StarValues ScoreRating;
	[SerializeField]
	public StarValues CoinRating;
	[SerializeField]
	public StarValues EnemyRating;

    /// <summary>
    /// Lazily located with FindObjectOfType if accessed before Awake has run or after the cached
    /// object is gone.
    /// </summary>
    public static LevelInfo Instance
    {
        get{
            if(mInstance == null)
            {
                mInstance = FindObjectOfType<LevelInfo>();
            }
            return mInstance;
        }
    }
    
	[HideInInspector]
	public bool LevelFinished = false;

	[HideInInspector]
	public float StartTime = 0.0f;
	[HideInInspector]
	public float EndTime = 0.0f;
	
	[HideInInspector]
	public float GoldCollectedCount = 0.0f;
	[HideInInspector]
	public float DistanceTravelled = 0.0f;
	[HideInInspector]
	public float AirtimeP1 = 0.0f;
	[HideInInspector]
	public float AirtimeP2 = 0.0f;
	[HideInInspector]
	public float PressureUsedP1 = 0.0f;
	[HideInInspector]
	public float PressureUsedP2 = 0.0f;
	[HideInInspector]
	public float DamageTakenP1 = 0.0f;
	[HideInInspector]
	public float DamageTakenP2 = 0.0f;
	[HideInInspector]
	public int HighestCombometer = 0;

	[HideInInspector]
	public float DamageDealtP1 = 0.0f;
	[HideInInspector]
	public float DamageDealtP2 = 0.0f;
	[HideInInspector]
	public int KillCountP1 = 0;
	[HideInInspector]
	public int KillCountP2 = 0;
	/// <summary>
	/// These count quarter-second windows with activity, not individual bullets.
	/// evaluateBulletCountInterval increments them.
	/// </summary>
	private int BulletsShotP1;
	private int BulletsShotP2;
	private int BulletsHitP1;
	private int BulletsHitP2;
    

	// ---

	private float bulletCount_timeSinceLastBullet = 0;
	/// <summary>
	/// Set by CountBullet and cleared by evaluateBulletCountInterval at the end of each window.
	/// </summary>
	private bool bulletCount_bulletFiredInIntervalPlayerOne = false;
	private bool bulletCount_bulletFiredInIntervalPlayerTwo = false;
	
	private bool bulletCount_bulletHitInIntervalPlayerOne = false;
	private bool bulletCount_bulletHitInIntervalPlayerTwo = false;

	/// <summary>
	/// While true, DeathPlaneYCoordinate returns float.MinValue, so no height counts as falling
	/// out. Awake resets it to false.
	/// </summary>
	public bool PauseVehicleDeathByResetKey { get; set; }

	/// <summary>
	/// float.MinValue when paused or when no reset key is current; otherwise the current key's
	/// plane height.
	/// </summary>
	public float DeathPlaneYCoordinate { 
		get { 
			return PauseVehicleDeathByResetKey ? float.MinValue : ResetKeyPlaneY(float.MinValue);
		} 
	}

	/// <summary>
	/// The current reset key's plane height, whether or not death by reset key is paused, or
	/// noKeyValue when no key is active.
	/// </summary>
	float ResetKeyPlaneY(float noKeyValue) {
		// Requires both a non-empty active key list and a key already chosen by Update; otherwise
		// the caller's fallback is returned.
		if (ResetKey.sActiveResetKeys != null && ResetKey.sActiveResetKeys.Count > 0 && mCurrentResetKey != null) {
			float deathPlaneYCoordinate = mCurrentResetKey.DeathPlaneYCoordinate;
			// The plane can be relative to the key's object. For example, a plane of -20 on an
			// object at y 50 gives 30.
			if (mCurrentResetKey.AddYCoordinateOfGameObject) 
			{
				deathPlaneYCoordinate += mCurrentResetKey.transform.position.y;
			}
			return deathPlaneYCoordinate;
		}
		return noKeyValue;
	}

	/// <summary>
	/// Falls back to 300 when no reset key is current.
	/// </summary>
	public float ResetYOffset { 
		get { 
			if (ResetKey.sActiveResetKeys != null && ResetKey.sActiveResetKeys.Count > 0 && mCurrentResetKey != null) {
				return mCurrentResetKey.ResetYOffset;
			}
			return 300; 
		} 
	}

	/// <summary>
	/// Gets the DeathPlaneYCoordinate of the ResetKey nearest to the given frontback.
	/// </summary>
	/// <returns>The death plane y coordinate.</returns>
	/// <param name="frontback">Frontback expression of player postion.</param>
	public float getDeathPlaneYCoordinate(float frontback) {
		// Picks the active key with the greatest FrontBack that is still strictly below the given
		// frontback. With no active key it returns float.MinValue, like DeathPlaneYCoordinate.
		if (ResetKey.sActiveResetKeys.Count == 0) {
			return float.MinValue;
		}
		// Example: active keys at FrontBack 10, 50 and 90 with frontback 60 select the key at 50.
		// A frontback of 5 matches none.
		int selectedKeyIndex = -1;
		for (int i = 0; i < ResetKey.sActiveResetKeys.Count; i++) {
			if (ResetKey.sActiveResetKeys[i].FrontBack < frontback) {
				if (selectedKeyIndex == -1
				    || ResetKey.sActiveResetKeys[selectedKeyIndex].FrontBack < ResetKey.sActiveResetKeys[i].FrontBack) {
					selectedKeyIndex = i;
				}
			}
		}
		// When no key lies behind the position, key 0 is used.
		if (selectedKeyIndex == -1) {
			selectedKeyIndex = 0;
			Debug.LogError("No matching Reset Key found! Using Reset Key with default index 0. This might end in unexpected behavior!");
		}

		float deathPlaneYCoordinate = ResetKey.sActiveResetKeys[selectedKeyIndex].DeathPlaneYCoordinate;
		if (ResetKey.sActiveResetKeys[selectedKeyIndex].AddYCoordinateOfGameObject) 
		{
			deathPlaneYCoordinate += ResetKey.sActiveResetKeys[selectedKeyIndex].transform.position.y;
		}
		return deathPlaneYCoordinate;
	}

	/// <summary>
	/// Chosen in Update from the rearmost player's frontback. It stays null until a player reports
	/// a frontback above -1 while keys are active.
	/// </summary>
	private ResetKey mCurrentResetKey;
	

	/// <summary>
	/// Calls TouchTrigger's static cleanup when this level object is destroyed.
	/// </summary>
	void OnDestroy ()
	{
		TouchTrigger.cleanup ();
	}
	
	/// <summary>
	/// Claims the singleton early so other components' Start methods can reach Instance.
	/// </summary>
	void Awake()
	{
		PauseVehicleDeathByResetKey = false;
		mInstance = this;
		
		// make sure the menu and console are closed
		GameMenu.Open = false;
		GameConsole.open = false;
	}
	
	void Start ()
	{
		AchievementManager.Instance.OnLevelLoaded();

		if (UseProgressBar)
		{
			ProgressBarGUI.instance.EnableHud();
		}

		// Defaults are written here before they are multiplied into the checkpoint pressure and
		// health totals below.
		Checkpoints_DifficultyFactor.Easy = DEFAULT_DIFFICULTY_FACTORS[0];
		Checkpoints_DifficultyFactor.Normal = DEFAULT_DIFFICULTY_FACTORS[1];
		Checkpoints_DifficultyFactor.Hard = DEFAULT_DIFFICULTY_FACTORS[2];

		// With no checkpoints, all difficulties get zero pressure regardless of
		// TotalCheckpointPressure.
		if (CheckpointCount == 0)
		{
			LevelPressureFromCheckpoints.Easy = 0;
			LevelPressureFromCheckpoints.Normal = 0;
			LevelPressureFromCheckpoints.Hard = 0;
		}
		else
		{
			LevelPressureFromCheckpoints.Easy = TotalCheckpointPressure * Checkpoints_DifficultyFactor.Easy;
			LevelPressureFromCheckpoints.Normal = TotalCheckpointPressure * Checkpoints_DifficultyFactor.Normal;
			LevelPressureFromCheckpoints.Hard = TotalCheckpointPressure * Checkpoints_DifficultyFactor.Hard;
		}
		
		if (CheckpointCount == 0)
		{
			LevelHealthFromCheckpoints.Easy = 0;
			LevelHealthFromCheckpoints.Normal = 0;
			LevelHealthFromCheckpoints.Hard = 0;
		}
		else
		{
			LevelHealthFromCheckpoints.Easy = TotalCheckpointHealth * Checkpoints_DifficultyFactor.Easy;
			LevelHealthFromCheckpoints.Normal = TotalCheckpointHealth * Checkpoints_DifficultyFactor.Normal;
			LevelHealthFromCheckpoints.Hard = TotalCheckpointHealth * Checkpoints_DifficultyFactor.Hard;
		}

		// Time thresholds sit above the best time. With BestTimeNoBoost 100 they are 106 (four
		// stars), 115, 128 and 150 (one star).
		TimeRating.fourStars = BestTimeNoBoost * (2 - STARS_PERFECTION_FACTOR_REQUIRED[3]);
		TimeRating.threeStars = BestTimeNoBoost * (2 - STARS_PERFECTION_FACTOR_REQUIRED[2]);
		TimeRating.twoStars = BestTimeNoBoost * (2 - STARS_PERFECTION_FACTOR_REQUIRED[1]);
		TimeRating.oneStar = BestTimeNoBoost * (2 - STARS_PERFECTION_FACTOR_REQUIRED[0]);

		// These three levels use the larger perfection factors for score instead of
		// STARS_PERFECTION_FACTOR_REQUIRED_SCORE.
		if(WorldMapLevelIndex == 10 || WorldMapLevelIndex == 21 || WorldMapLevelIndex == 32)
		{
			ScoreRating.fourStars = BestScoreAverageCombo * STARS_PERFECTION_FACTOR_REQUIRED[3];
			ScoreRating.threeStars = BestScoreAverageCombo * STARS_PERFECTION_FACTOR_REQUIRED[2];
			ScoreRating.twoStars = BestScoreAverageCombo * STARS_PERFECTION_FACTOR_REQUIRED[1];
			ScoreRating.oneStar = BestScoreAverageCombo * STARS_PERFECTION_FACTOR_REQUIRED[0];
		}
		else
		{
			// Example: BestScoreAverageCombo 10000 gives 900, 1400, 2000 and 2500 for one to four
			// stars.
			ScoreRating.fourStars = BestScoreAverageCombo * STARS_PERFECTION_FACTOR_REQUIRED_SCORE[3];
			ScoreRating.threeStars = BestScoreAverageCombo * STARS_PERFECTION_FACTOR_REQUIRED_SCORE[2];
			ScoreRating.twoStars = BestScoreAverageCombo * STARS_PERFECTION_FACTOR_REQUIRED_SCORE[1];
			ScoreRating.oneStar = BestScoreAverageCombo * STARS_PERFECTION_FACTOR_REQUIRED_SCORE[0];
		}

		// Example: 40 spawned enemies give thresholds of 20, 28.8, 34 and 37.6 kills.
		EnemyRating.fourStars = EnemyCountFromSpawns * STARS_PERFECTION_FACTOR_REQUIRED[3];
		EnemyRating.threeStars = EnemyCountFromSpawns * STARS_PERFECTION_FACTOR_REQUIRED[2];
		EnemyRating.twoStars = EnemyCountFromSpawns * STARS_PERFECTION_FACTOR_REQUIRED[1];
		EnemyRating.oneStar = EnemyCountFromSpawns * STARS_PERFECTION_FACTOR_REQUIRED[0];

		// Coin thresholds are fractions of LevelGoldTotal, using the same factors as enemies.
		CoinRating.fourStars = LevelGoldTotal * STARS_PERFECTION_FACTOR_REQUIRED[3];
		CoinRating.threeStars = LevelGoldTotal * STARS_PERFECTION_FACTOR_REQUIRED[2];
		CoinRating.twoStars = LevelGoldTotal * STARS_PERFECTION_FACTOR_REQUIRED[1];
		CoinRating.oneStar = LevelGoldTotal * STARS_PERFECTION_FACTOR_REQUIRED[0];

		// Setup StartTime for endelss mode
		if (EndlessModeManager.hasInstance) {
			StartTime = Time.time;
		}

		// Applies the saved DownUnder setting to the main camera once the level starts.
		setDownUnder (SettingsData.sCurrentSettings.DownUnder);
	}

	/// <summary>
	/// Freezes game time and polls once per frame until the loading screen flag clears. Yielding
	/// null still resumes each frame while timeScale is 0.
	/// </summary>
	IEnumerator WaitForLevelActivation()
	{
		Time.timeScale = 0;

		while (ScenePreloader.sLoadingScreenVisible)
		{
			yield return null;
		}

		Time.timeScale = 1;
	}

	// Update is called once per frame
	void Update () {
		// set times to count the bullets per second for each player
		bulletCount_timeSinceLastBullet += Time.deltaTime;
		// Closes the window once more than 0.25 seconds have accumulated;
		// evaluateBulletCountInterval also resets the timer.
		if (bulletCount_timeSinceLastBullet > bulletCount_timeInterval)
		{
			evaluateBulletCountInterval ();
		}


		ResetKey oldResetKey = mCurrentResetKey;
		float playerFrontBack = PlayerInformation.LowestPlayerFrontback;
		// Skips key selection until a player reports a frontback above -1 and at least one key is
		// active, so the previous key is kept meanwhile.
		if (playerFrontBack > -1 && ResetKey.sActiveResetKeys != null && ResetKey.sActiveResetKeys.Count > 0) {
			mCurrentResetKey = DetermineCurrentResetKey(playerFrontBack);
			// Logs only when the chosen key changes, not every frame.
			if (oldResetKey != mCurrentResetKey) {
				Debug.Log(mCurrentResetKey.DeathPlaneYCoordinate + " | " + mCurrentResetKey.ResetYOffset + " | playerFrontBack: " + playerFrontBack);
			}
		}
	}

	/// <summary>
	/// Adds the DownUnder component to the main camera when active and removes it when inactive. If
	/// the component already matches the request, or there is no main camera, nothing changes.
	/// </summary>
	public void setDownUnder(bool active) {
		Camera camera = Camera.main;
		if (camera == null) {
			return;
		}
		
		DownUnder component = camera.GetComponent<DownUnder>();
		if(component != null && !active) {
			Destroy(component);
		}
		
		else if(component == null) {
			if (active) {
				camera.gameObject.AddComponent<DownUnder>();
			}
		}
	}

	/// <summary>
	/// Determines the next ResetKey to the current player depending on his frontback expression and the frontback of each key.
	/// </summary>
	/// <returns>The current reset key.</returns>
	/// <param name="playerFrontBack">Player's current frontback expression.</param>
	private ResetKey DetermineCurrentResetKey(float playerFrontBack) {
		//get the next reset plane (keys are already sorted by frontback)
		
		int selectedKeyIndex = 0;
		// Starting at float.MaxValue lets the first key behind the player win. Starting the index
		// at 0 means key 0 is returned when no key lies behind.
		float selectedKeyFrontback = float.MaxValue;
		for (int i = 0; i < ResetKey.sActiveResetKeys.Count; i++) {
			float currentKeyFrontback = ResetKey.sActiveResetKeys[i].FrontBack;
			// Only keys behind the player qualify, so the closest one is the one with the greatest
			// FrontBack. For example, keys at 10, 50 and 90 with the player at 60 give 50.
			if (currentKeyFrontback < playerFrontBack && (Mathf.Abs(currentKeyFrontback - playerFrontBack) < Mathf.Abs(selectedKeyFrontback - playerFrontBack))) {
							
				selectedKeyIndex = i;
				selectedKeyFrontback = currentKeyFrontback;
			}
		}
		return ResetKey.sActiveResetKeys[selectedKeyIndex];
	}

	/// <summary>
	/// Uses strict comparisons, nested so each star needs the previous one. With thresholds 150,
	/// 128, 115 and 106, a time of 120 earns 2 stars and a time of 150 earns 0.
	/// </summary>
	public int GetTimeStars(int time){
		int numStars = 0;
		if (time < TimeRating.oneStar) {
			numStars = 1;
			if (time < TimeRating.twoStars) {
				numStars = 2;
				if (time < TimeRating.threeStars) {
					numStars = 3;
					if (time < TimeRating.fourStars) {
						numStars = 4;	
					}
				}
			}
		}
		return numStars;
	}
	
	/// <summary>
	/// Enemies must exceed each threshold. With thresholds 20, 28.8, 34 and 37.6, 35 kills earn 3
	/// stars.
	/// </summary>
	public int GetEnemyStars(int enemies)
	{
		int numStars = 0;
		if (enemies > EnemyRating.oneStar) {
			numStars = 1;
			if (enemies > EnemyRating.twoStars) {
				numStars = 2;
				if (enemies > EnemyRating.threeStars) {
					numStars = 3;
					if (enemies > EnemyRating.fourStars) {
						numStars = 4;
					}
				}
				
			}
		}
		return numStars;
	}

	/// <summary>
	/// Same nested strict-greater test as GetEnemyStars, applied to CoinRating.
	/// </summary>
	public int GetCoinStars(int coins)
	{
		int numStars = 0;
		if (coins > CoinRating.oneStar) {
			numStars = 1;
			if (coins > CoinRating.twoStars) {
				numStars = 2;
				if (coins > CoinRating.threeStars) {
					numStars = 3;
					if (coins > CoinRating.fourStars) {
						numStars = 4;
					}
				}
				
			}
		}
		return numStars;
	}

	/// <summary>
	/// Same nested strict-greater test, applied to ScoreRating, whose factors depend on the level
	/// index.
	/// </summary>
	public int GetScoreStars(int score)
	{
		int numStars = 0;
		if (score > ScoreRating.oneStar) {
			numStars = 1;
			if (score > ScoreRating.twoStars) {
				numStars = 2;
				if (score > ScoreRating.threeStars) {
					numStars = 3;
					if (score > ScoreRating.fourStars) {
						numStars = 4;
					}
				}
				
			}
		}
		return numStars;
	}

	// ---
	
	public void TemporaryDeath(GameObject player, Transform respawnPosition, TemporaryDeath.RespawnEvent respawnEvents = null)
	{
		Debug.Log("temporary death " + player);

		// Searches from the hit object's root, so a child collider of the vehicle still resolves
		// to its PlayerInformation.
		var playerInfo = player.transform.root.GetComponentInParent<PlayerInformation>();

		// Repeated deaths while the player is already dead are ignored.
		if (playerInfo != null && playerInfo.Dead) {
			Debug.Log("temporary death returned because player was already dead.");
			return;
		}

		// The coroutine runs on this component, so it keeps running after the player object is
		// deactivated.
		if (playerInfo != null && playerInfo.gameObject.activeInHierarchy)
			StartCoroutine(DieAndReset_cr(playerInfo.gameObject, playerInfo.LastValidMapCoord, respawnPosition, respawnEvents, playerInfo));
	}

	/// <summary>
	/// Spawns effects and a wreck, then either deactivates the player, waits, places it and
	/// reactivates it, or, if the respawn damage would be lethal, applies the damage and freezes
	/// the body.
	/// </summary>
	private IEnumerator DieAndReset_cr(GameObject player, Vector2 lastValidPos, Transform respawnPosition, TemporaryDeath.RespawnEvent respawnEvents, PlayerInformation playerInfo)
	{
		if (playerDeathExplosionPrefab != null)
			playerDeathExplosionPrefab.Spawn(player.transform.position, player.transform.rotation);

		Rigidbody rb = player.GetComponent<Rigidbody>();

		// Any player number other than one gets the second wreck prefab.
		GameObject wreckPrefab = playerInfo.playerNumber == PlayerInformation.PlayerNumber.one ? playerWreckPrefab_1 : playerWreckPrefab_2;
		if (wreckPrefab != null)
		{
			// spawn a wreck
			var wreck = wreckPrefab.Spawn(player.transform.position, player.transform.rotation);
			var wreckRb = wreck.GetComponent<Rigidbody>();

			// copy armor level from destroyed vehicle.
			BuggyArmorControl armor = player.transform.root.GetComponent<BuggyArmorControl>();
			BuggyArmorControl wreckArmor = wreck.GetComponent<BuggyArmorControl>();
			// The wreck shows the same armor level as the destroyed vehicle.
			wreckArmor.SetArmor(armor.CurrentLevel);

			// Copying the velocity lets the wreck continue the vehicle's motion.
			if (rb != null && wreckRb != null) {
				wreckRb.velocity = rb.velocity;
				wreckRb.inertiaTensorRotation = rb.inertiaTensorRotation;
			}
		}
		if (rb != null)
			rb.velocity = Vector3.zero;

		// Disable boost for a while
		VehicleControler vc = player.GetComponent<VehicleControler>();
		if (vc != null) { 
			vc.LockBoost(false);
			vc.DisableBoost();
		}

		Damageable dmg = player.GetComponent<Damageable>();
        // Example: InitialHealth 100 plus BonusHealthArmor 50 costs 15 health per respawn.
        float dieDamage = (dmg.InitialHealth + dmg.BonusHealthArmor) * RESPAWN_DAMAGE_TO_PLAYER;

		// Break the shredder if it's the City level
		if (WorldMapLevelIndex == 21)
		{
			Shredder.instance.StartCoroutine(Shredder.instance.Break(3f, -15f));
		}

		// The player survives only if health stays above zero after the damage, or if it is
		// invincible. For example, 10 health against 15 damage takes the lethal branch.
		if (dmg.Health - dieDamage > 0 || dmg.isInvincible()) {
			player.SetActive(false);

			if (!dmg.isInvincible()) {
				dmg.Damage(dieDamage, Damageable.DamageType.unknown); // damage armor
			}

			// Scaled time, so this delay stretches or stops with Time.timeScale.
			yield return new WaitForSeconds(1);

			// Calcuate shredder positiion in sectormap
			if (Shredder.instance != null) {
				// Shredder and respawn positions are compared in sectormap space, where y is
				// progress along the track.
				Vector2 shredderSpawnPosMap = Sectormap.instance.WorldToSectormap (Shredder.instance.transform.position);
				if (Shredder.instance.RespawnPosition != null) {
					shredderSpawnPosMap = Sectormap.instance.WorldToSectormap (Shredder.instance.RespawnPosition.position);
				}
				
				// respawning behind the shredder results in a javascript error/endless loop in the sectormap class
				// -> move to a save distance starting from our respawn position
				Vector2 spawnPosMap = lastValidPos;
				if (respawnPosition != null) {
					spawnPosMap = Sectormap.instance.WorldToSectormap (respawnPosition.position);
				}
				// Example: a shredder at map y 0.5 and a spawn at 0.4 moves the shredder to 0.3.
				if (shredderSpawnPosMap.y >= spawnPosMap.y) {
					Shredder.instance.TeleportToFrontBack (spawnPosMap.y - 0.1f);
				}
			}
			
			VehicleControler otherVc = null;
			// In endless mode with a captured buggy, the player reappears on the other player with
			// no grounding wait.
			if (PlayerInformation.BothPlayersAlive && GameManager.Instance.CurrentMode == GameMode.EndlessMode && BarnBehaviour.HasCapturedBuggie())
			{
				player.transform.position = playerInfo.OtherPlayer.transform.position;
				player.transform.rotation = playerInfo.OtherPlayer.transform.rotation;
			}
			else
			{
				if (PlayerInformation.BothPlayersAlive || PlayerInformation.OnePlayerAliveAndDeathCamInProgress)
				{
					otherVc = playerInfo.OtherPlayer.GetComponent<VehicleControler>();
				}

				if (PlayerInformation.BothPlayersAlive || PlayerInformation.OnePlayerAliveAndDeathCamInProgress)
				{
					if (PlayerSpawn.Mode == PlayerSpawn.PlayerMode.multi && playerInfo != null && otherVc != null && !playerInfo.OtherPlayer.Dead && otherVc.gameObject.activeSelf)
					{
						// Polls once per second while the partner is airborne, and stops if the
						// partner dies or is deactivated.
						while (otherVc != null && !otherVc.isGrounded && (!playerInfo.OtherPlayer.Dead && otherVc.gameObject.activeSelf))
						{
							yield return new WaitForSeconds(1.0f);
						}
					}
				}

				if ((PlayerInformation.BothPlayersAlive || PlayerInformation.OnePlayerAliveAndDeathCamInProgress)
				    && PlayerSpawn.Mode == PlayerSpawn.PlayerMode.multi && playerInfo != null && otherVc != null && otherVc.isGrounded && !playerInfo.OtherPlayer.Dead && otherVc.gameObject.activeSelf)
				{
					player.transform.position = playerInfo.OtherPlayer.transform.position;
					player.transform.rotation = playerInfo.OtherPlayer.transform.rotation;
					Rigidbody otherRb = playerInfo.OtherPlayer.GetComponent<Rigidbody>();
					rb = player.GetComponent<Rigidbody>();
					if (rb != null && otherRb != null)
					{
						Vector3 spawnVelocity = otherRb.velocity;
						// The respawned vehicle takes the partner's velocity plus 20 along the
						// partner's forward direction.
						spawnVelocity += otherRb.transform.forward * 20;
						player.SetActive (true);
						rb.velocity = spawnVelocity;
					}
				}
				else
				{
					if (respawnPosition != null)
					{
						player.transform.position = respawnPosition.position;
						player.transform.rotation = respawnPosition.rotation;
					}
					else
					{
						// Keeps the last valid progress (y), with x fixed at 0.5, and faces along
						// the track there.
						Vector2 respawnMapPos = new Vector2(0.5f, lastValidPos.y);
						Vector3 dir = Sectormap.instance.TrackDirectionAtPosition(respawnMapPos);
						// Height is the key plane (0 without a key) plus ResetYOffset. For
						// example, a plane at 10 with offset 300 places the vehicle 310 above the
						// sectormap point.
						player.transform.position = Sectormap.instance.SectormapToWorld(respawnMapPos)+ Vector3.up * (ResetKeyPlaneY(0) + ResetYOffset)// player death position can't be raised by just setting its y coordinate -> raise the death plane instead
																					+ dir.normalized * RespawnForwardOffset;
						player.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
					}
				}
			}

			// Events run while the player is still inactive, before reactivation.
			if (respawnEvents != null) {
				respawnEvents.Invoke();
			}

			player.SetActive(true);
			
			// reset RPM
			if (vc != null) {
				var vpss = vc.GetComponentInChildren<VehiclePlayerSoundSystem>();
				if (vpss != null)
				{
					vpss.IgniteEngineAudio.Play();
				}

				var pInfo = vc.GetComponent<PlayerInformation>();
				if (pInfo != null)
				{
					// Each survived respawn refills pressure to its maximum.
					pInfo.Pressure = pInfo.MaxPressure;	// set pressure to full
				}
			}
			
			PowerUp powerup = playerInfo.GetComponent<PowerUp>();
			// Restores the invulnerability flash, which would otherwise not show after
			// reactivation.
			if(powerup != null && powerup.Params.PUType == PowerUp.PowerUpType.Invulnerable)
			{
				FlashEffect flash = playerInfo.GetComponent<FlashEffect>();
				if(flash != null){
					flash.SetInvulEffect(true);
				}
			}

			// Refreshes the averaged sector coordinates so the progress bar does not show the old
			// position.
			playerInfo.UpdateAverageSectorCoords(); // Avoid "ghosting" in progressbar
		} else {
			// Lethal branch: the damage kills the vehicle and the player stays where it died.
			dmg.Damage(dieDamage, Damageable.DamageType.unknown); // damage armor

			if (PlayerInformation.BothPlayersDead) {
				KillCamera.instance.ZoomToBrokenBuggy = false;
			}

			// Freezing the body leaves the dead vehicle motionless. This branch uses rb without a
			// null check.
			rb.isKinematic = true;
		}
	}

	// ---

	public void CountBullet(Damageable.DamageType BulletOwner, bool hit, bool alwaysCountThisBullet = false)		// bulletOwner = playerOne || playerTwo
	{
		// Marks the current window for the owner. Hits are only recorded together with a shot, and
		// other damage types are ignored.
		if (BulletOwner == Damageable.DamageType.playerOne)
		{
			// Closes the current window first, so this bullet starts a new one and is counted even
			// if the old window already had a shot.
			if(alwaysCountThisBullet)
			{
				evaluateBulletCountInterval ();
			}
			
			bulletCount_bulletFiredInIntervalPlayerOne = true;
			if (hit)	bulletCount_bulletHitInIntervalPlayerOne = true;
		}
		else if (BulletOwner == Damageable.DamageType.playerTwo)
		{
			if(alwaysCountThisBullet)
			{
				evaluateBulletCountInterval ();
			}
			
			bulletCount_bulletFiredInIntervalPlayerTwo = true;
			if (hit)	bulletCount_bulletHitInIntervalPlayerTwo = true;
		}
	}

	/// <summary>
	/// Any damage type other than playerOne and playerTwo returns 0.
	/// </summary>
	public int GetBulletCount(Damageable.DamageType Player, bool GetHits)
	{
		if (Player == Damageable.DamageType.playerOne)
		{
			if(GetHits)
				return BulletsHitP1;
			else
				return BulletsShotP1;
		}
		else if (Player == Damageable.DamageType.playerTwo)
		{
			if(GetHits)
				return BulletsHitP2;
			else
				return BulletsShotP2;
		}
		return 0;
	}

	/// <summary>
	/// Converts the window's flags into at most one shot and one hit per player.
	/// </summary>
	void evaluateBulletCountInterval() {
		if (bulletCount_bulletFiredInIntervalPlayerOne)
			BulletsShotP1++;
		if (bulletCount_bulletFiredInIntervalPlayerTwo)
			BulletsShotP2++;
		if (bulletCount_bulletHitInIntervalPlayerOne)
			BulletsHitP1++;
		if (bulletCount_bulletHitInIntervalPlayerTwo)
			BulletsHitP2++;

		// Resetting the timer here means a flush from CountBullet also restarts the quarter-second
		// window.
		bulletCount_timeSinceLastBullet = 0;
		bulletCount_bulletFiredInIntervalPlayerOne = false;
		bulletCount_bulletFiredInIntervalPlayerTwo = false;
		bulletCount_bulletHitInIntervalPlayerOne = false;
		bulletCount_bulletHitInIntervalPlayerTwo = false;
	}

    /// <summary>
    /// Returns gold to add on top of a dropper's normal drop, based on the world's factor. Endless
    /// mode always adds none.
    /// </summary>
    public int GetExtraCoins(CollectableDropper cdropper)
    {
        if(EndlessModeManager.hasInstance)
        {
            return 0;
        }
        
        int worldIndex = 0;     // 0 = frost (default), 1 = trans, 2 = dark
        // Level 22 and above counts as the third world, 11 to 21 as the second, and the rest as
        // the first.
        if(WorldMapLevelIndex >= 22)
        {
            worldIndex = 2;
        }
        else if(WorldMapLevelIndex >= 11)
        {
            worldIndex = 1;
        }       

        // Only a warning: a factor below 1 still runs the loop and yields a negative total.
        if(enemyGoldFactorWorlds[worldIndex] < 1.0f)
        {
        	Debug.LogWarning("LevelInfo.GetExtraCoins: Reducing enemy gold value not supported!");
        }

        int extraGold = 0;

        for(int i = 0; i < cdropper.collectables.Length; ++i)
        {
            Collectable col = cdropper.collectables[i].prefab;
            if (col != null && col.GoldValue > 0)
            {
                // Adds count times (factor minus 1) for each gold-bearing entry. In the third
                // world, a count of 3 adds 3; in the other worlds, factor 1 adds 0.
                int add = Mathf.RoundToInt(cdropper.collectables[i].count * (enemyGoldFactorWorlds[worldIndex] - 1.0f));
                extraGold += add;
            }
        }
        return extraGold;
    }	
}
