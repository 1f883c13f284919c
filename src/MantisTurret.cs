/*
 * Checks each frame whether the frontmost player is within MaxShootingDistance and exposes the
 * result as InRange. When ShootAutomatic is set, it passes that flag to every gun's Shoot. The
 * public methods let other code start or stop firing for all guns or for Guns[0] or Guns[1] alone.
 * They also switch VehicleGun entries between a six-bullet, 90-degree fan and a single shot.
 */
using UnityEngine;

public class MantisTurret : MonoBehaviour
{
    public float MaxShootingDistance;

    public bool ShootAutomatic;

    public IAbstractGun[] Guns;

    private bool mInRange;

    public bool InRange { get { return mInRange; } }
    // Update is called once per frame
    void Update()
    {
        PlayerInformation playerInfo = PlayerInformation.GetFrontmostPlayer(true);

        // With no player found, the world origin is used, so the range test then measures distance
        // to the origin.
        Vector3 playerPos = playerInfo != null ? playerInfo.transform.position : Vector3.zero;
        float dist = Vector3.Distance(playerPos, transform.position);

        // The range is inclusive: a distance exactly equal to MaxShootingDistance counts as in
        // range.
        if (dist <= MaxShootingDistance)
            mInRange = true;
        else
            mInRange = false;

        if (ShootAutomatic)
        {
            foreach (IAbstractGun gun in Guns)
            {
                gun.Shoot(mInRange);
            }
        }
    }

    /// <summary>
    /// Firing starts only when in range, while Shoot_F stops every gun whatever the range.
    /// </summary>
    public void Shoot_T()
    {
        if (mInRange)
        {
            foreach (IAbstractGun gun in Guns)
            {
                gun.Shoot(true);
            }
        }
    }

    public void Shoot_F()
    {
        foreach (IAbstractGun gun in Guns)
        {
            gun.Shoot(false);
        }
    }

    /// <summary>
    /// Guns[0] is treated as left and Guns[1] as right, so these methods need at least two entries.
    /// </summary>
    public void Shoot_T_Left()
    {
        if (mInRange)
            Guns[0].Shoot(true);
    }

    /// <summary>
    /// Unlike Shoot_F, the single-gun stop methods do nothing when out of range, so the gun keeps
    /// its last state.
    /// </summary>
    public void Shoot_F_Left()
    {
        if (mInRange)
            Guns[0].Shoot(false);
    }

    public void Shoot_T_Right()
    {
        if (mInRange)
            Guns[1].Shoot(true);
    }

    public void Shoot_F_Right()
    {
        if (mInRange)
            Guns[1].Shoot(false);
    }

    public void SetToSpreadShot()
    {
        foreach (IAbstractGun gun in Guns)
        {
            // Only VehicleGun entries have spread settings; other IAbstractGun entries are left
            // unchanged.
            if (gun is VehicleGun)
            {
                (gun as VehicleGun).BulletPerShot = 6;
                (gun as VehicleGun).FanAngle = 90;
            }
        }
    }

    public void SetToSingleShot()
    {
        foreach (IAbstractGun gun in Guns)
        {
            if (gun is VehicleGun)
            {
                (gun as VehicleGun).BulletPerShot = 1;
                (gun as VehicleGun).FanAngle = 0;
            }
        }
    }

    public void SetToSpreadShot_Left()
    {
        if (Guns[0] is VehicleGun)
        {
            (Guns[0] as VehicleGun).BulletPerShot = 6;
            (Guns[0] as VehicleGun).FanAngle = 90;
        }
    }

    public void SetToSpreadShot_Right()
    {
        if (Guns[1] is VehicleGun)
        {
            (Guns[1] as VehicleGun).BulletPerShot = 6;
            (Guns[1] as VehicleGun).FanAngle = 90;
        }
    }

    public void SetToSingleShot_Left()
    {
        if (Guns[0] is VehicleGun)
        {
            (Guns[0] as VehicleGun).BulletPerShot = 1;
            (Guns[0] as VehicleGun).FanAngle = 0;
        }
    }

    public void SetToSingleShot_Right()
    {
        if (Guns[1] is VehicleGun)
        {
            (Guns[1] as VehicleGun).BulletPerShot = 1;
            (Guns[1] as VehicleGun).FanAngle = 0;
        }
    }
}
