/*
 * For player id 1, replaces the FlashEffect invulnerability gradient with InvulGradientBlue; other
 * ids keep the existing one.
 */
using UnityEngine;

public class PlayerFlashComponent : IPlayerDiff
{
    public Gradient InvulGradientBlue;

    public override void SetPlayer(int playerId) {
        FlashEffect flasher = GetComponent<FlashEffect>();
        if (flasher != null) {
            if(playerId == 1) { 
                flasher.InvulGradient = InvulGradientBlue;
            }
        }
    }
}
