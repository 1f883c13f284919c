/*
 * Runs the head phase of the mantis boss as a state machine driven by animation events.
 * MantisHeadAnimKeyForwarder calls SetState when an animation finishes, SetState starts a timed
 * coroutine, and that coroutine picks the next action by firing animator triggers. From idle, the
 * head bombs when the backmost player is farther than 26 units or a threat was just shown.
 * Otherwise it alternates threats and log throws, and slashes once the logs run out. The wheels
 * are its weak points: damage to them is scaled into MantisMain, and losing both runs the death
 * sequence, which turns the head into a free rigidbody and drops collectables.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MantisHead : MonoBehaviour
{
    public enum State
    {
        idle,
        threat,
        open
    }

    /// <summary>
    /// At or below this distance to the backmost player, the head chooses threats, throws and
    /// slashes instead of bombing.
    /// </summary>
    private const float cCloseAttackDistance = 26f;

    public float IdleTime = 1f;
    public float ThreatTime = 1f;

    public MantisMain MantisMainObject;
    public Animator HeadAnimator;
    public Animator WoodPileAnimator;
    public Animator ArmAnimator_L;
    public Animator ArmAnimator_R;
    private Animator mRootAnimator;

    public Damageable LeftWheel;
    public Damageable RightWheel;
    /// <summary>
    /// Counted down by WheelDestroyed; the head dies when it reaches zero.
    /// </summary>
    private int mWheelsLeft = 2;

    private State mState;

    public int NumberOfLogs = 5;
    /// <summary>
    /// Threat sets the throw and slash flags, and Throw and Slash consume them. mThreatStatePassed
    /// forces the next idle decision to be a bomb.
    /// </summary>
    private bool mThrowNextTime;
    private bool mSlashNextTime;
    private bool mThreatStatePassed;

    public float LogSpawnDelay = 0.3f;
    public Transform[] LogPatterns;
    public GameObject LogDropPrefab;
    private int mCurrentPatternIndex;

    public Transform[] SlashPoints;
    public GameObject SlashHitEffect;

    public IAbstractGun Cannon;
    public float ShootingInterval;
    public float AdditionalBombVelocity;

    private float mInitialWheelHealth;
    /// <summary>
    /// Keeps its last value when no player exists.
    /// </summary>
    private float mPlayerDistance;

    public GameObject DeathExplosionPrefab;
    public Transform[] ExplosionPositions;
    public AudioSource DeathAudio;
    public AudioSource AnimationSounds;
    public AudioClip[] ThreatAudioClip;
    public AudioClip[] ThrowAudioClip;

    private void Start()
    {
        mRootAnimator = GetComponent<Animator>();
        // Both wheels are treated as having the left wheel's initial health.
        mInitialWheelHealth = LeftWheel.InitialHealth * 2;

    }

    private void Update()
    {
        PlayerInformation player = PlayerInformation.GetBackmostPlayer();

        if (player != null)
        {
            // Aims bombs sideways: a MapCoord.x of 0 gives 15, 0.5 gives 0 and 1 gives -15.
            float x = Mathf.Lerp(-15f, 15f, 1 - player.MapCoord.x);
            (Cannon as VehicleGun).NoOwnerRigidbodyVelocity = new Vector3(0f, 10f, AdditionalBombVelocity - 2f * MantisMainObject.Speed);
            (Cannon as VehicleGun).NoBulletProjectileVelocity = new Vector3(x, 0f, 8f);
            mPlayerDistance = Vector3.Distance(player.transform.position, transform.position);
        }
        else
        {
            (Cannon as VehicleGun).NoOwnerRigidbodyVelocity = new Vector3(0f, 10f, AdditionalBombVelocity - 2f * MantisMainObject.Speed);
            (Cannon as VehicleGun).NoBulletProjectileVelocity = new Vector3(0f, 0f, 8f);
        }

    }

    private IEnumerator Idle_CR()
    {
        yield return new WaitForSeconds(IdleTime);

        // Worked cycle with a player close and logs left: Threat, Calm, Bomb (because the threat
        // has passed), Throw, then Threat again. Once NumberOfLogs is 0, Threat arms a slash
        // instead, so the cycle becomes Threat, Slash, Bomb.
        if (mThrowNextTime)
        {
            if (mThreatStatePassed || mPlayerDistance > cCloseAttackDistance)
            {
                Bomb();
            }
            else
            {
                Throw();
            }
        }
        else
        {
            if (mThreatStatePassed || mPlayerDistance > cCloseAttackDistance)
            {
                Bomb();
            }
            else
            {
                Threat();
            }
        }
    }

    private IEnumerator Threat_CR()
    {
        yield return new WaitForSeconds(ThreatTime);

        // Otherwise the head calms, and an unused slash flag stays set for the next threat.
        if (mSlashNextTime && mPlayerDistance <= cCloseAttackDistance)
        {
            Slash();
        }
        else
        {
            Calm();
        }
    }

    public void GetReady()
    {
        HeadAnimator.SetTrigger("ready");
        ArmAnimator_L.SetTrigger("ready");
        ArmAnimator_R.SetTrigger("ready");
    }

    private void Threat()
    {
        mThreatStatePassed = true;

        HeadAnimator.SetTrigger("threat");
        ArmAnimator_L.SetTrigger("threat");
        ArmAnimator_R.SetTrigger("threat");

        // With NumberOfLogs at 5, there are five throws before threats begin arming slashes.
        if (NumberOfLogs > 0)
            mThrowNextTime = true;
        else
            mSlashNextTime = true;

        AnimationSounds.clip = ThreatAudioClip[Random.Range(0, ThreatAudioClip.Length)];
        AnimationSounds.Play();
    }

    private void Calm()
    {
        HeadAnimator.SetTrigger("calm");
        ArmAnimator_L.SetTrigger("calm");
        ArmAnimator_R.SetTrigger("calm");
    }

    private void Throw()
    {
        // Both wheels are open to damage during a throw.
        SetVulnerability(3);

        mThrowNextTime = false;
        NumberOfLogs--;

        HeadAnimator.SetTrigger("throw");
        ArmAnimator_L.SetTrigger("throw");
        ArmAnimator_R.SetTrigger("throw");
        WoodPileAnimator.SetTrigger("throw");

        SpawnLogs();

        AnimationSounds.clip = ThrowAudioClip[Random.Range(0, ThrowAudioClip.Length)];
        AnimationSounds.Play();
    }

    private void Slash()
    {
        mSlashNextTime = false;

        mRootAnimator.SetTrigger("slash");
        HeadAnimator.SetTrigger("slash");
        ArmAnimator_L.SetTrigger("slash");
        ArmAnimator_R.SetTrigger("slash");
    }

    private void Bomb()
    {
        // Clears the flag so the idle after this bomb can throw or threaten again.
        mThreatStatePassed = false;
        HeadAnimator.SetTrigger("open");
    }

    private IEnumerator Bomb_CR()
    {
        Cannon.Shoot(true);
        yield return new WaitForSeconds(ShootingInterval);
        Cannon.Shoot(false);

        // The cannon fires for ShootingInterval seconds before the head closes.
        HeadAnimator.SetTrigger("close");
    }

    public void SlashHit(int positionIndex)
    {
        SlashHitEffect.Spawn(SlashPoints[positionIndex].position);
    }

    public void WheelDestroyed()
    {
        mWheelsLeft--;

        if (mWheelsLeft <= 0)
        {
            Die();
        }
    }

    private void Die()
    {
        HeadAnimator.SetTrigger("die");
        ArmAnimator_L.SetTrigger("die");
        ArmAnimator_R.SetTrigger("die");
        mRootAnimator.SetTrigger("die");
        WoodPileAnimator.gameObject.SetActive(false);

        // Runs before Die_CR starts, so it cancels only the pending state and log coroutines.
        StopAllCoroutines();

        DeathAudio.Play();
        StartCoroutine(Die_CR());

        // Applied to each player that still exists, through the Damageable on that player's own
        // object.
        if (PlayerInformation.playerOne != null)
        {
            Damageable d = (PlayerInformation.playerOne).gameObject.GetComponent<Damageable>();
            if (d != null)
            {
                d.SetInvincible(true);
            }
        }

        if (PlayerInformation.playerTwo != null)
        {
            Damageable d = (PlayerInformation.playerTwo).gameObject.GetComponent<Damageable>();
            if (d != null)
            {
                d.SetInvincible(true);
            }
        }
    }

    private IEnumerator Die_CR()
    {
        foreach (Transform t in ExplosionPositions)
        {
            DeathExplosionPrefab.Spawn(t.position);
            yield return new WaitForSeconds(Random.Range(0.25f, 0.45f));
        }

        mRootAnimator.Stop();

        AudioSource audio = GetComponent<AudioSource>();
        if (audio != null)
        {
            Destroy(audio);
        }

        transform.SetParent(null, true);
        Rigidbody rb = gameObject.AddComponent<Rigidbody>();
        rb.interpolation = RigidbodyInterpolation.Interpolate;
        rb.mass = 1200;
        rb.drag = 0f;

        // Read before Defeated is called. The detached head then slows by 12 units/s² along -Z, so
        // a speed of 24 takes 2 s to stop.
        float deadVelocity = MantisMainObject.Speed;

        MantisMainObject.Defeated();

        CollectableDropper cdrop = GetComponent<CollectableDropper>();
        if (cdrop != null)
        {
            PlayerInformation player = PlayerInformation.GetNearestPlayer(transform.position);
            cdrop.SpawnCollectables(rb.velocity, player != null ? player.transform : null);
        }


        while (deadVelocity > 0f)
        {
            rb.velocity = new Vector3(0f, 0f, -deadVelocity);
            deadVelocity -= 12f * Time.deltaTime;

            yield return null;
        }
    }

    private void SpawnLogs()
    {
        // GetComponentsInChildren includes the pattern's own transform, which SpawnLogs_CR skips
        // so that only the child points spawn logs.
        Transform[] positions = LogPatterns[mCurrentPatternIndex].GetComponentsInChildren<Transform>();

        StartCoroutine(SpawnLogs_CR(positions, LogPatterns[mCurrentPatternIndex]));

        ++mCurrentPatternIndex;

        // Patterns are used in order and wrap around.
        if (mCurrentPatternIndex >= LogPatterns.Length)
        {
            mCurrentPatternIndex = 0;
        }
    }

    private IEnumerator SpawnLogs_CR(Transform[] positions, Transform patternParent)
    {
        yield return new WaitForSeconds(0.5f);

        foreach (Transform p in positions)
        {
            if (p != patternParent)
            {
                GameObject log = LogDropPrefab.Spawn(p.position);
                // Logs are parented to the head so they move with it.
                log.transform.SetParent(transform, true);
                yield return new WaitForSeconds(LogSpawnDelay);
            }
        }
    }

    public void SetState(State state)
    {
        mState = state;

        switch (mState)
        {
            case State.idle:
                if (NumberOfLogs <= 0)
                {
                    WoodPileAnimator.gameObject.SetActive(false);
                }
                // Idle keeps both wheels invincible, while threat and throw open both to damage.
                SetVulnerability(0);
                StartCoroutine(Idle_CR());
                break;

            case State.threat:
                SetVulnerability(3);
                StartCoroutine(Threat_CR());
                break;

            case State.open:
                StartCoroutine(Bomb_CR());
                break;
        }
    }


    private void SetVulnerability(int leftRightBoth)
    {
        // 0 makes both wheels invincible, 1 leaves only the left damageable, 2 only the right, and
        // 3 both. Any other value changes nothing.
        if (leftRightBoth == 0)
        {
            LeftWheel.SetInvincible(true);
            RightWheel.SetInvincible(true);
        }
        else if (leftRightBoth == 1)
        {
            LeftWheel.SetInvincible(false);
            RightWheel.SetInvincible(true);
        }
        else if (leftRightBoth == 2)
        {
            LeftWheel.SetInvincible(true);
            RightWheel.SetInvincible(false);
        }
        else if(leftRightBoth == 3)
        {
            LeftWheel.SetInvincible(false);
            RightWheel.SetInvincible(false);
        }
    }

    public void ReceiveDamage(float damage)
    {
        // Example: a wheel InitialHealth of 100 gives 200 combined, so 50 damage passes 50 / 3 /
        // 200 ≈ 0.083. Destroying both wheels adds up to one third.
        MantisMainObject.ReceiveDamage(damage * (1f / 3f) / mInitialWheelHealth);
    }
}
