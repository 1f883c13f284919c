/*
 * Runs the fortress phase of the mantis boss: a looping firing pattern over its modules, a health
 * count, grenade throwers and the death sequence. Awake picks the pattern list for the level's
 * difficulty. StartFortressPatterns starts a coroutine that steps through the ShootingState
 * entries in order, wrapping around, and tells each living module to refill, shoot or stop. Each
 * OnModuleDestroyed call lowers health from 5, turns on the grenadiers at a threshold that depends
 * on difficulty, and passes one fifteenth of damage to MantisMain. At zero health, MantisMain
 * advances to its next phase and the tumble and explosion sequence plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MantisFortressMain : MonoBehaviour
{
    [System.Serializable]
    public struct ShootingState
    {
        public float duration;
        public bool[] moduleShooting;
        public bool[] moduleRefill;
    }

    public MantisMain MantisMainObject;
    public Transform MantisTumblePivot;
    public Animator MantisTumble;
    public Animator MantisJaw;

    public GameObject ExplosionPrefab;
    public Transform[] ExplosionPositions;

    public MantisFortressModule[] Modules;
    /// <summary>
    /// Each non-null entry is cast to VehicleGun in Update.
    /// </summary>
    public IAbstractGun[] Grenadiers;

    public AudioSource DestroySound;

    public ShootingState[] FortressPatterns_easy;
    public ShootingState[] FortressPatterns_normal;
    public ShootingState[] FortressPatterns_hard;

    private ShootingState[] mCurrentPatterns;

    private VehicleDestroyAnimation destroyAnim;

    private int mHealth = 5;
    private int mCurrentState;
    private bool mActive;
    private bool mGrenadesAreThrown;

    private void Awake()
    {
        destroyAnim = GetComponent<VehicleDestroyAnimation>();
        switch (LevelInfo.Instance.Difficulty)
        {
            case LevelInfo.DifficultySetting.easy:
                mCurrentPatterns = FortressPatterns_easy;
                break;
            case LevelInfo.DifficultySetting.normal:
                mCurrentPatterns = FortressPatterns_normal;
                break;
            case LevelInfo.DifficultySetting.hard:
                mCurrentPatterns = FortressPatterns_hard;
                break;
        }
    }

    private void Update()
    {
        // Refreshed every frame, so any change in MantisMainObject.Speed reaches the grenadiers at
        // once.
        foreach (IAbstractGun g in Grenadiers)
        {
            if (g != null)
            {
                (g as VehicleGun).NoOwnerRigidbodyVelocity = new Vector3(0f, 0f, -MantisMainObject.Speed);
            }
        }
    }

    public void StartFortressPatterns()
    {
        // mActive prevents a second pattern coroutine from starting.
        if (!mActive)
        {
            mActive = true;
            StartCoroutine(PlayFortressPatterns_CR());
        }
    }

    public void OnModuleDestroyed()
    {
        mHealth--;

        // Grenades start only once: on easy after 3 modules are lost (health 2), on normal after
        // 2, and on hard after the first.
        if (!mGrenadesAreThrown)
        {
            switch (LevelInfo.Instance.Difficulty)
            {
                case LevelInfo.DifficultySetting.easy:
                    if (mHealth <= 2)
                    {
                        StartThrowingGrenades();
                    }
                    break;
                case LevelInfo.DifficultySetting.normal:
                    if (mHealth <= 3)
                    {
                        StartThrowingGrenades();
                    }
                    break;
                case LevelInfo.DifficultySetting.hard:
                    if (mHealth <= 4)
                    {
                        StartThrowingGrenades();
                    }
                    break;
            }
        }

        // Five modules at 1/15 each pass a total of 1/3 to ReceiveDamage.
        MantisMainObject.ReceiveDamage(1f / 15f);

        if (mHealth <= 0)
        {
            Die();
        }
    }

    private void StartThrowingGrenades()
    {
        mGrenadesAreThrown = true;

        foreach (IAbstractGun g in Grenadiers)
        {
            if (g != null)
            {
                g.Shoot(true);
            }
        }
    }

    private void Die()
    {
        MantisMainObject.NextPhase();
        StartCoroutine(DeathAnimation_CR());
    }

    private IEnumerator DeathAnimation_CR()
    {
        DestroySound.Play();

        // Detached from its parent while keeping its world pose, so the tumble plays independently
        // of the parent's movement.
        MantisTumblePivot.transform.SetParent(null, true);

        MantisTumble.SetTrigger("tumble");
        MantisTumble.gameObject.GetComponent<MantisTumble>().enabled = true;

        MantisJaw.SetTrigger("move");

        // Explosions spawn one at a time, 0.1 to 0.2 s apart, and the final Explode runs after the
        // last wait.
        foreach (Transform t in ExplosionPositions)
        {
            ExplosionPrefab.Spawn(t.position);
            yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
        }

        destroyAnim.Explode();

        yield return null;
    }

    private IEnumerator PlayFortressPatterns_CR()
    {
        while (mActive)
        {
            // mCurrentState persists across iterations and wraps back to 0 after the last pattern.
            ShootingState state = mCurrentPatterns[mCurrentState];

            bool skipState = true;

            // A state is skipped when no living module has either flag set, costing one frame
            // instead of its duration. This requires moduleRefill to be at least as long as
            // moduleShooting, and Modules to cover those indices.
            for (int i = 0; i < state.moduleShooting.Length; i++)
            {
                if (Modules[i] != null && !Modules[i].Dead)
                {
                    if (state.moduleRefill[i] || state.moduleShooting[i])
                    {
                        skipState = false;
                    }
                }
            }

            if (!skipState)
            {
                for (int i = 0; i < state.moduleShooting.Length; i++)
                {
                    if (Modules[i] != null && !Modules[i].Dead)
                    {
                        // Refill takes priority over shooting, and a living module with neither
                        // flag is told to stop firing.
                        if (state.moduleRefill[i])
                        {
                            Modules[i].RefillCanon(true);
                        }
                        else if (state.moduleShooting[i])
                        {
                            Modules[i].Shoot_T();
                        }
                        else
                        {
                            Modules[i].Shoot_F();
                        }
                    }
                }

                yield return new WaitForSeconds(state.duration);
            }
            else
            {
                yield return null;
            }

            ++mCurrentState;
            if (mCurrentState >= mCurrentPatterns.Length)
            {
                mCurrentState = 0;
            }
        }
    }
}
