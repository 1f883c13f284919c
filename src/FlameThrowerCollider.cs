/*
 * Deals periodic damage to each Damageable inside a trigger volume: trigger enter and exit
 * maintain a target list, and a repeating invoke started on enable hits every listed target each
 * DamageTimeInterval seconds. Disabling clears the list and stops the timer. The two
 * Set…Properties methods reshape the volume by multiplying its scale.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlameThrowerCollider : MonoBehaviour
{
    public float DamagePerSecond;
    public float DamageTimeInterval;
    public bool SlowEffect;
    private List<Damageable> Targets = new List<Damageable>();

    private void OnDisable()
    {
        Targets.Clear();

        CancelInvoke();
        StopAllCoroutines();
    }

    private void OnEnable()
    {
        // The first tick fires immediately; each tick deals DamagePerSecond × DamageTimeInterval,
        // e.g. 40 × 0.25 = 10.
        InvokeRepeating("DistributeDamage", 0, DamageTimeInterval);
    }

    private void OnTriggerEnter(Collider other)
    {
        Damageable target = other.TryToGetComponent<Damageable>();

        if(target != null && Targets.Contains(target) == false)
        {
            Targets.Add(target);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        Damageable target = other.TryToGetComponent<Damageable>();

        if (target != null && Targets.Contains(target))
        {
            Targets.Remove(target);
        }
    }

    private void DistributeDamage()
    {
        foreach (Damageable target in Targets)
        {
            // Destroyed targets compare equal to null under Unity's overloaded ==, so they are
            // skipped but stay in the list.
            if (target == null)
            {
                continue;
            }

            // The damage type is unknown, and true goes in the slot Explosion fills with
            // countsAsMeeleDamage.
            target.Damage(DamagePerSecond * DamageTimeInterval, Damageable.DamageType.unknown, false, true);
            VehicleControler slow = target.gameObject.GetComponent<VehicleControler>();

            // Same slow stacking as Explosion: one new slow SurfaceMod per tick on a vehicle until
            // four exist.
            if (SlowEffect && target.gameObject.GetComponents<SurfaceMod>().Length < 4 && slow != null)
            {
                SurfaceMod mod = target.gameObject.AddComponent<SurfaceMod>();
                mod.Type = SurfaceMod.SurfaceType.slow;
                mod.DecayTime = SurfaceMod.s_Slow_DecayTime;
                slow.UpdateSurfaceMods();
            }
        }
    }

    public void SetRapiFireProperties(bool active)
    {
        // Each call multiplies the current scale, so calls must alternate true and false; the
        // false factors invert the true ones.
        Vector3 rapiFireScale = (active == false
            ? new Vector3(1.0f / 1.5f, 1.0f / 0.75f, 1)
            : new Vector3(1.5f, 0.75f, 1));

        transform.localScale = new Vector3(transform.localScale.x * rapiFireScale.x,
            transform.localScale.y * rapiFireScale.y,
            transform.localScale.z);
    }

    public void SetSplitFiteProperties(bool active)
    {
        // Triples the width on true and divides it by 3 on false, leaving y and z alone; e.g. x 2
        // becomes 6, then 2 again.
        Vector3 splitFireScale = (active == false
            ? new Vector3(1.0f / 3f, 1, 1)
            : new Vector3(3, 1, 1));

        transform.localScale = new Vector3(transform.localScale.x * splitFireScale.x,
            transform.localScale.y * splitFireScale.y,
            transform.localScale.z);
    }
}
