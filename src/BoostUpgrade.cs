/*
 * A boost ability that drives the parent VehicleControler: on Start it hands the controller its
 * modifiers, Use and Release switch the boost on and off and lock or unlock it, and Cooldown and
 * EnoughPressureToStart report its state. Each frame it watches the controller's boosting flag and
 * switches particle emission only when that flag changes.
 */
using UnityEngine;

public class BoostUpgrade : MonoBehaviour, ICooldown {

    private VehicleControler mVehicleControler;
    public ParticleSystem[] Particles;
    private ParticleSystem.EmissionModule[] BoostParticlesEM;
    private bool mPreviousBoostState = false;

    public float boostRefillFactorModfier = 1;
    public float pressureConsumeModfier = 1;
    public float boostTimeModfier = 1;
    public float initialForceAtBoostActivation = 300f;
    public float pencentageOfBoostTimeConsumedAtBoostActivation = 0.25f;
    public float pressureConsumptionAtBoostActivation = 30;
    public int numberOfFramesToApplyExtraBoost = 5;

    private void OnEnable()
    {
        // Emission modules are cached once per enable; setting enabled on a stored module still
        // reaches its particle system, because the module acts as a handle to that system.
        BoostParticlesEM = new ParticleSystem.EmissionModule[Particles.Length];
        for (int i = 0; i < Particles.Length; i++)
        {
            BoostParticlesEM[i] = Particles[i].emission;
        }
    }

    private void Update()
    {
        // Start runs before the first Update, so mVehicleControler is set by the time it is read
        // here.
        bool currentBoostState = mVehicleControler.IsBoosting;
        if (mPreviousBoostState != currentBoostState)
        {
            SetParticleEmission(currentBoostState);
        }
        mPreviousBoostState = currentBoostState;
    }

    public void Use()
    {
        mVehicleControler.EnableBoost(true);
        mVehicleControler.LockBoost(true);
    }

    public void Release()
    {
        mVehicleControler.DisableBoost();
        mVehicleControler.LockBoost(false);
    }

    public float Cooldown()
    {
        if (mVehicleControler != null)
        {
            // Reports the used share of boost time: with 2 of 4 seconds left this gives 0.5.
            // Before a controller is found it returns 0.
            return 1 - mVehicleControler.BoostTime / mVehicleControler.MaxBoostTime;
        }
        return 0;
    }

    public bool EnoughPressureToStart()
    {
        if (mVehicleControler && mVehicleControler.Info)
        {
            float RequiredPressure = pressureConsumptionAtBoostActivation;
            // Required pressure is the activation cost plus the drain over the extra-boost frames;
            // with cost 30, 5 frames, a fixed step of 0.02 and a drain of 100, that is 30 + 10 =
            // 40.
            RequiredPressure += numberOfFramesToApplyExtraBoost * Time.fixedDeltaTime * mVehicleControler.BoostPressureDrain;
            return mVehicleControler.Info.HasEnoughPressure(RequiredPressure);
        }
        return false;
    }

    void Start()
    {
        mVehicleControler = GetComponentInParent<VehicleControler>();
        mVehicleControler.SetBoostUpgrade(boostRefillFactorModfier, pressureConsumeModfier, boostTimeModfier, initialForceAtBoostActivation, pencentageOfBoostTimeConsumedAtBoostActivation, 
                                          pressureConsumptionAtBoostActivation, numberOfFramesToApplyExtraBoost);
    }

    void SetParticleEmission(bool enabled)
    {
        for (int i = 0; i < BoostParticlesEM.Length; i++)
        {
            BoostParticlesEM[i].enabled = enabled;
        }
    }
}
