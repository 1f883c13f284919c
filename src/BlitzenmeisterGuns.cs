/*
 * A gun made of a left and a right bank of cannons that fires only one bank at a time. Once a
 * second, starting a second after enabling, DrawBlitzenMeisterGuns picks the bank from where the
 * living players stand and triggers each of that bank's cannons to play its draw animation. Shoot
 * and StartShooting run a coroutine that fires the chosen bank's cannons one after another,
 * GunFireDelay apart, for as long as the shooting state stays true, then releases every cannon in
 * both banks. Friendliness is passed on to all cannons, while owner data is only stored here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlitzenmeisterGuns : IAbstractGun {

    [System.Serializable]
    public struct BlitzenmeisterCanon
    {
        public Animator animatedModel;
        public IAbstractGun gunObject;
    }
    public float GunFireDelay;
    public BlitzenmeisterCanon[] LeftGuns;
    public BlitzenmeisterCanon[] RightGuns;

    [HideInInspector]
    public Damageable OwnerDamageable;
    public Rigidbody OwnerRigidbody;
    public Damageable.DamageType Owner;

    private bool mShootLeft = false;
    private bool mShootState = false;
    private bool mShootLock;
    private void OnEnable()
    {
        InvokeRepeating("DrawBlitzenMeisterGuns", 1f, 1f);
    }
    private void OnDisable()
    {
        StopAllCoroutines();
        CancelInvoke("DrawBlitzenMeisterGuns");
    }

    public void DrawBlitzenMeisterGuns()
    {
        bool left = false;
        bool right = false;
        if (PlayerInformation.PlayerOneAlive)
        {
            // A positive dot product with transform.right puts the player on the right; zero or
            // negative counts as left.
            if (Vector3.Dot(PlayerInformation.playerOne.transform.position - transform.position, transform.right) > 0)
                right = true;
            else
                left = true;
        }
        if (PlayerInformation.PlayerTwoAlive)
        {
            if (Vector3.Dot(PlayerInformation.playerTwo.transform.position - transform.position, transform.right) > 0)
                right = true;
            else
                left = true;
        }

        // If players are on both sides a coin flip picks the bank. A player only on the left sets
        // mShootLeft, so the bank on the player's side is used.
        if ((left && !right) || (left && right && Random.Range(0f, 1f) < 0.5f)) mShootLeft = true;
        else mShootLeft = false;

        // With no living player both flags stay false, so the right bank is drawn.
        if (mShootLeft)
        {
            foreach (BlitzenmeisterCanon canon in LeftGuns)
            {
                canon.animatedModel.SetTrigger("draw");
            }
        }
        else
        {
            foreach (BlitzenmeisterCanon canon in RightGuns)
            {
                canon.animatedModel.SetTrigger("draw");
            }
        }
    }

    public override void Shoot(bool shoot)
    {
        // Only the change from not shooting to shooting starts firing; mShootLock keeps a second
        // loop from starting while the first still runs, even if shoot is turned off and on again
        // between its shots.
        if (shoot && !mShootState)
        {
            mShootState = true;
            if (!mShootLock)
            {
                StartCoroutine(ShootCoroutine());
            }
        }
        else if (!shoot)
        {
            mShootState = false;
        }
    }

    public override void StartShooting()
    {
        // Starts the loop without checking mShootLock; if mShootState is false the loop ends at
        // once and just releases all cannons.
        StartCoroutine(ShootCoroutine());
    }

    public override bool ShootingState()
    {
        return mShootState;
    }

    public override void SetShootingState(bool state)
    {
        mShootState = state;
    }

    public override void SetGunOwner(Damageable.DamageType owner, Damageable ownerDamageable)
    {
        Owner = owner;
        OwnerDamageable = ownerDamageable;
        // OwnerRigidbody is taken from the same object as the owner's Damageable.
        OwnerRigidbody = ownerDamageable.GetComponent<Rigidbody>();
    }

    IEnumerator ShootCoroutine()
    {
        mShootLock = true;
        // mShootState is checked only after a full pass over a bank, so after a release the rest
        // of the current pass still fires; mShootLeft is read again before each pass, so a redraw
        // switches banks from the next pass on.
        while (mShootState)
        {
            if (mShootLeft)
            {
                foreach (BlitzenmeisterCanon canon in LeftGuns)
                {
                    // A cannon is only told to start shooting here; it keeps that state until
                    // ResetAllShootingStates turns it off.
                    canon.gunObject.Shoot(true);
                    yield return new WaitForSeconds(GunFireDelay);
                }
            }
            else
            {
                foreach (BlitzenmeisterCanon canon in RightGuns)
                {
                    canon.gunObject.Shoot(true);
                    yield return new WaitForSeconds(GunFireDelay);
                }
            }
        }
        // The lock is cleared first so that the next Shoot(true) can start a new loop.
        mShootLock = false;
        ResetAllShootingStates();
        yield return null;
    }

    private void ResetAllShootingStates()
    {
        foreach (BlitzenmeisterCanon canon in LeftGuns)
        {
            canon.gunObject.Shoot(false);
        }
        foreach (BlitzenmeisterCanon canon in RightGuns)
        {
            canon.gunObject.Shoot(false);
        }
    }

    public override void SetFriendly(bool friendly, Damageable.DamageType GunOwner = Damageable.DamageType.unknown)
    {
        foreach (BlitzenmeisterCanon canon in LeftGuns)
        {
            canon.gunObject.SetFriendly(friendly, GunOwner);
        }
        foreach (BlitzenmeisterCanon canon in RightGuns)
        {
            canon.gunObject.SetFriendly(friendly, GunOwner);
        }
    }
}
