/*
 * Sits on a hit enemy and deals damage at fixed ticks for a set lifetime, then returns itself to
 * the pool. Enemies entering its trigger are tracked in mTargets. On each tick with an attached
 * target, it damages that target and, if chain lightning is on, spawns a jump effect to every
 * tracked enemy and damages each by a scaled amount. AttachToDamageable has to be called after
 * spawning, because ticks deal nothing without a target.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeslaCharge : MonoBehaviour
{

    public float TotalLifetime;
    public float DamagePerTick;
    public float TickDuration;
    public bool ChainLightningEnabled;
    public GameObject TeslaJumpPrefab;
    public float TeslaJumpDamageFactor;
    [HideInInspector] public Damageable.DamageType ChargeDamageType;

    private float mLifetime;
    private Damageable mTarget;
    private float mTickTime;
    private AudioSource mAudio;
    /// <summary>
    /// Enemies currently inside the trigger; entries are added once on enter and removed on exit.
    /// </summary>
    private List<Damageable> mTargets;

    void Awake()
    {
        mAudio = GetComponent<AudioSource>();
        mTargets = new List<Damageable>();
    }

    void OnEnable()
    {
        // Pooled reuse: timers, target and mTargets reset here.
        mTickTime = 0;
        mLifetime = 0;
        mTarget = null;
        mTargets.Clear();

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("enemy"))
        {
            var dmg = CarrotHelper.TryToGetComponent<Damageable>(other);
            if (dmg != null && !mTargets.Contains(dmg))
            {
                mTargets.Add(dmg);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("enemy"))
        {
            var dmg = CarrotHelper.TryToGetComponent<Damageable>(other);
            if (dmg != null && mTargets.Contains(dmg))
            {
                mTargets.Remove(dmg);
            }
        }
    }



    public void AttachToDamageable(Damageable target)
    {
        mTarget = target;
        // Parenting makes the charge follow the target, and TeslaGun.HitTarget counts these child
        // components to cap charges per enemy.
        transform.SetParent(target.transform);
        transform.localPosition = Vector3.zero;
    }

    void Update()
    {
        mLifetime += Time.deltaTime;
        // With TotalLifetime 3 and TickDuration 1, ticks land slightly after 1 s and 2 s and the
        // charge is recycled at 3 s; resetting the tick timer to zero drops each tick's overshoot.
        if (mLifetime >= TotalLifetime)
        {
            gameObject.Recycle();
        }
        else
        {
            mTickTime += Time.deltaTime;
            if (mTickTime >= TickDuration)
            {
                mTickTime = 0f;
                // Without an attached target a tick passes with no damage, sound or chain.
                if (mTarget != null)
                {
                    mTarget.Damage(DamagePerTick, ChargeDamageType);

                    mAudio.pitch = UnityEngine.Random.Range(1.3f, 1.7f);
                    mAudio.Play();
                    if (ChainLightningEnabled == true)
                    {
                        // Iterating backwards lets destroyed entries be removed by index during
                        // the loop.
                        for (int i = mTargets.Count - 1; i >= 0; i--)
                        {

                            if (mTargets[i] == null)
                            {
                                mTargets.RemoveAt(i);
                            }
                            else
                            {
                                var obj = TeslaJumpPrefab.Spawn(transform.position);
                                TeslaJump jump = obj.GetComponent<TeslaJump>();
                                jump.Origin = this.transform;
                                jump.Target = mTargets[i].transform;

                                // Chained damage is DamagePerTick times TeslaJumpDamageFactor; 10
                                // and 0.5 hit each tracked enemy for 5 per tick.
                                mTargets[i].Damage(DamagePerTick * TeslaJumpDamageFactor, ChargeDamageType);
                            }
                        }
                    }
                }
            }
        }
    }
}
