/*
 * Exposes a TeslaGun as a cooldown ability that fires in secondary mode and reports remaining
 * cooldown and pressure availability.
 */
using UnityEngine;

[RequireComponent(typeof(TeslaGun))]
public class TeslaAsSecondary : MonoBehaviour, ICooldown 
{
    TeslaGun mTesla;

    void Awake()
    {
        mTesla = GetComponent<TeslaGun>();
    }

    public void Use()
    {
        mTesla.Shoot(false);
    }

    public float Cooldown()
    {

        if (mTesla.CooldownDoneTime < Time.time)
            return 0.0f;
        // Fraction of the cooldown left; 0.2 s remaining of 0.5 s gives 0.4.
        return (mTesla.CooldownDoneTime - Time.time) / mTesla.Cooldown;
    }

    public bool EnoughPressureToStart()
    {
        return mTesla && mTesla.PlayerInfo && mTesla.PlayerInfo.HasEnoughPressure(mTesla.ConsumePressure);
    }
}
