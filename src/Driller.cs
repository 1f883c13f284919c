/*
 * Drives a drilling enemy with an endless coroutine. When a player ahead of it on the map is
 * within 45 units, it aims, waits AttackDelay, boosts with its drill active for BoostTime, and
 * then stops and rests for BoostCooldown. Otherwise it checks again each frame.
 */
using UnityEngine;
using System.Collections;

public class Driller : MonoBehaviour {

    VehicleControler mVc;
    AIMovementKeys AIkeys;
    public float AttackDelay;
    public float BoostTime;
    public float BoostCooldown;
    DrillerDamageArea Ram;
    Transform mTarget;
    
	// Use this for initialization
	void Start () {
        mVc = gameObject.GetComponent<VehicleControler>();
        AIkeys = gameObject.GetComponent<AIMovementKeys>();
        // The damage area is found even if it is inactive, so it must exist as a child.
        Ram = gameObject.GetComponentInChildrenWithInactive<DrillerDamageArea>();
        StartCoroutine(UpdateSequence());
    }

    IEnumerator UpdateSequence()
    {
        while (true)
        {
            PickTarget();
            if (mTarget != null && Vector3.Distance(transform.position, mTarget.position) < 45)
            {
                AIkeys.AimAtPlayer = true;
                yield return new WaitForSeconds(AttackDelay);
                mVc.EnableBoost(false);
                Ram.DrillActive = true;
                yield return new WaitForSeconds(BoostTime);
                // Boost, aiming and drill are turned off together so the drill is only dangerous
                // while boosting.
                mVc.DisableBoost();
                AIkeys.AimAtPlayer = false;
                Ram.DrillActive = false;
                yield return new WaitForSeconds(BoostCooldown);
            } else {
                yield return null;
            }
        }
    }

    void PickTarget()
    {
        mTarget = null;
        PlayerInformation player = PlayerInformation.GetNearestPlayer(transform.position, false);
        if (player != null)
        {
            Vector2 mapPos = Sectormap.instance.WorldToSectormap(transform.position, false);
            // Only a player with a greater map y than the driller counts as a target. If the
            // nearest player is not ahead, the other player is used if they are ahead, and
            // otherwise there is no target.
            if (mapPos.y >= player.MapCoord.y)
            {
                //nearest player is not in front, maybe the other one is
                if (player.OtherPlayer != null && mapPos.y < player.OtherPlayer.MapCoord.y)
                {
                    player = player.OtherPlayer;
                } else
                {
                    player = null;
                }
            }
            if(player != null)
            {
                mTarget = player.transform;
                AIkeys.TargetPlayer = player;
            }
        }
    }
}
