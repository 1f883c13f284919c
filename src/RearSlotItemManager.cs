public static class RearSlotItemManager
{
    /// <summary>
    /// Rear slot items by their index in WeaponDatabase.RearSlot, as saves store them
    /// (AchievementManager reads 1 as mines, 3 as armor, 4 as pressure tanks, 5 as the tesla coil).
    /// </summary>
    public enum Slots
    {
        EngineBoost = 0,
        RearMines = 1,
        RepairKit = 2,
        Armor = 3,
        PressureTanks = 4,
        TeslaCoil = 5
    }
}
