public static class TopSlotItemManager
{
    /// <summary>
    /// Top slot items by their index in WeaponDatabase.TopSlot, as saves store them
    /// (AchievementManager reads 3 as armor and 4 as pressure tanks).
    /// </summary>
    public enum Slots
    {
        GliderWings = 0,
        Shield = 1,
        Magnet = 2,
        Armor = 3,
        PressureTanks = 4,
        BulletTime = 5,
        Hangar = 6
    }
}
