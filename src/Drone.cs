/*
 * Enables its child EnemyTurret's nearby-target shooting 1.5 seconds after Start, and explodes
 * once on touching an enemy-tagged collider, giving its owner to the spawned Explosion and
 * destroying itself.
 */
using UnityEngine;

public class Drone : MonoBehaviour
{
    public GameObject ExplosionPrefab;
    public Damageable.DamageType DroneOwner;
    /// <summary>
    /// Guards against a second explosion from another trigger before the deferred Destroy takes
    /// effect.
    /// </summary>
    private bool mExploded;

    void OnTriggerEnter(Collider other)
    {
        if(!mExploded && other.gameObject.CompareTag("enemy"))
        {
            mExploded = true;
            GameObject expl = Instantiate(ExplosionPrefab, transform.position, Quaternion.identity);
            Explosion exp = expl.GetComponent<Explosion>();
            exp.ExplosionOwner = DroneOwner;
            Destroy(gameObject);
        }
    }

    void Start()
    {
        Invoke("EnableGun", 1.5f);
    }

    public void EnableGun()
    {
        EnemyTurret turret = GetComponentInChildren<EnemyTurret>();
        if(turret != null)
        {
            turret.ShootWhenTargetNearby_AiOverride = true;
        }
    }

    public void DisableGun()
    {
        VehicleGun gun = GetComponentInChildren<VehicleGun>();
        if (gun != null)
        {
            gun.Shoot(false);
        }

        EnemyTurret turret = GetComponentInChildren<EnemyTurret>();
        if (turret != null)
        {
            turret.ShootWhenTargetNearby_AiOverride = false;
        }
    }

}
