public static class GameParameters
{
    /// <summary>
    /// World-map level indices with level-specific behaviour.
    /// </summary>
    public enum WorldMapLevels
    {
        // The tesla gun's idle arcs lean forward on this level. Level 21 is the one level the code
        // treats as looking ahead only (vehicles and explosives behind the players are dropped there).
        JacobsLevel = 21
    }
}
