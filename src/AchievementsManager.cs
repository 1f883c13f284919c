/*
 * Holds a serializable triggered flag and counter per achievement, plus an enum naming the
 * achievements.
 */
using System;

[Serializable]
public struct AchievementData
{
    public bool Triggered;
    public int Counter;
}

public enum AchievementTypes
{
    AlltimeKills,
    Ramalamadingdong,
    WallOfLove,
    DemolitionMaster,
    Untouchable,
    LetsFlyAKite,
    BFFs,
    SpaRodeo,
    MakeItCount,
    TheEndless20,
    UnderPressure,
    Hitman,
    MuffledUp,
    FullPressure,
    TeslasMemorial,
    SplosionBuggy,
    GottaCatchemAll,
    PopThePinata,
    FinishedLayingPipes,
    FinalDestination,
    PlanBalked,
    EasyNow,
    Respectable,
    TheHardWay,
    /// <summary>
    /// Follows the 24 named entries, so its value, 24, is their count.
    /// </summary>
    NumberOfAchievements,
}
