/*
 * Moves this object from SourcePlayer to TargetPlayer over one second along an arc. It then adds
 * HealthAmount to the target's Damageable, subtracts the same amount from the source's
 * healthTransferQueue and plays the target's repair sound. If either transform is null, the object
 * does not advance.
 */
using UnityEngine;

public class HealthTransfer : MonoBehaviour
{

    public Transform SourcePlayer;
    public Transform TargetPlayer;

    float lerpFactor;

    public float HealthAmount;

    void Update()
    {
        if (SourcePlayer != null && TargetPlayer != null)
        {
            // lerpFactor counts seconds, so the flight takes about one second whatever the
            // distance.
            lerpFactor += Time.deltaTime;
            if (lerpFactor >= 1.0f)
            {
                // Destroy takes effect at the end of the frame, so the health handover below still
                // runs.
                Destroy(gameObject);
                Damageable dmg = TargetPlayer.GetComponent<Damageable>();
                if (dmg != null)
                {
                    dmg.Health += HealthAmount;
                    SourcePlayer.GetComponent <PlayerInformation>().healthTransferQueue -= HealthAmount;
                    VehicleControler vc = dmg.GetComponent<VehicleControler>();
                    if( vc != null && vc.vehiclePlayerSoundSystem != null){
                        vc.vehiclePlayerSoundSystem.PlayRepairReceivedSound();
                    }
                }
            }
            else
            {
                // The sine term adds height that peaks at 3 units at lerpFactor 0.5 and returns to
                // 0 at both ends.
                transform.position = new Vector3(Mathf.Lerp(SourcePlayer.transform.position.x, TargetPlayer.transform.position.x, lerpFactor),
                                                 Mathf.Lerp(SourcePlayer.transform.position.y, TargetPlayer.transform.position.y, lerpFactor) + Mathf.Sin(lerpFactor*Mathf.PI) * 3.0f,
                                                 Mathf.Lerp(SourcePlayer.transform.position.z, TargetPlayer.transform.position.z, lerpFactor));
            }
        }
    }

}
