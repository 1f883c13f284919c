/*
 * Fires a limited salvo of mortars, one per hatch in MissleHatches, while the shoot input is held.
 * Shoot starts ShootCoroutine when the input is first pressed. The coroutine opens each hatch,
 * waits 0.3 s, spawns a mortar and effect, then waits ShootPeriod. Releasing the input stops the
 * loop.
 */
using UnityEngine;
using System.Collections;

public class GunboatMissles : IAbstractGun
{
	[System.Serializable]
	public struct GunboatMissleLauncher
	{
		public Animator hatch;
		public Transform launchPos;
	}
	public float ShootPeriod;
	public GunboatMissleLauncher[] MissleHatches;
	public GameObject MortarPrefab;
	public GameObject ShootEffect;

	bool mShootState;
	bool mShootLock;
	/// <summary>
	/// This is the index of the next hatch to fire. It only grows, so once every hatch has fired,
	/// no more mortars launch.
	/// </summary>
	int mCurrentMissle;

	public override void Shoot(bool shoot)
	{
		if(shoot && !mShootState)
		{
			mShootState = true;
			if(!mShootLock && mCurrentMissle < MissleHatches.Length)
			{
				StartCoroutine(ShootCoroutine());
			}
		}
		else if(!shoot)
		{
			mShootState = false;
		}
	}

	public override void StartShooting()
	{
		StartCoroutine (ShootCoroutine ());
	}

	public override bool ShootingState ()
	{
		return mShootState;
	}

	public override void SetShootingState(bool state)
	{
		mShootState = state;
	}

	public override void SetGunOwner(Damageable.DamageType owner, Damageable ownerDamageable)
	{
	}

	IEnumerator ShootCoroutine()
	{
		// The lock keeps Shoot from starting a second coroutine while this one runs.
		mShootLock = true;

		while(mShootState)
		{
			if(mCurrentMissle < MissleHatches.Length)
			{
				var launcher = MissleHatches[mCurrentMissle];
				launcher.hatch.SetTrigger("open");
				yield return new WaitForSeconds(0.3f);

				MortarPrefab.Spawn(transform.position);
				ShootEffect.Spawn(launcher.launchPos);

				mCurrentMissle++;
				yield return new WaitForSeconds(ShootPeriod);
			}
			else
			{
				break;
			}
		}

		mShootLock = false;
	}

	public override void SetFriendly(bool friendly, Damageable.DamageType GunOwner = Damageable.DamageType.unknown)
	{
		Debug.LogWarning ("Warning! SetFriendly() of GunboatMissles not implemented!");
	}
}
