/*
 * Forwards every gun command to each gun in Guns, so several guns act as one.
 */
using UnityEngine;

public class GunRelay : IAbstractGun
{
	public IAbstractGun[] Guns;

	/// <summary>
	/// Calls reach the guns in array order, and a null entry in Guns would throw before later guns
	/// are reached.
	/// </summary>
	public override void Shoot(bool shootState)
	{
		foreach (var gun in Guns)
		{
			gun.Shoot (shootState);
		}
	}

	public override void StartShooting()
	{
		foreach (var gun in Guns)
		{
			gun.StartShooting ();
		}
	}

	/// <summary>
	/// Reports shooting if any wrapped gun is shooting, and returns false when Guns is empty.
	/// </summary>
	public override bool ShootingState ()
	{
		foreach (var gun in Guns)
		{
			if (gun.ShootingState ())
				return true;
		}
		return false;
	}

	public override void SetShootingState(bool state)
	{
		foreach (var gun in Guns)
		{
			gun.SetShootingState (state);
		}
	}

	/// <summary>
	/// Each wrapped gun receives the same owner type and owner Damageable.
	/// </summary>
	public override void SetGunOwner(Damageable.DamageType owner, Damageable ownerDamageable)
	{
		foreach (var gun in Guns)
		{
			gun.SetGunOwner (owner, ownerDamageable);
		}
	}

	public override void SetDoubleDamage(bool active)
	{
		foreach (var gun in Guns)
		{
			gun.SetDoubleDamage (active);
		}
	}

	public override void SetRapidFire(bool active)
	{
		foreach (var gun in Guns)
		{
			gun.SetRapidFire (active);
		}
	}

	public override void SetSplitFire(bool active)
	{
		foreach (var gun in Guns)
		{
			gun.SetSplitFire (active);
		}
	}

	public override void SetStickyBullets(bool active)
	{
		foreach (var gun in Guns)
		{
			gun.SetStickyBullets (active);
		}
	}

	public override void SetFriendly(bool friendly, Damageable.DamageType GunOwner = Damageable.DamageType.unknown)
	{
		foreach (var gun in Guns)
		{
			gun.SetFriendly (friendly, GunOwner);
		}
	}
}
