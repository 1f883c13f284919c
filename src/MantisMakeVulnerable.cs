/*
 * Once a collider belonging to a player enters this trigger, both locks become damageable and this
 * object is destroyed, so the trigger acts only once.
 */
using UnityEngine;

public class MantisMakeVulnerable : MonoBehaviour
{
    public Damageable lock1;
    public Damageable lock2;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponentInParent<PlayerInformation>() != null)
        {
            lock1.SetInvincible(false);
            lock2.SetInvincible(false);

            Destroy(gameObject);
        }
    }
}
