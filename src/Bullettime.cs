/*
 * A per-player slow-motion ability, linked between the two players through static instances. Use
 * pays the pressure for the whole MaxDuration up front and starts sounds and particles; Update
 * then eases the timescale from 1 down to TimescaleOverride over TransitionTime and ends the
 * effect at MaxDuration. A cooldown follows, whose first TransitionTime eases the timescale back
 * up to 1. UpdateTimescale writes a player's value to Time.timeScale and to the mixer pitch only
 * when no game menu is open and that value is lower than the other player's, so the slower request
 * wins.
 */
using UnityEngine;
using UnityEngine.Audio;

public class Bullettime : MonoBehaviour, ICooldown
{
    public AudioMixer AudioMixer;

    private float mDuration = 0f;
    private float mCurrentCooldown = 0f;
    private bool mActive = false;
    private PlayerInformation mInfo;
    private AudioSource[] mAudioSource;
    private ParticleSystem mMagnetParticles;

    public float ConsumedPressurePerSecond = 5f;

    public float TimescaleOverride = 0.8f;

    public float MaxDuration = 3f;
    public float TransitionTime = 0.35f;
    public float CooldownTime = 5f;
    public float currentTimescaleValue = 1f;

    public static Bullettime instancePlayerOne;
    public static Bullettime instancePlayerTwo;
    [HideInInspector]
    public Bullettime instanceOther;

    void OnDisable()
    {
        deactivate();
        mCurrentCooldown = 0f;
        // This resets the player's own value to 1; it reaches Time.timeScale only if the other
        // player is not slowed further.
        UpdateTimescale(1f);
    }

    public void UpdateTimescale(float newTimeScale = -1)
    {
        if (newTimeScale >= 0)
            currentTimescaleValue = newTimeScale;

        if (GameMenu.instance == null || !GameMenu.Open)
        {
            // The value applies if the other player has no enabled, active instance or a strictly
            // higher value; with the other at 0.8, this player's 1 is not applied and 0.8 stays in
            // force.
            if (instanceOther == null || !instanceOther.enabled || !instanceOther.gameObject.activeSelf || 
                instanceOther.currentTimescaleValue > currentTimescaleValue)
            {
                Time.timeScale = currentTimescaleValue;
                if (AudioMixer != null)
                {
                    AudioMixer.SetFloat("MasterPitch", currentTimescaleValue);
                }
            }
        }
    }

    void Start()
    {
        if (mAudioSource == null)
        {
            mAudioSource = GetComponents<AudioSource>();
        }

        mInfo = GetComponentInParent<PlayerInformation>();
        if (mInfo != null)
        {
            // Whichever player starts second links both instances to each other, so the pairing
            // works in either start order.
            if (mInfo.playerNumber == PlayerInformation.PlayerNumber.one)
            {
                instancePlayerOne = this;
                if (instancePlayerTwo != null)
                {
                    instanceOther = instancePlayerTwo;
                    instancePlayerTwo.instanceOther = this;
                }
            }
            else if (mInfo.playerNumber == PlayerInformation.PlayerNumber.two)
            {
                instancePlayerTwo = this;
                if (instancePlayerOne != null)
                {
                    instanceOther = instancePlayerOne;
                    instancePlayerOne.instanceOther = this;
                }
            }
        }
        else
        {
            Debug.LogError("Bullettime mInfo == null");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (GameMenu.instance == null || !GameMenu.Open)
        {
            // Both the active phase and the cooldown count Time.unscaledDeltaTime, so their
            // lengths are in real seconds even while time is slowed.
            if (mActive)
            {
                // smooth transition
                if (mDuration < TransitionTime)
                {
                    // With a TransitionTime of 0.35 and an override of 0.8, 0.175 s in gives
                    // Lerp(1, 0.8, 0.5) = 0.9.
                    UpdateTimescale(Mathf.Lerp(1f, TimescaleOverride, mDuration / TransitionTime));
                }

                // increase Timer
                mDuration += Time.unscaledDeltaTime;

                // deactivate at max usage-time
                if (mDuration >= MaxDuration)
                {
                    deactivate();
                }
            }

            if (mCurrentCooldown > 0)
            {
                // smooth transition
                if ((CooldownTime - mCurrentCooldown) < TransitionTime)
                {
                    // The cooldown starts at CooldownTime, so CooldownTime minus mCurrentCooldown
                    // is the time elapsed; during its first TransitionTime the value eases from
                    // the override back to 1.
                    UpdateTimescale(Mathf.Lerp(TimescaleOverride, 1f, (CooldownTime - mCurrentCooldown) / TransitionTime));
                }

                mCurrentCooldown -= Time.unscaledDeltaTime;

                // Once the transition span has passed, 1 is applied again every frame until the
                // cooldown runs out.
                if (mCurrentCooldown <= (CooldownTime - TransitionTime))
                {
                    UpdateTimescale(1f);
                }
            }

        }
    }

    public void Use()
    {
        // Activate at cooldown == 0
        if (mCurrentCooldown <= 0 && !mActive && mInfo.TryToConsumePressure(ConsumedPressurePerSecond * MaxDuration))
        {
            mActive = true;
            mDuration = 0f;

            if (mMagnetParticles == null)
            {
                mMagnetParticles = GetComponentInChildren<ParticleSystem>();
            }

            // Two AudioSource components on this object are expected, one at each of the first two
            // indices.
            mAudioSource[0].Play();
            mAudioSource[1].Play();

            if (mMagnetParticles != null)
            {
                mMagnetParticles.Play();
            }
        }
    }

    public void Release()
    {
        // to ease the usage of this, method called nonetheless
    }

    private void deactivate()
    {
        if (mActive)
        {
            // Max makes the cooldown at least as long as the ease-back transition.
            mCurrentCooldown = Mathf.Max(CooldownTime, TransitionTime);
            mActive = false;

            mAudioSource[0].Stop();
            mAudioSource[1].Stop();

            if (mMagnetParticles != null)
            {
                mMagnetParticles.Stop();
            }
        }
    }

    public float Cooldown()
    {
        if (mActive)
        {
            // While active it reports the used share of the duration; afterwards it reports the
            // share of the cooldown still left, so 2.5 of 5 s left gives 0.5.
            return mDuration / MaxDuration;
        }
        return mCurrentCooldown / CooldownTime;
    }

    public bool EnoughPressureToStart()
    {
        if (mInfo)
        {
            float requiredPressure = ConsumedPressurePerSecond * MaxDuration;
            return mInfo.HasEnoughPressure(requiredPressure);
        }
        return false;
    }
}
