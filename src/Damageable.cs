using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Health of a vehicle, enemy or prop: takes damage unless invincible, dies once at zero and
/// credits the player who dealt the blow as a kill (drops, kill count, score, combo, achievements).
/// </summary>
public class Damageable : MonoBehaviour
{
    /// <summary>
    /// Who dealt a hit. unknown must stay 0: guns treat a non-zero owner as "owner given".
    /// </summary>
    public enum DamageType
    {
        unknown = 0,
        none,
        enemy,
        neutral,
        playerOne,
        playerTwo
    }

    public float InitialHealth = 100f;
    /// <summary>
    /// Extra maximum health from armor; maximum health is InitialHealth + BonusHealthArmor.
    /// </summary>
    public float BonusHealthArmor;
    public float DamageFactor = 1f;
    /// <summary>
    /// Set on spawn in endless mode; it falls from 1 as the run gets harder, so hits count less.
    /// </summary>
    [HideInInspector]
    public float EndlessDifficultyFactor = 1f;
    public bool DirectFireDamage;
    public float DirectFireDamageFactor = 1f;
    /// <summary>
    /// Heat built up by fire bullets; while present, hits count up to twice as much.
    /// </summary>
    [HideInInspector]
    public FlameThrowerDamage flameThrowerDmg;

    public UnityEvent mOnDeath = new UnityEvent();
    public UnityEvent<float> mOnDamage = new UnityEvent<float>();

    public event Action<Damageable> PublicOnDiedEvent;
    /// <summary>
    /// Raised with the blocked amount and the melee flag when invincibility set with
    /// reportBlockedDamage stops a hit (the shield turns such hits into pressure and health).
    /// </summary>
    public event Action<float, bool> OnPotentialDamageRecieved;

    private float mHealth;
    private bool mDead;
    private bool mRewarded;
    private bool mInvincible;
    private bool mReportBlockedDamage;

    private Rigidbody mLastBlowBody;
    private Vector3 mLastBlowPoint;
    private bool mBlowPending;

    public float Health
    {
        get { return mHealth; }
        set { mHealth = value; }
    }

    void Awake()
    {
        mHealth = InitialHealth + BonusHealthArmor;
    }

    void OnEnable()
    {
        // A pooled object comes back alive when it is spawned again.
        if (mDead)
        {
            Revive();
        }
    }

    public bool isDead()
    {
        return mDead;
    }

    public bool isInvincible()
    {
        return mInvincible;
    }

    public void SetInvincible(bool inv, bool reportBlockedDamage = false)
    {
        mInvincible = inv;
        mReportBlockedDamage = inv && reportBlockedDamage;
    }

    /// <summary>
    /// Records the body and point of the impact that the next Damage call comes from (DamageOnImpact
    /// calls it just before its Damage). A kill by that hit counts as a collision kill, and a
    /// Destructable breaks away from that point.
    /// </summary>
    public void SetLastBlow(Rigidbody body, Vector3 point)
    {
        mLastBlowBody = body;
        mLastBlowPoint = point;
        mBlowPending = true;
    }

    /// <summary>
    /// The third place carries DamageOnImpact's ram flag, so a lethal impact with it set is a ram
    /// kill. force marks melee hits (the shield converts only the others) and shakes a player's
    /// camera and controller. forceStagger and knockBack are cues for the vehicle's own animation
    /// and physics and are not acted on here.
    /// </summary>
    public void Damage(float amount, DamageType source, bool audio = false, bool force = false, bool forceStagger = false, bool knockBack = false)
    {
        bool collision = mBlowPending;
        mBlowPending = false;

        if (mDead)
        {
            return;
        }

        if (mInvincible)
        {
            if (mReportBlockedDamage && OnPotentialDamageRecieved != null)
            {
                OnPotentialDamageRecieved(amount, force);
            }
            return;
        }

        float dealt = amount * DamageFactor * EndlessDifficultyFactor;
        if (flameThrowerDmg != null && mHealth > 0f)
        {
            dealt *= flameThrowerDmg.additionalDamageFactor;
        }
        mHealth -= dealt;

        PlayerInformation player = GetComponent<PlayerInformation>();
        LevelInfo level = LevelInfo.Instance;
        if (player != null)
        {
            if (level != null)
            {
                if (player.playerNumber == PlayerInformation.PlayerNumber.one)
                {
                    level.DamageTakenP1 += dealt;
                }
                else if (player.playerNumber == PlayerInformation.PlayerNumber.two)
                {
                    level.DamageTakenP2 += dealt;
                }
            }
            if (force && player.playerNumber != PlayerInformation.PlayerNumber.unset && FollowTargetCamera.instance != null)
            {
                FollowTargetCamera.instance.DamageShake(player.playerNumberInt);
            }
        }
        else if (level != null)
        {
            if (source == DamageType.playerOne)
            {
                level.DamageDealtP1 += dealt;
            }
            else if (source == DamageType.playerTwo)
            {
                level.DamageDealtP2 += dealt;
            }
        }

        // A hit blinks the vehicle's FlashEffect.
        SendMessage("FlashUp", 2f, SendMessageOptions.DontRequireReceiver);
        mOnDamage.Invoke(dealt);
        // Boss parts and trucks take their share of every hit through these handlers.
        SendMessage("ReceiveDamage", dealt, SendMessageOptions.DontRequireReceiver);
        SendMessage("TakeDamage", dealt, SendMessageOptions.DontRequireReceiver);

        if (mHealth <= 0f)
        {
            Die(source, collision, collision && audio);
        }
    }

    public void Die(DamageType killer)
    {
        Die(killer, false, false);
    }

    public void Die(DamageType killer, bool killedByCollision, bool killedByRam)
    {
        if (mDead)
        {
            return;
        }
        mDead = true;
        mHealth = 0f;

        // A player's death is PlayerDeath's business; anything else is a kill.
        if (GetComponent<PlayerInformation>() == null)
        {
            RewardPlayer(killer, killedByCollision, killedByRam);
        }

        RaiseDeath();

        Destructable destructable = GetComponent<Destructable>();
        if (destructable != null)
        {
            destructable.Destruct(mLastBlowBody, mLastBlowBody != null ? mLastBlowPoint : transform.position);
        }
    }

    /// <summary>
    /// Dies without drops or credit, e.g. an enemy driving into the barn.
    /// </summary>
    public void DieSimple()
    {
        if (mDead)
        {
            return;
        }
        mDead = true;
        mHealth = 0f;
        RaiseDeath();
    }

    public void Revive()
    {
        mDead = false;
        mRewarded = false;
        mBlowPending = false;
        mLastBlowBody = null;
        mHealth = InitialHealth + BonusHealthArmor;
    }

    /// <summary>
    /// Credits this kill once per life: the drops fly to the given player, the achievements count
    /// it, and player one or two gets the kill, the score times the combo meter and a higher combo.
    /// The love ray calls it for an enemy it turns friendly instead of killing.
    /// </summary>
    public void RewardPlayer(DamageType player, bool killedByCollision, bool killedByRam)
    {
        if (mRewarded)
        {
            return;
        }
        mRewarded = true;

        PlayerInformation killer = null;
        if (player == DamageType.playerOne)
        {
            killer = PlayerInformation.playerOne;
        }
        else if (player == DamageType.playerTwo)
        {
            killer = PlayerInformation.playerTwo;
        }

        CollectableDropper dropper = GetComponent<CollectableDropper>();
        if (dropper != null)
        {
            dropper.SpawnCollectables(killer != null ? killer.transform : null);
        }

        GenericSingletonBehaviour<AchievementManager>.Instance.OnEnemyKilled(killedByCollision, killedByRam, player);

        if (killer == null)
        {
            return;
        }

        if (LevelInfo.Instance != null)
        {
            if (player == DamageType.playerOne)
            {
                LevelInfo.Instance.KillCountP1++;
            }
            else
            {
                LevelInfo.Instance.KillCountP2++;
            }
        }

        // No enemy carries a score of its own: a kill is worth the enemy's starting health.
        int score = Mathf.RoundToInt(InitialHealth);
        int combo = PlayerInformation.ComboMeter;
        PlayerInformation.LevelScore += score * combo;
        PlayerInformation.TotalScore += score * combo;
        if (GameMenuInput.instance != null)
        {
            GameMenuInput.instance.SpawnScoreNumbers(transform.position, score, combo);
        }
        PlayerInformation.IncreaseComboMeter();
    }

    private void RaiseDeath()
    {
        mOnDeath.Invoke();
        if (PublicOnDiedEvent != null)
        {
            PublicOnDiedEvent(this);
        }
    }
}
