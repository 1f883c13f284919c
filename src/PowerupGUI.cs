/*
 * Shows a HUD panel for the current powerup and crossfades a looping powerup track against the
 * score music. PowerupActivated, a static entry that goes through the singleton set in Awake,
 * picks the panel and clip for the powerup type, caches the panel's named child images and resets
 * the countdown and animation state. Update counts the timer down, steps an animation keyed to
 * seconds elapsed since activation, blinks the timer background in the last four seconds and
 * drives two exposed AudioMixer volumes. DeactivateMusicAndUIDisplay jumps to the exit stage, and
 * OnDisable restores the mixer levels read in Start.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Guarantees the AudioSource that Start fetches and configures as the looping powerup track.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class PowerupGUI : MonoBehaviour
{
    /// <summary>
    /// One panel per powerup type; PowerupActivated hides the previously shown one before choosing
    /// the next.
    /// </summary>
    public RectTransform Powerup_DoubleDamage;
    public RectTransform Powerup_LoveTouch;
    public RectTransform Powerup_RapidFire;
    public RectTransform Powerup_Unstoppable;
    public RectTransform Powerup_SplitFire;

    private RectTransform currentPowerup;
    private RectTransform currentTimer;
    private RectTransform currentIcon;
    private RectTransform currentIconRays;
    private Image currentPowerupImg;
    private Image currentTimerImg;
    private Image currentTimerBGImg;
    private Image currentIconImg;
    private Image currentIconRaysImg;
    private bool powerupActive = false;
    /// <summary>
    /// Seconds left, counted down in Update; it goes negative after expiry while the music fade-out
    /// runs.
    /// </summary>
    private float powerupTimer = 0.0f;
    private float powerupLifetime = 0.0f;

    public static PowerupGUI instance = null;

    //Animation
    private int animationState = 0;
    /// <summary>
    /// Threshold in seconds since activation (powerupLifetime minus powerupTimer) that the current
    /// animation stage waits for before advancing.
    /// </summary>
    private float animationStateStartTime = 0.0f;
    /// <summary>
    /// Length in seconds of both music fades; the fade-out starts 0.7 s before the timer reaches
    /// zero and ends 0.7 s after it.
    /// </summary>
    public static readonly float MUSIC_FADE_OVER_TIME = 1.4f;
    private float blinkTime = 0.0f;
    /// <summary>
    /// When set, the countdown uses unscaled time and so keeps running even with a time scale of
    /// zero.
    /// </summary>
    private bool useUnscaledTime = false;

    //Audio
    public AudioClip Audio_DoubleDamage;
    public AudioClip Audio_LoveTouch;
    public AudioClip Audio_RapidFire;
    public AudioClip Audio_Unstoppable;
    public AudioClip Audio_SplitFire;
    [SerializeField]
    private AudioMixer audioMixer;
    AudioSource powerupAudioSource = null;
    /// <summary>
    /// Keeps the countdown running after powerupActive turns false, until the fade back to the
    /// score music completes.
    /// </summary>
    bool musicStillPlaying = false;
    /// <summary>
    /// Base mixer levels in decibels read in Start; every fade is computed relative to them, and
    /// they are written back when the fade-out ends or the component is disabled.
    /// </summary>
    static float musicVolume;
    static float powerupVolume;


    void Awake()
    {
        // The last instance to wake becomes the target of the static methods.
        instance = this;
    }

    void Start()
    {
        // Without a mixer the base volumes keep their default of zero and every music branch in
        // Update is skipped.
        if(instance.audioMixer != null)
        {
            instance.audioMixer.GetFloat("ScoreVolume", out musicVolume);
            instance.audioMixer.GetFloat("PowerupVolume", out powerupVolume);
        }
        powerupAudioSource = GetComponent<AudioSource>();
        powerupAudioSource.loop = true;
        // Plain assignment replaces any handler already set on GameMenuInput.
        GameMenuInput.instance.OnPauseMenueOpend = delegate () { powerupAudioSource.Pause(); };
        GameMenuInput.instance.OnPauseMenueClosed = delegate () { powerupAudioSource.UnPause(); };
    }

    public static void DeactivateMusicAndUIDisplay()
    {
        if(instance == null)
        {
            Debug.LogError("Trying to deactivate powerup gui but no instance exists!");
            return;
        }

        instance.useUnscaledTime = true;
        // Capping the timer at 1.4 s brings the fade-out branch (timer below 0.7) within 0.7 s; a
        // lower timer is kept.
        instance.powerupTimer = Mathf.Min(instance.powerupTimer, MUSIC_FADE_OVER_TIME);
        // Skips the expiry pop of stage 5 and goes to the shrink-out stage; stages further along
        // are left alone.
        if(instance.animationState < 6) { instance.animationState = 6; }
    }

    public static void PowerupActivated(PowerUp.PowerUpParameters powerupParams)
    {
        if(instance == null)
        {
            Debug.LogError("Trying to activate powerup gui but no instance exists!");
            return;
        }
        // Clears an unscaled-time mode left by an earlier deactivation.
        instance.useUnscaledTime = false;
        if(instance.currentPowerup != null)
        {
            instance.currentPowerup.gameObject.SetActive(false);
        }
        switch(powerupParams.PUType)
        {
            case PowerUp.PowerUpType.DoubleDamage:
                instance.currentPowerup = instance.Powerup_DoubleDamage;
                instance.powerupAudioSource.clip = instance.Audio_DoubleDamage;
                break;
            case PowerUp.PowerUpType.LoveRay:
                instance.currentPowerup = instance.Powerup_LoveTouch;
                instance.powerupAudioSource.clip = instance.Audio_LoveTouch;
                break;
            case PowerUp.PowerUpType.RapidFire:
                instance.currentPowerup = instance.Powerup_RapidFire;
                instance.powerupAudioSource.clip = instance.Audio_RapidFire;
                break;
            case PowerUp.PowerUpType.Invulnerable:
                instance.currentPowerup = instance.Powerup_Unstoppable;
                instance.powerupAudioSource.clip = instance.Audio_Unstoppable;
                break;
            case PowerUp.PowerUpType.SplitFire:
                instance.currentPowerup = instance.Powerup_SplitFire;
                instance.powerupAudioSource.clip = instance.Audio_SplitFire;
                break;
            // Unknown types return here with the previous panel hidden and timer and state
            // untouched.
            default: return;
        }
        instance.currentPowerupImg = instance.currentPowerup.GetComponent<Image>();

        instance.powerupTimer = powerupParams.Lifetime;
        instance.powerupLifetime = powerupParams.Lifetime;

        //Animation
        instance.animationState = 0;
        // Stage 0 runs on the next Update regardless of elapsed time and overwrites this with 0.8.
        instance.animationStateStartTime = 0.0f;

        //Init
        RectTransform[] childElements = instance.currentPowerup.GetComponentsInChildren<RectTransform>(true);
        for(int i = 0; i < childElements.Length; i++)
        {
            // Children, inactive ones included, are matched by exact name; Update uses all four
            // without null checks, so each panel needs TimerBG, Timer, Icon and Rays children.
            if(childElements[i].name == "TimerBG") { instance.currentTimerBGImg = childElements[i].GetComponent<Image>(); }
            else if(childElements[i].name == "Timer") { instance.currentTimer = childElements[i]; instance.currentTimerImg = childElements[i].GetComponent<Image>(); }
            else if(childElements[i].name == "Icon") { instance.currentIcon = childElements[i]; instance.currentIconImg = childElements[i].GetComponent<Image>(); }
            else if(childElements[i].name == "Rays") { instance.currentIconRays = childElements[i]; instance.currentIconRaysImg = childElements[i].GetComponent<Image>(); }
        }
        instance.powerupActive = true;
    }

    void Update()
    {
        // While the game menu is open nothing advances, which freezes countdown, animation and
        // fades.
        if(GameMenu.instance != null && GameMenu.instance.gameObject.activeSelf) { return; } //Do nothing when paused.

        if(powerupActive || musicStillPlaying)
        {
            if(useUnscaledTime)
            {
                powerupTimer -= Time.unscaledDeltaTime;
            }
            else
            {
                powerupTimer -= Time.deltaTime;
            }
        }

        if(powerupActive)
        {
            //Powerup Lifetime
            if(powerupTimer <= 0.0f && animationState < 5)
            {
                animationState = 5;
                currentTimerBGImg.enabled = false;
            }
            else
            {
                // Fill is the remaining fraction, e.g. 3 s left of a 10 s lifetime gives 0.3.
                currentTimerImg.fillAmount = powerupTimer / powerupLifetime;
            }

            float timeElapsed = powerupLifetime - powerupTimer;
            // Rays turn at 90 degrees per second of scaled time.
            currentIconRays.localEulerAngles = new Vector3(currentIconRays.localEulerAngles.x,
                currentIconRays.localEulerAngles.y, currentIconRays.localEulerAngles.z + Time.deltaTime * 90.0f);


            //Animation
            if(animationState == 0)
            {
                // Runs on the first Update after activation: kills tweens left from an earlier
                // powerup, fades and bounces the panel in and hides icon and rays; stage 1 is due
                // at 0.8 s.
                animationState++;
                currentPowerup.gameObject.SetActive(true);
                currentTimer.gameObject.SetActive(true);
                currentTimerBGImg.enabled = false;
                currentIcon.gameObject.SetActive(false);
                DOTween.Kill(currentPowerup);
                DOTween.Kill(currentPowerupImg);
                DOTween.Kill(currentIcon);
                DOTween.Kill(currentIconImg);
                currentIconRays.gameObject.SetActive(false);

                currentPowerupImg.color = new Color(1, 1, 1, 0);
                currentPowerupImg.DOColor(Color.white, 0.3f);
                currentPowerup.localScale = Vector3.zero;
                currentPowerup.DOScale(1.0f, 0.5f).SetEase(Ease.InBounce, 2.0f);
                DOTween.Kill(currentIconRaysImg);
                currentIconRaysImg.color = new Color(1, 1, 1, 0);
                animationStateStartTime = 0.8f;
                blinkTime = 0.0f;
            }
            if(animationState == 1 && timeElapsed > animationStateStartTime)
            {
                // The icon fades to 0.8 alpha while shrinking from 8x and the rays fade to 0.3;
                // stage 2 is due at 1.1 s.
                animationState++;
                currentIcon.gameObject.SetActive(true);

                currentIconImg.color = new Color(1, 1, 1, 0);
                currentIconImg.DOColor(new Color(1,1,1,0.8f), 0.3f);
                currentIcon.localScale = Vector3.one * 8.0f;
                currentIcon.DOScale(1.0f, 0.5f).SetEase(Ease.OutExpo);
                currentIconRaysImg.DOFade(0.3f, 0.3f);
                animationStateStartTime += 0.3f;
            }
            if(animationState == 2 && timeElapsed > animationStateStartTime)
            {
                // The panel shakes for one second; stage 3 is due at 2.1 s.
                animationState++;
                currentPowerup.DOShakePosition(1.0f, 30.0f, 13, 120.0f).SetEase(Ease.OutCirc);
                animationStateStartTime += 1.0f;
            }
            if(animationState == 3 && timeElapsed > animationStateStartTime)
            {
                // Starts endless yoyo pulses on icon color, icon scale and rays; stage 4 has no
                // handler and holds until expiry sets stage 5.
                animationState++;

                currentIconImg.color = new Color(1, 1, 1, 0.8f);
                currentIconImg.DOColor(Color.white, 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                currentIcon.localScale = Vector3.one;
                currentIcon.DOScale(1.2f, 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                currentIconRays.gameObject.SetActive(true);
                currentIconRaysImg.color = new Color(1, 1, 1, 0.3f);
                currentIconRaysImg.DOFade(1.0f, 1.0f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
            }
            if(animationState == 5 && timeElapsed > animationStateStartTime)
            {
                // Killing with completion snaps the pulsing icon color to its end before the final
                // pop; stage 6 follows 0.2 s later.
                animationState++;
                currentPowerup.DOShakePosition(0.5f, 10.0f, 15, 120.0f);
                DOTween.Kill(currentIconImg, true);
                DOTween.Kill(currentIcon);
                currentIcon.DOScale(2.0f, 0.3f).SetLoops(1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                currentIconRaysImg.DOFade(0.0f, 0.3f);
                animationStateStartTime = timeElapsed + 0.2f;
            }
            if(animationState == 6 && timeElapsed > animationStateStartTime)
            {
                // The panel shrinks and fades over one second; stage 7 hides it after 0.95 s.
                animationState++;
                currentPowerup.DOScale(0.0f, 1.0f).SetEase(Ease.InBounce);
                currentPowerupImg.color = Color.white;
                currentPowerupImg.DOColor(new Color(1, 1, 1, 0.0f), 1.0f);
                currentIcon.localScale = Vector3.one;
                animationStateStartTime = timeElapsed + 0.95f;
            }
            if(animationState == 7 && timeElapsed > animationStateStartTime)
            {
                animationState++;
                // Stage 8 is terminal; only the music fade-out may still be running.
                currentPowerup.gameObject.SetActive(false);
                powerupActive = false;
            }

            // In the last 4 s the background stays off for (timer*0.1)^2 + 0.05 s and on for 0.07
            // s, so the off gap is 0.21 s at 4 s left and 0.06 s at 1 s left.
            if(powerupTimer > 0.0f && powerupTimer <= 4.0f)
            {
                blinkTime += Time.deltaTime;

                if(!currentTimerBGImg.enabled)
                {
                    if(blinkTime > powerupTimer * 0.1f * (powerupTimer * 0.1f) + 0.05f)
                    {
                        currentTimerBGImg.enabled = true;
                        blinkTime = 0.0f;
                    }
                }
                else
                {
                    if(blinkTime > 0.07f)
                    {
                        currentTimerBGImg.enabled = false;
                        blinkTime = 0.0f;
                    }
                }
            }

            //Music
            if(audioMixer != null)
            {
                // During the first 1.4 s the score level falls along a cube curve toward -80 dB
                // and the powerup track rises from 10 dB below its base; with 0 dB bases and scale
                // 0.5 they sit at -10 dB and -5 dB.
                if(timeElapsed > 0 && timeElapsed < MUSIC_FADE_OVER_TIME)
                {
                    musicStillPlaying = true;
                    if(!powerupAudioSource.isPlaying)
                    {
                        powerupAudioSource.Play();
                    }
                    float scale = timeElapsed / MUSIC_FADE_OVER_TIME;
                    // Within 10% of the end the scale snaps to 1 so the last frames land on the
                    // target levels.
                    if(Mathf.Abs(1.0f - scale) < 0.1f) { scale = 1.0f; }
                    audioMixer.SetFloat("ScoreVolume", Mathf.Min(-scale * scale * scale * (80.0f + musicVolume) + musicVolume, musicVolume));
                    audioMixer.SetFloat("PowerupVolume", Mathf.Min((-10.0f + powerupVolume) + scale * 10.0f, powerupVolume));
                }
                else if(powerupTimer > 0.7f)
                {
                    float volume;
                    instance.audioMixer.GetFloat("ScoreVolume", out volume);
                    if(volume > -79.0f)
                    {
                        audioMixer.SetFloat("ScoreVolume", -80.0f);
                        audioMixer.SetFloat("PowerupVolume", powerupVolume);
                    }
                }
            }
        }

        // Runs from 0.7 s before expiry to 0.7 s after, also once powerupActive is false, which is
        // why musicStillPlaying keeps the timer counting.
        if(audioMixer != null && musicStillPlaying && powerupTimer < 0.7f)
        {
            // Below -0.7 s the fade is done: base levels return and the track stops.
            if(powerupTimer < -MUSIC_FADE_OVER_TIME + 0.7f)
            {
                musicStillPlaying = false;
                audioMixer.SetFloat("ScoreVolume", musicVolume);
                audioMixer.SetFloat("PowerupVolume", powerupVolume);
                if(powerupAudioSource.isPlaying)
                {
                    powerupAudioSource.Stop();
                }
            }
            else
            {
                // scale goes from 0 at 0.7 s left to 1 at -0.7 s; at 0 s it is 0.5, putting the
                // score 5 dB under base and, with a 0 dB base, the powerup at -10 dB.
                float scale = -(powerupTimer - 0.7f) / MUSIC_FADE_OVER_TIME;
                if(Mathf.Abs(1.0f - scale) < 0.1f) { scale = 1.0f; }
                audioMixer.SetFloat("ScoreVolume", Mathf.Min((-10.0f + scale * 10.0f) + musicVolume, musicVolume));
                audioMixer.SetFloat("PowerupVolume", Mathf.Min(-scale * scale * scale * (80.0f + powerupVolume) + powerupVolume, powerupVolume));
            }
        }
    }

    /// <summary>
    /// Restores the base levels so disabling mid-fade leaves no track muted.
    /// </summary>
    void OnDisable()
    {
        if(audioMixer != null)
        {
            audioMixer.SetFloat("ScoreVolume", musicVolume);
            audioMixer.SetFloat("PowerupVolume", powerupVolume);
        }
    }
}
