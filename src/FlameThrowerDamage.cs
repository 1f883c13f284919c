/*
 * Tracks heat from each player on a Damageable and kills it once total heat exceeds its health.
 * IncreaseHeat adds heat and pauses cooling for 0.3 seconds, and Update tints FlashEffect by heat
 * relative to health and bleeds heat off. The heat-to-colour coefficient is refreshed from health
 * on each damage event.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Events;

public class FlameThrowerDamage : MonoBehaviour
{
    //telegraph accumulated heat via object color
    public Color HeatColor = new Color(1.8f, 1.0f, 0.0f);
    public float CooldownFactor = 0.5f;


	private Damageable mVehicleDamageable;

    /// <summary>
    /// Heat 30 at health 60 gives 1.5; heat at or above health caps it at 2.
    /// </summary>
    public float additionalDamageFactor { get { return 1 + Mathf.Clamp((mCurrentHeatByPlayer[0] + mCurrentHeatByPlayer[1]) / mVehicleDamageable.Health, 0, 1); } }
    public float TotalHeat { get { return mCurrentHeatByPlayer[0] + mCurrentHeatByPlayer[1]; } }

    private float[] mCurrentHeatByPlayer = new float[2];
    private float mHeatCapacityCoefficient;
    private float mCooldownBlock;
    private FlashEffect mFlashEffect;

    void Start()
    {
        mVehicleDamageable = GetComponent<Damageable>();

        mHeatCapacityCoefficient = 1 / mVehicleDamageable.Health;

		mFlashEffect = GetComponent<FlashEffect>();

        mVehicleDamageable.mOnDamage.AddListener(UpdateHeatCapacityCoefficient);
    }

    private void UpdateHeatCapacityCoefficient(float damage) { mHeatCapacityCoefficient = 1/mVehicleDamageable.Health; }

    void OnDisable() { Destroy(this); }

    void Destroy() { mVehicleDamageable.mOnDamage.RemoveListener(UpdateHeatCapacityCoefficient); }

    void Update()
    {
        if (mFlashEffect != null)
		{
            mFlashEffect.BaseColor = Color.Lerp(Color.black, HeatColor, TotalHeat * mHeatCapacityCoefficient);
        }            

        if (TotalHeat > 0)
        {
            if (mCooldownBlock <= 0)
			{
                // Cooling scales with current health: at health 100 and CooldownFactor 0.5 it
                // removes 50 heat per second, split evenly when both players have heat.
                float cooldown = Time.deltaTime * CooldownFactor * mVehicleDamageable.Health;

                if (mCurrentHeatByPlayer[0] > 0 && mCurrentHeatByPlayer[1] > 0)
				{
                    mCurrentHeatByPlayer[0] -= cooldown * 0.5f;
                    mCurrentHeatByPlayer[1] -= cooldown * 0.5f;
                }
                else if (mCurrentHeatByPlayer[0] > 0)
				{
                    mCurrentHeatByPlayer[0] -= cooldown;
                }
                else if (mCurrentHeatByPlayer[1] > 0)
				{
                    mCurrentHeatByPlayer[1] -= cooldown;
                }
            }
            else
			{
                mCooldownBlock -= Time.deltaTime;
            }
        }
        else
		{
            // At zero or below both entries reset, clearing negatives left when cooling
            // overshoots.
            mCurrentHeatByPlayer[0] = 0;
            mCurrentHeatByPlayer[1] = 0;
        }
    }

    //heat source could be flamethrower shot or also stone falling from ceiling
    public void IncreaseHeat(float amount, Damageable.DamageType inflictedByPlayer)
	{
        int playerID = 0;

        // Every damage type except playerTwo is booked as player one.
        if (inflictedByPlayer == Damageable.DamageType.playerTwo)
		{
            playerID = 1;
        }

        mCurrentHeatByPlayer[playerID] += amount;
        mCooldownBlock = 0.3f;

        if (TotalHeat > mVehicleDamageable.Health)
		{
            // Deals one more than the current health, credited to the player whose heat tipped the
            // total.
            mVehicleDamageable.Damage(mVehicleDamageable.Health + 1, inflictedByPlayer, false, false, false, true);
        }
    }

    public void SetDamageable(Damageable dmg)
	{
        mVehicleDamageable = dmg;
    }
}
