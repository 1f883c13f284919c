/*
 * Applies a timed power-up to the vehicle it is attached to and handles contact effects for some
 * types. Start switches the effect on, spawns a visual child, informs PowerupGUI and schedules
 * Decay after Params.Lifetime. Decay switches the effect off, removes the visual and destroys the
 * component. SetEffect maps each type to the vehicle's Gun, FlashEffect or Damageable, while
 * Invulnerable and LoveRay also act in OnCollisionEnter. The static ToggleFriendly converts an AI
 * vehicle between friendly and hostile by retagging its hierarchy and recolouring its flash
 * effects.
 */
using System;
using UnityEngine;

/// <summary>
/// Defines a power-up object in game
/// </summary>
public class PowerUp : MonoBehaviour 
{
	/// <summary>
	/// Flash colour given to units that ToggleFriendly turns friendly.
	/// </summary>
	public readonly static Color friendlyColor = new Color(.7f, 0.0f, .25f);

    [System.Serializable]
    public enum PowerUpType
    {
        /// <summary>
        /// Explicit values keep the enum's stored integers fixed if members are reordered.
        /// </summary>
        None = 0,
        SplitFire = 1,
        DoubleDamage = 2,
        Invulnerable = 3,
        RapidFire = 4,
        StickyBullets = 5,
        LoveRay = 6,
    }

    [System.Serializable]
    public struct PowerUpParameters
    {
        public PowerUp.PowerUpType PUType;
        public float Lifetime;
        public GameObject PowerUpEffect;
    }
    
    /// <summary>
    /// Set per instance: PUType picks the behaviour, and Lifetime gives the seconds until Decay.
    /// </summary>
    public PowerUpParameters Params;

    private GameObject mEffect;
    private PlayerInformation pInfo;

    void Start()
    {
        SetEffect(true);
        if (Params.PowerUpEffect != null)
        {
            mEffect = Instantiate(Params.PowerUpEffect, transform.position, Quaternion.identity) as GameObject;
            mEffect.transform.SetParent(this.transform);
        }
        PowerupGUI.PowerupActivated(Params);
        Invoke("Decay", Params.Lifetime);
    }

    void Decay()
    {
        SetEffect(false);
        if (mEffect != null)
        {
            Destroy(mEffect);
        }
        if (mEffect != null)
        {
            Destroy(mEffect);
        }
        Destroy(this);
    }

    private void SetEffect(bool active)
    {
        // pInfo is filled here, so it stays null until Start has run SetEffect.
        pInfo = GetComponent<PlayerInformation>();
        if(!active){
            // Achievement tracking is told only when the effect ends.
            GenericSingletonBehaviour<AchievementManager>.Instance.OnPowerupEnded(pInfo);
        }

        VehicleControler vc = this.gameObject.GetComponent<VehicleControler>();

        switch (Params.PUType)
        {
           case PowerUpType.Invulnerable :
               FlashEffect fb = this.gameObject.GetComponent<FlashEffect>();
               Damageable dmg = this.gameObject.GetComponent<Damageable>();
               if (fb != null) { fb.SetInvulEffect(active); }
               if (dmg != null) { dmg.SetInvincible(active); }
                break;
            // LoveRay has no on/off state; its effect happens on collision.
            case PowerUpType.LoveRay:
                break;
            case PowerUpType.DoubleDamage:
                if (vc != null && vc.Gun != null){ vc.Gun.SetDoubleDamage(active); }
                break;
            case PowerUpType.RapidFire:
                if (vc != null && vc.Gun != null) { vc.Gun.SetRapidFire(active); }
                break;
            case PowerUpType.StickyBullets:
                if (vc != null && vc.Gun != null) { vc.Gun.SetStickyBullets(active); }
                break;
			case PowerUpType.SplitFire:
				if (vc != null && vc.Gun != null) { vc.Gun.SetSplitFire(active); }
				break;
        }
    }

    void OnCollisionEnter(Collision col)
    {

        AIBase ai = CarrotHelper.TryToGetComponent<AIBase>(col.collider);
        if ( Params.PUType == PowerUpType.Invulnerable)
        {
            Damageable dmg = CarrotHelper.TryToGetComponent<Damageable> (col.collider);
            if (dmg != null)
            {
                // Friendly AI is spared, while a Damageable with no AIBase is killed.
                if (ai == null || ! ai.mFriendly )
                {
                   killEnemyByInvulnerableCollision(dmg);
                }
            }
        }
        else if (Params.PUType == PowerUpType.LoveRay)
        {
            if (ai == null || ! ai.ImmuneToLove)
            {
                if (pInfo != null)
                {
                    Damageable.DamageType gunowner = Damageable.DamageType.unknown;
                    // Conversions are credited to player one or two; any other number leaves
                    // gunowner unknown and skips both the conversion and the reward.
                    if (pInfo.playerNumber == PlayerInformation.PlayerNumber.one) { gunowner = Damageable.DamageType.playerOne; }
                    else if (pInfo.playerNumber == PlayerInformation.PlayerNumber.two) { gunowner = Damageable.DamageType.playerTwo; }
                    if (gunowner != Damageable.DamageType.unknown)
                    {
                        ToggleFriendly(col.collider.transform, true, gunowner);
                        Damageable dmg = CarrotHelper.TryToGetComponent<Damageable>(col.collider);
                        if (dmg != null)
                        {
                            dmg.RewardPlayer(gunowner, true, false);
                        }
                    }
                    TeslaGun[] teslaGuns = pInfo.GetComponentsInChildren<TeslaGun>();

                    // This tag check runs after ToggleFriendly, which retags a converted enemy as
                    // "player", so a just-converted unit is removed from this player's Tesla gun
                    // target lists.
                    if (teslaGuns.Length > 0 && col.collider.gameObject.CompareTag("player"))
                    {
                        Damageable[] dmgs;
                        if( ai != null )
                        {
                            dmgs = ai.GetComponentsInChildren<Damageable>();
                        }
                        else
                        {
                            dmgs = col.collider.gameObject.GetComponentsInParent<Damageable>();
                        }
                        foreach (TeslaGun tg in teslaGuns)
                        {
                            for (int i = 0; i < dmgs.Length; i++)
                            {
                                tg.RemoveEnemy(dmgs[i]);
                            }
                        }
                    }
                }
                else
                {
                    // Without player information the unit is still made friendly, but with no
                    // owner.
                    ToggleFriendly(col.collider.transform, true);
                }
            }
        }
    }
        
    private void killEnemyByInvulnerableCollision(Damageable dmg)
    {

        // Credits the kill to the owning player through pInfo, which SetEffect sets from Start.
        if (pInfo.playerNumber == PlayerInformation.PlayerNumber.one) { dmg.Die(Damageable.DamageType.playerOne, true, false); }
        else if (pInfo.playerNumber == PlayerInformation.PlayerNumber.two) { dmg.Die(Damageable.DamageType.playerTwo, true, false); }
        else { Debug.LogError("Playernumber not set!"); }
    }

    public static void ToggleFriendly(Transform target, bool friendly, Damageable.DamageType GunOwner = Damageable.DamageType.unknown)
    {

        Rigidbody rb = target.root.GetComponent<Rigidbody>();
        // Only objects on the Vehicle layer whose root has a Rigidbody are affected.
        if (target.gameObject.layer == LayerMask.NameToLayer("Vehicle") && rb != null)
        {
            AIBase ai = CarrotHelper.TryToGetComponent<AIBase>(target);
            if (ai != null && ! ai.ImmuneToLove )
            {
                if( friendly)
                {
                    ai.MakeFriendly(GunOwner);
                }
                else
                {
                    ai.MakeHostile();
                }
            }
            else
            {
                // Targets with no AIBase, or immune to love, are left unchanged, including their
                // tags and colours.
                return;
            }

            // Retagging then spreads to every transform under the Rigidbody's object, only
            // swapping enemy and player tags and leaving all other tags alone.
            target.gameObject.tag = (friendly) ? "player" : "enemy";
            Transform[] w = rb.gameObject.GetComponentsInChildren<Transform>() ;
            foreach (Transform p in w)
            {
                if (p.gameObject.CompareTag("enemy") && (friendly)){
                    p.gameObject.tag = "player";
                }else if (p.gameObject.CompareTag("player") && !(friendly) ){
                    p.gameObject.tag = "enemy";
                }
            }
            FlashEffect[] fs;

            if(ai != null)
            {
                fs = ai.GetComponentsInChildren<FlashEffect>();
            }
            else
            {
                fs = target.GetComponentsInParent<FlashEffect>();
            }

            if (fs != null && fs.Length > 0)
            {
                // Hostile units get black as both their default and current flash colour.
                Color col = (friendly) ? PowerUp.friendlyColor : new Color(0f,0f,0f);

                for( int i = 0; i < fs.Length; i++ )
                {
                    fs[i].DefaultColor = col;
                    fs[i].BaseColor = col;
                }
            }
        }
    }
}
