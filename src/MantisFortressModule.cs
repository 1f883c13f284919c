/*
 * One destructible module of the mantis fortress, driven by MantisFortressMain. It either fires
 * its LavaQuencher gun or runs a refill sequence, which opens its door and makes its Damageable
 * vulnerable, then closes it and restores invincibility. mRefilling guards the refill coroutines,
 * and a shoot request that arrives during a refill first runs the closing sequence. When its
 * Damageable reports death, it stops all coroutines and sets Dead, which the fortress checks to
 * skip it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MantisFortressModule : MonoBehaviour
{
    public IAbstractGun LavaQuencher;
    public Animator Door;
    public Animator Canon;
    public Animator Clap;
    public GameObject LavaFlow;

    private bool mRefilling;
    private bool mShooting;
    private Damageable mDamageable;
    private bool dead;

    public bool Shooting { get { return mShooting; } }
    public bool Dead { get { return dead; } }


    private void Awake()
    {
        mDamageable = GetComponent<Damageable>();
        mDamageable.PublicOnDiedEvent += Die;
    }

    private void Die(Damageable dmg)
    {
        Debug.Log("Fortressmodule " + gameObject.name + " died!");
        // Cancels any refill or delayed shot still in progress.
        StopAllCoroutines();
        dead = true;
    }

    public void OpenDoor()
    {
        Door.SetTrigger("open");
    }

    public void CloseDoor()
    {
        Door.SetTrigger("close");
    }

    public void RefillCanon(bool state)
    {
        if (state)
        {
            if (!mRefilling)
            {
                StartCoroutine(RefillCanonStart_CR());
            }
        }
        else
        {
            if (mRefilling)
            {
                StartCoroutine(RefillCanonStop_CR());
            }
        }
    }

    private IEnumerator RefillCanonStart_CR()
    {
        // The gun stops before the door opens. mRefilling is set right away, so repeated refill
        // requests do not restart the sequence.
        Shoot_F();

        mRefilling = true;
        OpenDoor();

        yield return new WaitForSeconds(0.3f);

        // Damageable from 0.3 s after the door opens until the closing sequence ends.
        mDamageable.SetInvincible(false);

        Canon.SetTrigger("refill_start");

        yield return new WaitForSeconds(0.5f);

        Clap.SetTrigger("open");
        LavaFlow.SetActive(true);
    }

    private IEnumerator RefillCanonStop_CR()
    {
        LavaFlow.SetActive(false);
        Canon.SetTrigger("refill_end");

        yield return new WaitForSeconds(0.5f);

        CloseDoor();
        Clap.SetTrigger("close");

        yield return new WaitForSeconds(0.3f);

        mDamageable.SetInvincible(true);

        // Cleared only at the very end, 0.8 s after the stop began.
        mRefilling = false;
    }

    public void Shoot_T()
    {
        if (!mRefilling)
        {
            mShooting = true;
            LavaQuencher.Shoot(true);
        }
        else
        {
            StartCoroutine(ShootAfterRefill_CR());
        }
    }

    private IEnumerator ShootAfterRefill_CR()
    {
        // Waits for the full 0.8 s closing sequence before firing.
        yield return RefillCanonStop_CR();

        mShooting = true;
        LavaQuencher.Shoot(true);
    }

    public void Shoot_F()
    {
        mShooting = false;
        LavaQuencher.Shoot(false);
    }
}
