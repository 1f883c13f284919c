public static class BottomSlotItemManager
{
    /// <summary>
    /// Bottom slot items by their index in WeaponDatabase.BottomSlot, as saves store them
    /// (AchievementManager reads 2 as mines and 4 as pressure tanks).
    /// </summary>
    public enum Slots
    {
        RamSides = 0,
        Blades = 1,
        Mines = 2,
        AirIntake = 3,
        PressureTanks = 4,
        Plow = 5
    }
}
