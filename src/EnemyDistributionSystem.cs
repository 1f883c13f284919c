/*
 * Places enemy spawn prefabs along the sectormap path for one level and tracks player progress to
 * unlock repair effects. SpawnCompleteLevel clears the previous spawns and derives a per-level
 * random generator from the seeded one. It then runs SpawnFromSpawnlist twice, once for normal and
 * once for large enemies. Each run weights its enemy list by level range and steps along the path,
 * placing one instance per step and keeping it in currentLevelSpawns so it can be destroyed later.
 * Update separately walks the HealthEnemySpwanPercentages thresholds in order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EnemyDistributionSystem : MonoBehaviour
{
	public SpawnableEnemy[] SpawnableNormalEnemies;
	public SpawnableEnemy[] SpawnableLargeEnemies;
	
	/// <summary>
	/// Progress thresholds compared with PlayerInformation.AveragePlayerFrontBack. Update only
	/// checks the next unconsumed entry, so an entry is reached only after every earlier one has
	/// been passed.
	/// </summary>
	public float[] HealthEnemySpwanPercentages;
	/// <summary>
	/// Index of the next threshold to check; SpawnCompleteLevel resets it to 0.
	/// </summary>
	private int NumberOfHealthEnemysSpawned = 0;
	
	/// <summary>
	/// Every instance spawned for the current level, destroyed and emptied by
	/// DestroyAllSpawnPoints.
	/// </summary>
	private List<NPCSpawn> currentLevelSpawns = new List<NPCSpawn>();
	
	private Sectormap sectormap;
	
	/// <summary>
	/// Any value of 0 or more replaces the level passed to SpawnCompleteLevel and makes Start spawn
	/// that level itself; a negative value turns both off.
	/// </summary>
	public int TESTLevel = 1;
	/// <summary>
	/// Spacings are in meters and are converted to path units with sectormap.MeterToPathUnitFactor.
	/// </summary>
	public float SpawnNormalEveryXMeters = 10;
	public float SpawnLargeEveryXMeters = 100;
	
	public int StartRampUpDifficultyLevel = 20;
	public int EndRampUpDifficultyLevel = 60;
	public float EndDifficultyFactor = 0.25f;
	
	/// <summary>
	/// Created from RandomSeed in Start. SpawnCompleteLevel draws one seed from it per call, so the
	/// same RandomSeed and the same order of calls give the same levels.
	/// </summary>
	System.Random randomizer;
	public int RandomSeed = 111;
	
	public void SpawnCompleteLevel(int level)
	{
		if (TESTLevel >=0)
			level = TESTLevel; 
		
		DestroyAllSpawnPoints();
		
		// wichtig falls mehrere Levels geladen werden, da die Instanz ohne die Buggys nicht gekillt wird (weil DDOL)
		
		NumberOfHealthEnemysSpawned=0;
		
		// randomization is not reproducable because of the onlick... pause, added to resolve this
		
		System.Random currentRandomizer = new System.Random(randomizer.Next());
		
		
		// Normal enemies start 100 m into the path, and both lists stop 400 m before coordinate 1.
		// Example: with a factor of 0.001, normals span 0.1 to 0.6 and large ones 0.2 to 0.6.
		float generationBackStart = sectormap.MeterToPathUnitFactor * 100;
		float generationFrontStart = 1f - sectormap.MeterToPathUnitFactor * 400;

		// For normal enemies, 35% spawn behind, with a sideways spread of 0.4 around the center.
		SpawnFromSpawnlist(currentRandomizer, SpawnableNormalEnemies, level, sectormap.MeterToPathUnitFactor * SpawnNormalEveryXMeters, .35f, generationBackStart, generationFrontStart, .4f);
		
		generationBackStart = sectormap.MeterToPathUnitFactor * 200;
		// Large enemies are never behind (probability 0) and always sit at leftRight 0.5, because
		// their spread is 0.
		SpawnFromSpawnlist(currentRandomizer, SpawnableLargeEnemies, level, sectormap.MeterToPathUnitFactor * SpawnLargeEveryXMeters, 0, generationBackStart, generationFrontStart, 0f);
		
	}
	
	/// <summary>
	/// Builds a weighted selection over Spawns for currentLevel. It then walks from
	/// startSpawnFrontBack toward endSpawnFrontBack in steps of spawnEveryXFrontBack, instantiating
	/// one drawn prefab per step; the end value itself is excluded.
	/// </summary>
	private void SpawnFromSpawnlist(System.Random currentRandomizer, SpawnableEnemy[] Spawns, int currentLevel, float spawnEveryXFrontBack, float spawnFromBackProbability, float startSpawnFrontBack, float endSpawnFrontBack, float leftRightDistribution)
	{
		if (Spawns.Length == 0)
			return;
		
		// Random Objekt erstellen
		CarrotWeightedSelection randomEnemyObject = new CarrotWeightedSelection((uint)Spawns.Length);
		
		for (int i = 0; i < Spawns.Length; i++)
		{
			// Outside MinLevel..MaxLevel the weight is 0, so the enemy cannot be drawn.
			if (Spawns[i].MaxLevel < currentLevel || Spawns[i].MinLevel > currentLevel)
			{
				randomEnemyObject.setElemetWeight(i, 0);
				continue;
			}
			
			// In its first level an enemy gets half its RelativeSpawnProbability, e.g. 2 becomes
			// 1.
			if (Spawns[i].MinLevel == currentLevel)
			{
				randomEnemyObject.setElemetWeight(i, Spawns[i].RelativeSpawnProbability * .5f);
				continue;
			}
			
			randomEnemyObject.setElemetWeight(i, Spawns[i].RelativeSpawnProbability);
		}
		
		// If every weight is zero, a warning is logged and nothing is placed.
		if (randomEnemyObject.getTotalElementWeight() == 0)
		{
			Debug.LogWarning("EnemyDistributionSystem: no enemy in list for this level (" + currentLevel + ")!");
			return;
		}
		
		// Example with EndDifficultyFactor 0.25: a helper result of 0 gives factor 1, and a result
		// of 1 gives 1 - 0.75 × 1 = 0.25.
		float RampUpDifficultyFactor = 1.0f - (1.0f - EndDifficultyFactor) * CarrotHelper.faktorAusProzentualenAnteilen(StartRampUpDifficultyLevel, EndRampUpDifficultyLevel, currentLevel);
		
		// place normal enemies
		for (float i = startSpawnFrontBack; i < endSpawnFrontBack; i += spawnEveryXFrontBack)
		{
			// Each step takes all three random draws in a fixed order: enemy, side, front/back.
			// Both later draws happen even when the spread or probability is 0, so the sequence
			// from the seed stays aligned.
			int randomEnemyIndex = randomEnemyObject.getElement((float)currentRandomizer.NextDouble());
			NPCSpawn currentNPC = Instantiate(Spawns[randomEnemyIndex].SpawnPrefab);
			
			// compute spawn position
			float leftRight = 0.5f - leftRightDistribution + 2 * leftRightDistribution * (float)currentRandomizer.NextDouble();
			
			if (currentRandomizer.NextDouble() < spawnFromBackProbability)
				currentNPC.FrontBack = NPCSpawn.FrontBackEnum.behind;
			
			currentNPC.EndlessDifficultyFactor = RampUpDifficultyFactor;
			
			// spawn results
			float height = sectormap.GetHeightAtFrontBackCoordinate(i);
			Vector3 sectormapSpawnPoint = sectormap.SectormapToWorld(new Vector2(leftRight, i));
			
			currentNPC.transform.position = new Vector3(sectormapSpawnPoint.x, height, sectormapSpawnPoint.z);
			// Tracked so the next SpawnCompleteLevel or DestroyAllSpawnPoints removes it.
			currentLevelSpawns.Add(currentNPC);
		}
	}
	
	/// <summary>
	/// Disables the Shredder instance's component if one exists; nothing here turns it back on.
	/// </summary>
	public void PauseShredder()
	{
		if(Shredder.instance != null)
		{
			Shredder.instance.enabled = false;
		}
	}
	
		
	public void DestroyAllSpawnPoints()
	{
		for (int i = 0; i < currentLevelSpawns.Count; i++)
			Destroy(currentLevelSpawns[i].gameObject);
		
		currentLevelSpawns.Clear();
	}
	
	GameObject mShredderStartPoint;
	GameObject mShredderEndPoint;
	
	private void Awake()
	{
		// Cached here because every spawn reads it.
		sectormap = Sectormap.instance;
	}
	
	private IEnumerator Start()
	{
		// Must exist before SpawnCompleteLevel, which draws from it.
		randomizer = new System.Random(RandomSeed);
		
		// waiting for events
		yield return null;
		
		// After waiting one frame, the test level is spawned automatically.
		if (TESTLevel >= 0)
			SpawnCompleteLevel(TESTLevel);
	}
	
	void Update()
	{
		// Nothing is counted until a TrackFactory instance exists.
		if(!TrackFactory.Instance)
		{
			return;
		}
		
		
		if(NumberOfHealthEnemysSpawned >= HealthEnemySpwanPercentages.Length) //Health pickups are already spawned off all possible levels
		{
			return;
		}
		
		// At most one threshold is passed per frame; e.g. thresholds 0.3 and 0.6 with an average
		// of 0.7 take two frames.
		if (PlayerInformation.AveragePlayerFrontBack > HealthEnemySpwanPercentages[NumberOfHealthEnemysSpawned])
		{
			RepairEffect.RepairEffectAvailable = true;
			NumberOfHealthEnemysSpawned++;
		}
	}
}
