/*
 * Base class for guns in which every operation has a default body that logs a warning;
 * ShootingState also returns false. Subclasses override only what they support, but SetFriendly
 * must be implemented.
 */
using UnityEngine;

[System.Serializable]
public abstract class IAbstractGun : MonoBehaviour
{
	public virtual void Shoot(bool shootState)
	{
		Debug.LogWarning("Gun not implemented");
	}

	public virtual void StartShooting()
	{
		Debug.LogWarning ("Gun not implemented");
	}

	public virtual bool ShootingState ()
	{
		Debug.LogWarning ("Gun not implemented");
		return false;
	}

	public virtual void SetShootingState(bool state)
	{
		Debug.LogWarning ("Gun not implemented");
	}

	public virtual void SetGunOwner(Damageable.DamageType owner, Damageable ownerDamageable)
	{
		Debug.LogWarning ("Gun not implemented");
	}

	public virtual void SetDoubleDamage(bool active)
	{
		Debug.LogWarning ("SetDoubleDamage not implemented");
	}

	public virtual void SetRapidFire(bool active)
	{
		Debug.LogWarning ("SetRapidFire not implemented");
	}

	public virtual void SetSplitFire(bool active)
	{
		Debug.LogWarning ("SetSplitFire not implemented");
	}

	public virtual void SetStickyBullets(bool active)
	{
		Debug.LogWarning ("SetStickyBullets not implemented");
	}

	/// <summary>
	/// GunRelay does not override SetLock, so calling it on a relay logs this warning instead of
	/// reaching the wrapped guns.
	/// </summary>
	public virtual void SetLock(bool locked)
	{
		Debug.LogWarning ("SetLock not implemented");
	}

	/// <summary>
	/// A call that omits GunOwner passes unknown.
	/// </summary>
	public abstract void SetFriendly(bool friendly, Damageable.DamageType GunOwner = Damageable.DamageType.unknown);
}
