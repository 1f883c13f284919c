/*
 * Registers this intake with the PlayerInformation on its own object or a parent, filling the
 * first free of that player's two intake slots.
 */
using UnityEngine;

public class AirIntake : MonoBehaviour {

    [Tooltip("This factor will be added to the amount of pressure received from pills. E.g. RefillFactor = 0.3 --> 130% Pressure received from pills.")]
    public float RefillFactor = 0.1f;
    public float suckSpeedFactor = 0.01f;

    private void Start() {
        // Connect player with body part
        PlayerInformation player = GetComponentInParent<PlayerInformation>();
        // A third intake on the same player fills neither slot.
        if (player.airIntake == null)
            player.airIntake = this;
        else if (player.airIntake2 == null)
            player.airIntake2 = this;
    }    
}
