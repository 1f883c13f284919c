public static class FrontSlotItemManager
{
    /// <summary>
    /// Front slot items by their index in WeaponDatabase.FrontSlot, as saves store them.
    /// </summary>
    public enum Slots
    {
        Ram = 0,
        Blade = 1,
        FrontMountedGrappleHook = 2,
        DrainerHook = 3,
        FrontMountedCollector = 4,
        AirIntake = 5,
        StickyBomb = 6
    }
}
