/*
 * Editor-creatable asset that stores an array of per-level data entries.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "Data/LevelInfoDatabase", menuName = "PressureOverdrive/LevelInfoDatabase", order = 3)]
public class LevelInfoDatabase : ScriptableObject
{
    public LevelInfoData[] LevelInfos;
}
