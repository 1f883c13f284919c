using System;
using UnityEngine;

/// <summary>
/// A spawnable enemy info data
/// </summary>
[Serializable]
public struct SpawnableEnemy
{
    public NPCSpawn SpawnPrefab;
    /// <summary>
    /// Weight relative to other entries, not a probability summing to one.
    /// </summary>
    public float RelativeSpawnProbability;
    public int MinLevel;
    public int MaxLevel;
}
