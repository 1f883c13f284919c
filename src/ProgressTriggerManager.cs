/*
 * Holds spawn points and progress triggers in two lists sorted by LevelProgress. Each frame it
 * fires and removes every entry whose progress lies below the players' average front-back
 * progress, so each entry fires at most once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Triggers enemy spawns and arbitrary events based on players' progress in a level. Keeps track of player progress with Sectormaps.
/// </summary>
public class ProgressTriggerManager : GenericSingletonBehaviour<ProgressTriggerManager>
{
    private List<NPCSpawn> SpawnPoints = new List<NPCSpawn>();
    private List<ProgressTrigger>  ProgressTriggers = new List<ProgressTrigger>();

    public override string GetName()
    {
        return "ProgressTriggerManager";
    }

    public void AddSpawnPoint(NPCSpawn spawnpoint)
    {
        // Inserts before the first entry with equal or greater progress: adding a 5 to 2, 5, 8
        // gives 2, new 5, old 5, 8.
        int idx = 0;
        while(idx < SpawnPoints.Count && SpawnPoints[idx].LevelProgress < spawnpoint.LevelProgress)
        {
            ++idx;
        }
        SpawnPoints.Insert(idx, spawnpoint);
    }

    public void AddProgressTrigger(ProgressTrigger trigger)
    {
        int idx = 0;
        while (idx < ProgressTriggers.Count && ProgressTriggers[idx].LevelProgress < trigger.LevelProgress)
        {
            ++idx;
        }
        ProgressTriggers.Insert(idx, trigger);
    }

    void Update()
    {
        float avgProgress = PlayerInformation.AveragePlayerFrontBack;
        // The loop can fire several entries in one frame when progress jumps past them.
        while (SpawnPoints.Count > 0 && avgProgress > SpawnPoints[0].LevelProgress)
        {
            float avgVel = PlayerInformation.AveragePlayerVelocity;
            // A destroyed spawn point is skipped but still removed, so it does not block the
            // entries after it.
            if(SpawnPoints[0] != null)
            {
                SpawnPoints[0].TriggerSpawn(avgVel);
            }
            SpawnPoints.RemoveAt(0);
        }

        while (ProgressTriggers.Count > 0 && avgProgress > ProgressTriggers[0].LevelProgress)
        {
            ProgressTriggers[0].ProgressReached();
            ProgressTriggers.RemoveAt(0);
        }
    }
}
