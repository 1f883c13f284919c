using UnityEngine;

/// <summary>
/// Different game modes to play
/// </summary>
public enum GameMode
{
    /// <summary>
    /// Selects campaign, free play or endless rules.
    /// </summary>
    Campaign,
    Freeplay,
    EndlessMode
}
