/*
 * Spawns an enemy vehicle at a point a fixed screen-relative distance ahead of or behind this
 * marker on the sectormap, either when a player collider enters its trigger or when TriggerSpawn
 * is called directly. Start registers sectormap-driven markers with ProgressTriggerManager.
 * SpawnVehicle places and orients the instance, pushes this marker's gold, difficulty and offset
 * settings into its components and raises PublicOnSpawnEvent. For the convoy script, TriggerSpawn
 * adds followers through delayed coroutines and delays deactivating this object until they have
 * spawned, because deactivation would stop those coroutines.
 */
using UnityEngine;


using System.Collections;

public class NPCSpawn : MonoBehaviour
{
	public delegate void SpawnDelegate(GameObject who);

	public bool PooledVehicle = false;

	public bool TriggerWaitForBackmostPlayer = false;

	public string SpawningScript;
	public int EnemyCount = 0;
	public float LevelProgress = 0;
	public float FrontBackOffsetScreenrelative;
	public FrontBackEnum FrontBack;

	public enum FrontBackEnum
	{
		behind,
		front
	}

	public enum BehaviourType
	{
		beh_default,
		beh_wave_simple,
		beh_driveby,
		beh_jumpout
	}

	public bool TriggerWithSectormap = true;
	public bool TriggerOnEasy = true;
	public bool TriggerOnNormal = true;
	public bool TriggerOnHard = true;

	[HideInInspector]
	public float GoldFactor = 1f;
	public bool DisableColliderOnly = true;
	public BehaviourType Behaviour = BehaviourType.beh_default;
	public string EnemyType;

	public GameObject EnemyPrefab;
	public GameObject EnemyBehaviourPrefab;

	public Transform SpawnAtObject;
	public GameObject TriggeredObject;

	public bool AssumeSpawnTransformOrientaion = false;

	public bool ModifyRemoveThresholds = false;
	public Vector2 RemoveThresholds;

	[HideInInspector] public float EndlessDifficultyFactor = 1f;
	/// <summary>
	/// Starting from an empty delegate lets SpawnVehicle invoke the event with no null check,
	/// whether or not anything subscribed.
	/// </summary>
	private SpawnDelegate m_OnSpawnEvent = delegate { };

	public event SpawnDelegate PublicOnSpawnEvent
	{
		add { m_OnSpawnEvent += value; }
		remove { m_OnSpawnEvent -= value; }
	}

	void Start()
	{
		if (TriggerWithSectormap)
		{
			DisableCollider();

			// The sectormap y coordinate is this marker's progress along the level; a value of 0
			// or less is taken to mean the marker lies off the map.
			LevelProgress = Sectormap.instance.WorldToSectormap(transform.position, false).y;

			if (LevelProgress <= 0)
			{
				throw new System.Exception("NPCSpawn is not on sectormap!");
			}

			ProgressTriggerManager.Instance.AddSpawnPoint(this);
		}
	}

	public string GetBehaviourName()
	{
		// Only the racingtub and hornet scripts depend on Behaviour, and any behaviour other than
		// beh_wave_simple maps to their default name; an unknown script yields "ERR".
		switch (SpawningScript)
		{
			case "spawn_convoy":
				return "convoy";
			case "spawn_racingtub":
				{
					switch (Behaviour)
					{
						case BehaviourType.beh_wave_simple:
							return "racingtub_wave_simple";
						default:
							return "racingtub_default";
					}
				}
			case "spawn_hornet":
				{
					switch (Behaviour)
					{
						case BehaviourType.beh_wave_simple:
							return "hornet_wave_simple";
						default:
							return "hornet_default";
					}
				}
			case "spawn_racingtub_intro":
				return "racingtub_intro";
		}
		return "ERR";
	}

	void OnTriggerEnter(Collider other)
	{
		var player = other.transform.root.GetComponent<PlayerInformation>();
		// The component is looked up on the collider's root object, so a child collider of a
		// player vehicle counts as long as it carries the "player" tag.
		if (other.gameObject.CompareTag("player") && player != null)
		{
			// With this option set, only the player furthest back can fire the marker, and other
			// players pass through without effect.
			if (TriggerWaitForBackmostPlayer && PlayerInformation.GetBackmostPlayer(true) != player)
			{
				return;
			}

			float playerVel = 0f;
			var rb = other.gameObject.GetComponentInParent<Rigidbody>();
			if (rb != null)
			{
				// The player's speed is passed on so that a vehicle spawned along the track starts
				// at the same speed; it is 0 when no Rigidbody is found.
				playerVel = rb.velocity.magnitude;
			}
			TriggerSpawn(playerVel);
		}
	}

	public void TriggerSpawn(float playerVel)
	{
		GameObject spawnedVehicle = SpawnVehicle(playerVel);
		if (spawnedVehicle == null)
		{
			// SpawnVehicle returns null only when EnemyPrefab is missing; the marker then stays
			// active and can fire again.
			return;
		}

		if (DisableColliderOnly)
		{
			DisableCollider();
		}
		else if (SpawningScript == "spawn_convoy" && EnemyCount > 1)
		{
			DisableCollider();
			// Deactivating the object would stop its coroutines, so the delay matches the last
			// follower's spawn delay. Example: EnemyCount 3 spawns followers at 0.2 s and 0.4 s
			// and deactivates after 0.4 s plus one frame.
			StartCoroutine(DeactivateDelayed(0.2f * (EnemyCount - 1)));
		}
		else
		{
			gameObject.SetActive(false);
		}

		ApplyMovementKeys(spawnedVehicle, EnemyBehaviourPrefab);

		if (SpawningScript == "spawn_convoy")
		{
			ApplyMovementKeys(spawnedVehicle, EnemyBehaviourPrefab);

			// The i < EnemyCount check means EnemyCount - 1 followers are spawned, each 0.2 s
			// later and with a front/back gap of -0.2 per step.
			for (int i = 1; i <= EnemyCount; i++)
			{
				if (i < EnemyCount)
				{
					StartCoroutine(SpawnDelayed(0.2f * i, EnemyBehaviourPrefab, -0.2f * i, playerVel));
				}
			}
		}

		// Applied to the vehicle returned here only; followers spawned by SpawnDelayed keep their
		// own thresholds.
		if (ModifyRemoveThresholds)
		{
			AIBase aibase = spawnedVehicle.GetComponent<AIBase>();
			if (aibase != null)
			{
				aibase.RemoveThresholdBack = RemoveThresholds.x;
				aibase.RemoveThresholdFront = RemoveThresholds.y;
			}
		}
	}

	private GameObject SpawnVehicle(float playerVel)
	{
		var coordinates = Sectormap.instance.WorldToSectormap(transform.position, false);
		var sFrontBack         = Sectormap.instance.GetScreenRelativeFrontBack(coordinates.y);
		// Places the spawn 1.2 screen-relative units past the value for this marker's y when in
		// front, or 0.5 back when behind, and then converts that back to an absolute sectormap y.
		float offsetScreenrelative = FrontBack == FrontBackEnum.front ? 1.2f : -.5f;
		sFrontBack += offsetScreenrelative;
		var aFrontBack         = Sectormap.instance.GetAbsoluteFrontBack(sFrontBack);

		Vector3 spawnLoc;
		// Keeps this marker's lateral x and swaps in the offset front/back position.
		var sPos = new Vector2(coordinates.x, aFrontBack);
		var frwrd = Sectormap.instance.TrackDirectionAtPosition(sPos);

		if (SpawnAtObject == null)
		{
			// The sectormap position gives the ground point and this marker's own height is added
			// on top.
			spawnLoc = Sectormap.instance.SectormapToWorld(sPos)
					   + Vector3.up * transform.position.y;
		}
		else
		{
			spawnLoc = SpawnAtObject.position + Vector3.up * 0.5f;
		}

		if (EnemyPrefab == null)
		{
			Debug.LogError("Resource vehicles/" + EnemyType + " not found!");
			return null;
		}

		GameObject instance = null;
		if (PooledVehicle)
		{
			instance = ObjectPoolExtensions.Spawn(EnemyPrefab, spawnLoc, Quaternion.identity);
		}
		else
		{
			instance = Instantiate(EnemyPrefab, spawnLoc, Quaternion.identity) as GameObject;
		}

		if (SpawnAtObject == null)
		{
			instance.transform.LookAt(spawnLoc + frwrd, Vector3.up);

			var rb = instance.GetComponent<Rigidbody>();
			if (rb != null)
			{
				// Sets the world velocity along the vehicle's new forward direction, which was
				// just aligned with the track.
				rb.velocity = instance.transform.TransformDirection(Vector3.forward * playerVel);
			}
		}
		else
		{
			GameObject triggerObj = SpawnAtObject.gameObject;
			if (TriggeredObject != null)
			{
				triggerObj = TriggeredObject;
			}

			// Sector x above 0.5 picks "OpenRight", otherwise "OpenLeft"; DontRequireReceiver
			// means a target without such a method is skipped without an error.
			if (Sectormap.instance.WorldToSectormap(SpawnAtObject.position, false).x > .5f)
			{
				triggerObj.SendMessage("OpenRight", SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				triggerObj.SendMessage("OpenLeft", SendMessageOptions.DontRequireReceiver);
			}

			if (AssumeSpawnTransformOrientaion)
			{
				instance.transform.rotation = SpawnAtObject.transform.rotation;
			}
			else
			{
				// Faces the vehicle along the track direction blended 40% toward the spawn
				// object's right axis.
				instance.transform.LookAt(spawnLoc + Vector3.Lerp(frwrd, SpawnAtObject.transform.right, .4f), Vector3.up);
			}

			var rb = instance.GetComponent<Rigidbody>();
			if (rb != null)
			{
				// VelocityChange adds 25 units forward and 15 up, regardless of the Rigidbody's
				// mass.
				rb.AddForce(instance.transform.forward * 25f + Vector3.up * 15f, ForceMode.VelocityChange);
			}
		}

		var damageable = instance.GetComponent<Damageable>();
		if (damageable != null)
		{
			damageable.EndlessDifficultyFactor = EndlessDifficultyFactor;
		}

		// there is no common base class with common gold factor field :(
		var pursuer = instance.GetComponent<AIBase>();
		if (pursuer != null)
		{
			pursuer.GoldFactor = GoldFactor;
			pursuer.ForntBackOffsetScreenRelative = FrontBackOffsetScreenrelative;
		}

		var truck = instance.GetComponent<GoldTruck>();
		if (truck != null)
		{
			truck.GoldFactor = GoldFactor;
		}

		var coins = instance.GetComponent<CollectableDropper>();
		if (coins != null && LevelInfo.Instance != null)
		{
			int extra = LevelInfo.Instance.GetExtraCoins(coins);
			coins.AdjustCoinCount(extra);
		}

		if (GameConsole.instance != null)
		{
			if (GameConsole.instance.CONF_ShowSectorCoordinates)
			{
				GameConsole.instance.CreateEntityInfo(instance.transform);
			}

			if (GameConsole.instance.CONF_ShowAiKeys)
			{
				GameConsole.instance.CreateAIKeyInfo(instance.transform);
			}
		}

		// DEV: Handle NPC Debug Monitor
		if (NPCSpawnMonitor.instance != null && NPCSpawnMonitor.instance.gameObject.activeSelf)
		{
			NPCSpawnMonitor.instance.RegisterNPCSpawn(instance);
		}

		TrySpawnWithRepairEffect(instance.transform);

		m_OnSpawnEvent(instance);

		return instance;
	}

	void TrySpawnWithRepairEffect(Transform vehicle)
	{
		// Matched on the prefab name in lower case, so any capitalisation of these three names
		// qualifies.
		bool isHostileVehicle = EnemyPrefab.name.ToLower().Contains("hornet") ||
								EnemyPrefab.name.ToLower().Contains("racingtub") ||
								EnemyPrefab.name.ToLower().Contains("kettlerider");
		if (isHostileVehicle)
		{
			if (LevelInfo.Instance.RepairEffect != null &&
				RepairEffect.RepairEffectAvailable)
			{
				GameObject repairEffect = ObjectPoolExtensions.Spawn(
					LevelInfo.Instance.RepairEffect, vehicle);

				RepairEffect effect = repairEffect.GetComponent<RepairEffect>();
				if (effect != null)
				{
					effect.Init();
				}

				// Static flag: after one hostile spawn uses the effect, no other marker spawns one
				// until something sets the flag back to true.
				RepairEffect.RepairEffectAvailable = false;
			}
		}
	}

	void ApplyMovementKeys(GameObject vehicle, GameObject behaviourPrefab, float gap = 0.0f)
	{
		if (behaviourPrefab == null)
		{
			return;
		}

		var spwndAMK = vehicle.GetComponent<AIMovementKeys>();
		if (spwndAMK != null)
		{
			// Creates a temporary instance of the behaviour prefab only to read its
			// AIMovementKeys, and destroys it at the end of this method.
			GameObject tempBehaviourObj = Instantiate(behaviourPrefab);
			var newAMK = tempBehaviourObj.GetComponent<AIMovementKeys>();

			spwndAMK.FrontBackOverTime = newAMK.FrontBackOverTime;
			spwndAMK.LeftRightOverTime = newAMK.LeftRightOverTime;
			spwndAMK.ShootingOverTime = newAMK.ShootingOverTime;
			spwndAMK.LeftRightClamp = newAMK.LeftRightClamp;
			// The lead vehicle gets a gap of 0, and convoy followers get the negative gap passed
			// in by SpawnDelayed.
			spwndAMK.FrontBackOffset = gap;

			if (newAMK.animationTriggerPoints != null)
			{
				// Copies into a new array, so the vehicle does not share the temporary object's
				// array; a null source array becomes an empty array.
				spwndAMK.animationTriggerPoints = new AIMovementKeys.AnimationTriggerPoint[newAMK.animationTriggerPoints.Length];

				for (int i = 0; i < spwndAMK.animationTriggerPoints.Length; i++)
				{
					spwndAMK.animationTriggerPoints[i] = newAMK.animationTriggerPoints[i];
				}
			}
			else
			{
				spwndAMK.animationTriggerPoints = new AIMovementKeys.AnimationTriggerPoint[0];
			}

			Destroy(tempBehaviourObj);
		}
	}

	IEnumerator SpawnDelayed(float delay, GameObject behaviourPrefab, float gap, float playerVel)
	{
		yield return new WaitForSeconds(delay);
		GameObject instance = SpawnVehicle(playerVel);
		if (instance != null)
		{
			ApplyMovementKeys(instance, behaviourPrefab, gap);
		}
		yield return null;
	}

	private IEnumerator DeactivateDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		yield return null;
		// The extra frame gives the last follower's wait of the same length a chance to resume
		// before the object is deactivated.
		gameObject.SetActive(false);
	}

	void DisableCollider()
	{
		// Only the first Collider on this object is disabled.
		Collider mCollider = GetComponent<Collider>();
		if (mCollider != null)
		{
			mCollider.enabled = false;
		}
	}
}
