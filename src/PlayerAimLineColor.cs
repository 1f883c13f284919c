/*
 * Colors this object's LineRenderer by player: id 1 gets blue, and any other id gets red.
 */
using UnityEngine;

public class PlayerAimLineColor : IPlayerDiff {

    public override void SetPlayer(int playerId) {
        LineRenderer line = GetComponent<LineRenderer>();
        if (line != null) {
            Color col = new Color(1, 0, 0);
            if (playerId == 1) {
                col = new Color(0.1f, 0.2f, 1);
            }
            line.SetColors(col, col);
        }
    }
}
