using UnityEngine;

/// <summary>
/// Base of a vehicle's input: which player (0 or 1) drives it.
/// </summary>
public abstract class PlayerInputAbs : MonoBehaviour
{
    /// <summary>
    /// 0 and 1 register as the static player-one and player-two inputs; other IDs are not
    /// registered.
    /// </summary>
    public int PlayerID;
}
