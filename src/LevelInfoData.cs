/*
 * Serializable per-level record: scene name plus float gold, enemy, checkpoint health and pressure
 * settings.
 */
using UnityEngine;
using System;

[Serializable]
public struct LevelInfoData
{
    public string SceneName;
    public float MaxGold;
    public float MaxEnemies;
    public float TruckGold;
    public float CheckpointGold;
    public float EnemyGold;
    public float CheckpointHealth;
    public float CheckpointPressure;
}
