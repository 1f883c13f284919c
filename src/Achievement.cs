public static class Achievement
{
    /// <summary>
    /// Level numbers for AchievementManager.OnLevelCompleted that are not read from LevelInfo.
    /// </summary>
    public static class Type
    {
        // The credits cutscene follows the final boss, world-map level 32 (AchievementManager's
        // last progress achievements).
        public const int TitancountCutscene = 32;
    }
}
