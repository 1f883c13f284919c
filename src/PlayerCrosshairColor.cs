/*
 * For player id 1, swaps this object's Projector material to the database's blue crosshair; other
 * ids keep the existing material.
 */
using UnityEngine;

public class PlayerCrosshairColor : IPlayerDiff {

    public override void SetPlayer(int playerId) {
        Projector crosshair = GetComponent<Projector>();
        if (crosshair != null && PlayerSpawn.sWeaponDB != null && playerId == 1) {
            crosshair.material = PlayerSpawn.sWeaponDB.BlueCrosshair;
        }
    }
}
