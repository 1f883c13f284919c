/*
 * Drives one player's on-screen panel. It sizes the health and pressure bars from the player's
 * maxima and masks them to the current fraction. It floats a damage or heal number, flashes a red
 * loss bar on large drops, pops warning signs and plays pressure audio. Each Update counts down
 * the shared timers, then calls UpdatePlayerGUI with the matching PlayerInformation, which
 * compares against the health and pressure stored on the previous call. Awake registers the
 * component in the static playerOne or playerTwo field; the static helpers and the two-player
 * checks go through those fields. Attachment slots are filled by RegisterCooldown, and Update then
 * polls each ICooldown to switch a slot's icon between ready, cooling down and short of pressure.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using TMPro;

public class PlayerInfoGUI : MonoBehaviour
{
    /// <summary>
    /// Fraction of maximum health below which health counts as low. It drives the health glow and
    /// sign, and the health-transfer hint compares both players against it.
    /// </summary>
    public static readonly float HEALTH_LOW_THRESHOLD = 0.25f;
    /// <summary>
    /// Half period of the glow blink. blinkingDeltaTime cycles over 0 to 0.6 seconds, so a glow is
    /// on for the first 0.3 and off for the next 0.3.
    /// </summary>
    private static readonly float BLINK_DURATION = .3f;
    /// <summary>
    /// Seconds a warning sign waits, after its hide animation starts, before it may pop up again.
    /// </summary>
    private static readonly float SIGN_COOLDOWN = 3f;
    private static readonly float PULSE_DURATION = 1f;
    /// <summary>
    /// How long the red loss bar stays after a large drop. (int)(1.5 / 0.1) gives 15 color loops of
    /// 0.1 seconds each.
    /// </summary>
    private static readonly float SUBTRACTION_BAR_DURATION = 1.5f;
    private static readonly float SUBTRACTION_BAR_BLINK_DURATION = .1f;
    /// <summary>
    /// A drop of more than this many units between two updates, in health or in pressure, triggers
    /// the red loss bar.
    /// </summary>
    private static readonly float SUBTRACTION_BAR_BLINK_THRESHOLD = 3f;

    /// <summary>
    /// Dim white at about 18 percent opacity, used for the control label of a slot that cannot be
    /// used.
    /// </summary>
    private static readonly Color CONTROL_DISABLED_COLOR = new Color(1f, 1f, 1f, .176f);

    /// <summary>
    /// Set in Awake from PlayerNumber. Static helpers and the health-transfer check reach both
    /// panels through these two fields.
    /// </summary>
    public static PlayerInfoGUI playerOne;
    public static PlayerInfoGUI playerTwo;

    /// <summary>
    /// Set in Start; it lets Update make one final refresh after the player dies, while the death
    /// cam runs. Nothing in this class sets it back to true.
    /// </summary>
    private bool oneLastUpdateOnPlayerDeath = false;

    public PlayerInformation.PlayerNumber PlayerNumber = PlayerInformation.PlayerNumber.one;

    /// <summary>
    /// Runs from 0 up to 2 * BLINK_DURATION and wraps in Update. Glows are shown while it is below
    /// BLINK_DURATION.
    /// </summary>
    private float blinkingDeltaTime = 0f;

    /// <summary>
    /// Health and pressure from the previous UpdatePlayerGUI call. Every change test in that method
    /// compares against these, and they are stored at its end.
    /// </summary>
    private float previousHealth;
    private float previousPressure;
    /// <summary>
    /// Seconds left on the red loss bar for health or pressure; the bar is hidden once the value
    /// reaches zero or less.
    /// </summary>
    private float previousHealthDeltaTime = 0f;
    private float previousPressureDeltaTime = 0f;

    public RectTransform HealthLowSign;
    public RectTransform PressureLowSign;
    public Image HealthLowSignImage;
    public Image PressureLowSignImage;
    /// <summary>
    /// Sign states: 0 or slightly below means ready to show, -1 means shown, and a positive value
    /// is the countdown after hiding started. Update only counts down positive values.
    /// </summary>
    private float healthLowSignCooldown = 0f;
    private float pressureLowSignCooldown = 0f;

    public Text HitText;
    /// <summary>
    /// Amount shown in HitText. Consecutive changes of the same sign are summed into it while the
    /// text is still animating.
    /// </summary>
    private float currentHitAmount = 0;
    private RectTransform HitTextRect;
    public Text GoldText;

    /// <summary>
    /// Time.time at which HitText starts to fade out; 0 means no fade is scheduled.
    /// </summary>
    private float hideDamageTextAtTime = 0f;
    /// <summary>
    /// Sign of the last number shown. A change of the other sign restarts the text instead of
    /// adding to it.
    /// </summary>
    private bool lastChangeWasDamage = false;

    public Image FrontCooldown;
    public Image RearCooldown;
    public Image TopCooldown;
    public Image BottomCooldown;

	[Header("Special Attachments")]
	public RectTransform PanelRoot_Specials;
    /// <summary>
    /// Per-slot arrays: indices 0 to 3 are the front, rear, top and bottom mounts, and index 4 is
    /// the gun mount. Arrays sized 4 cover only the cooldown slots 0 to 3.
    /// </summary>
    public GameObject[] Attachments = new GameObject[4];
	private bool PanelSpecial_Visible = false;

    public Image[] AttachmentEmpty = new Image[4];
    public Image[] AttachmentScales = new Image[4];
    public Image[] AttachmentFill = new Image[4];
    public Image[] AttachmentFull = new Image[4];
    public Image[] AttachmentIcon = new Image[5];
    /// <summary>
    /// Stays -1 until the first RegisterCooldown call, which reads the level and resets the slot
    /// visuals once.
    /// </summary>
    private int _currentBuggyLevel = -1;
    public Image[] AttachmentFieldEmpty = new Image[5];
    public Image[] AttachmentFieldActive = new Image[5];
    public Image[] AttachmentFieldDisabled = new Image[5];
    public Image[] AttachmentSlotSelectionMarker = new Image[5];
    public Image[] AttachmentStarBG = new Image[5];
    public Image[] AttachmentStars = new Image[5];

    public TextMeshProUGUI HealthTransferKeyTip;
    public Text BuggyLevel;
	
	[HideInInspector]
	public ICooldown[] AttachmentCooldown = new ICooldown[4];
    /// <summary>
    /// Marks a slot as disabled because it was cooling down, so ActivateIcon plays the ready sound
    /// only when leaving that state and not when pressure returns.
    /// </summary>
    private bool[] AttachmentDisabledBecauseOfCooldown = new bool[5];
    /// <summary>
    /// Time.time of each slot's last icon state change. Update ignores new states for
    /// STATE_SWITCH_TIME_THRESHOLD seconds after it, so a value hovering near a limit does not
    /// flicker the icon.
    /// </summary>
    private float[] lastStateSwtichTime = new float[4];
    private float STATE_SWITCH_TIME_THRESHOLD = .5f;

    public TextMeshProUGUI[] AttachmentControls = new TextMeshProUGUI[5];
    public AudioSource[] AttachmentReadySound = new AudioSource[5];
    public Sprite[] AttachmentStarMaterial = new Sprite[3];
    
    public RectTransform PressureBG;
    public RectTransform PressureFill;
    public RectTransform PressureFillRed;
    public RectTransform PressureFillMask;
    public RectTransform PressureFillRedMask;
    public RectTransform PressureLines;
    public RectTransform PressureGlow;
    public RectTransform PressureNeedle;

    public RectTransform HealthBG;
    public RectTransform HealthFill;
    public RectTransform HealthFillRed;
    public RectTransform HealthFillMask;
    public RectTransform HealthFillRedMask;
    public RectTransform HealthLines;
    public RectTransform HealthGlow;

    private Image PressureFillRedImage;
    private Image HealthFillRedImage;

    /// <summary>
    /// Pixels that the maximum value adds above the fixed zero height; the fill masks scale from
    /// these.
    /// </summary>
    private float pressureHeight;
    private float healthHeight;
    public float PixelsPerPressureUnit = 1.0f;
    public float PixelsPerHealthUnit = 1.0f;

    private static readonly float pressureZeroHeight = 90f;
    private static readonly float pressureLinesZeroHeight = -15f;
    private static readonly float pressureMaskZeroHeight = 15f;

    private static readonly float healthZeroHeight = 80f;
    private static readonly float healthLinesZeroHeight = -25f;
    private static readonly float healthMaskZeroHeight = 15f;

    [SerializeField]
    private float NeedleAngleOptimalPressure;
    [SerializeField]
    private float NeedleAngleLowPressure;
    /// <summary>
    /// Seconds until the needle may start its next jitter tween; counted down in Update.
    /// </summary>
    private float needleTweenCooldown = 0f;

    public float PressureWarningSoundThreshold = .2f;

    public float PressureReplenishSoundThreshold = .8f;

    public AudioSource audioLowPressureWarning;
    public AudioSource audioLowPressure;
    public AudioSource audioPressureReplenishing;
    /// <summary>
    /// Full volume of the warning clip, captured in Start. The fade logic compares against it to
    /// tell a full-volume clip from one that is fading.
    /// </summary>
    private float audioLowPressureWarningVolume;
    public float audioLowPressureWarningFadeoutSpeed = .2f;
    /// <summary>
    /// Latch set when the low-pressure clip plays and cleared when the replenish clip plays, so
    /// each plays once per low-pressure episode.
    /// </summary>
    private bool lowPressureSoundPlayed = false;

    /// <summary>
    /// Pan amount in two-player mode: player one's clips go left by this value and player two's go
    /// right.
    /// </summary>
    public float twoPlayerStereoPan = 0.625f;

    private RectTransform mRt;

    public CanvasGroup healthTransfer;

    /// <summary>
    /// Per slot: whether a cooldown source was registered, and whether any attachment was
    /// registered at all. ShowRefillBars uses both, and ClearSpecialsUI resets indices 0 to 3.
    /// </summary>
    private bool[] hasCooldownInterface = new bool[5];
    private bool[] hasSpecialInstalled = new bool[5];

    /// <summary>
    /// Last state given to SetVisible, read back by IsVisible.
    /// </summary>
    private bool visible;

    private void Awake()
    {        
        // Cached for SetVisible, which slides this panel.
        mRt = GetComponent<RectTransform>();

        // Registering in Awake makes playerOne and playerTwo available before other components'
        // Start methods run. ClearSpecialsUI then parks the specials panel off screen until the
        // first attachment registers.
        initInstances();
        ClearSpecialsUI();
    }

    private void initInstances()
    {
        // A PlayerNumber that is neither one nor two registers nothing.
        if (PlayerNumber == PlayerInformation.PlayerNumber.one)
        {
            playerOne = this;
        }
        if (PlayerNumber == PlayerInformation.PlayerNumber.two)
        {
            playerTwo = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        // The red fill images are cached so the loss-bar blink can tween their color.
        PressureFillRedImage = PressureFillRed.GetComponent<Image>();
        HealthFillRedImage = HealthFillRed.GetComponent<Image>();

        // The warning clip is optional; its configured volume is kept as the full level.
        if (audioLowPressureWarning != null)
        {
            audioLowPressureWarningVolume = audioLowPressureWarning.volume;
        }

        KeyTipManager.Instance.UpdateDynamicKeys();
        // Arms the single refresh after death that Update performs.
        oneLastUpdateOnPlayerDeath = true;

        // Pans the pressure sounds when a second player is already active at start.
        if (PressureInputManager.PlayerTwoActive)
        {
            SetTwoPlayerAudio(true);
        }

        // Damage red with alpha 0, so the hit number stays invisible until a change fades it in.
        HitText.color = new Color(1f,.36f,.36f,0f);
        HitTextRect = HitText.GetComponent<RectTransform>();

        // Each selection marker bobs forever, moving to y -60 and back in 0.3-second legs. It
        // stays hidden until SetSlotSelectionMarker enables it, so it appears already in motion.
        foreach (Image image in AttachmentSlotSelectionMarker)
        {
            image.rectTransform.DOAnchorPosY(-60, .3f)
                .SetLoops(-1, LoopType.Yoyo)
                .SetEase(Ease.OutBack);   
            image.enabled = false;
        }

        // Clears the health-transfer hint to alpha 0.
        StartHealthTransferAnimation(false);
    }

    private void SetPressureAmount(float absolutePressure)
    {
        // Sets the height of every pressure bar element from the maximum pressure. The current
        // amount is shown by setPressureFill through the mask, not by resizing.
        pressureHeight = absolutePressure * PixelsPerPressureUnit;
        if (PressureBG != null)
        {
            PressureBG.sizeDelta = new Vector2(PressureBG.rect.width, pressureZeroHeight + pressureHeight);
        }
        if (PressureFill != null)
        {
            PressureFill.sizeDelta = new Vector2(PressureFill.rect.width, pressureZeroHeight + pressureHeight);
        }
        if (PressureFillRed != null)
        {
            PressureFillRed.sizeDelta = new Vector2(PressureFillRed.rect.width, pressureZeroHeight + pressureHeight);
        }
        if (PressureLines != null)
        {
            PressureLines.sizeDelta = new Vector2(PressureLines.rect.width, pressureLinesZeroHeight + pressureHeight);
        }
        if (PressureGlow != null)
        {
            PressureGlow.sizeDelta = new Vector2(PressureGlow.rect.width, pressureZeroHeight + pressureHeight);
        }
    }

    /// <summary>
    /// Pulls the mask's top edge down by the empty share of the bar. For example, pressureHeight
    /// 100 and factor 0.25 give offsetMax.y = -15 - 100 * 0.75 = -90. A factor of 1 leaves only the
    /// fixed 15.
    /// </summary>
    private void setPressureFill(float factor)
    {
        if (PressureFillMask != null)
        {
            PressureFillMask.offsetMax = new Vector2(PressureFillMask.offsetMax.x, -pressureMaskZeroHeight - pressureHeight * (1f-factor));
        }
    }

    /// <summary>
    /// Same mask rule for the red loss bar. It is given the previous fraction, so the lost part
    /// shows above the current fill.
    /// </summary>
    private void setPressureFillRed(float factor)
    {
        if (PressureFillRedMask != null)
        {
            PressureFillRedMask.offsetMax = new Vector2(PressureFillRedMask.offsetMax.x, -pressureMaskZeroHeight - pressureHeight * (1f - factor));
        }
    }

    /// <summary>
    /// Health counterpart of SetPressureAmount, using its own zero heights.
    /// </summary>
    private void SetHealthAmount(float absoluteHealth)
    {
        healthHeight = absoluteHealth * PixelsPerHealthUnit;
        if (HealthBG != null)
        {
            HealthBG.sizeDelta = new Vector2(HealthBG.rect.width, healthZeroHeight + healthHeight);
        }
        if (HealthFill != null)
        {
            HealthFill.sizeDelta = new Vector2(HealthFill.rect.width, healthZeroHeight + healthHeight);
        }
        if (HealthFillRed != null)
        {
            HealthFillRed.sizeDelta = new Vector2(HealthFillRed.rect.width, healthZeroHeight + healthHeight);
        }
        if (HealthLines != null)
        {
            HealthLines.sizeDelta = new Vector2(HealthLines.rect.width, healthLinesZeroHeight + healthHeight);
        }
        if (HealthGlow != null)
        {
            HealthGlow.sizeDelta = new Vector2(HealthGlow.rect.width, healthZeroHeight + healthHeight);
        }
    }

    /// <summary>
    /// Health counterpart of setPressureFill; for example, healthHeight 200 and factor 0.5 give -15
    /// - 100 = -115.
    /// </summary>
    private void setHealthFill(float factor)
    {
        if (HealthFillMask != null)
        {
            HealthFillMask.offsetMax = new Vector2(HealthFillMask.offsetMax.x, -healthMaskZeroHeight - healthHeight * (1f - factor));
        }
    }

    private void setHealthFillRed(float factor)
    {
        if (HealthFillRedMask != null)
        {
            HealthFillRedMask.offsetMax = new Vector2(HealthFillRedMask.offsetMax.x, -healthMaskZeroHeight - healthHeight * (1f - factor));
        }
    }

    private void UpdatePlayerGUI(PlayerInformation playerInfo)
    {
        // Fractions of the maximum. Resizing sets healthHeight and pressureHeight, which the fill
        // masks then read, so the size calls must come before the fill calls.
        float healthFactor = playerInfo.Health / playerInfo.MaxHealth;
        float pressureFactor = playerInfo.Pressure / playerInfo.MaxPressure;

        SetPressureAmount(playerInfo.MaxPressure);
        setPressureFill(pressureFactor);
        SetHealthAmount(playerInfo.MaxHealth);
        setHealthFill(healthFactor);

        // Gold is shown truncated toward zero, and only while the text is active in the hierarchy.
        if (GoldText.gameObject.activeInHierarchy)
        {
            GoldText.text = ((int)playerInfo.Gold).ToString();
        }

        // Fades the number out once 1.5 seconds pass without a change.
        if (hideDamageTextAtTime != 0f && Time.time > hideDamageTextAtTime)
        {
            HitText.DOFade(0f, .4f);
            hideDamageTextAtTime = 0f;
        }

        if (previousHealth != playerInfo.Health)
        {
            if (previousHealth > playerInfo.Health)
            {
                // Each new damage pushes the fade-out time 1.5 seconds further.
                HitText.color = new Color(1f,.36f,.36f,0f);
                hideDamageTextAtTime = Time.time + 1.5f;

                // While a damage number is still moving or fading, the new loss is added to it: -2
                // followed by a further 1.5 shows "-3".
                if(lastChangeWasDamage && (DOTween.IsTweening(HitTextRect) || DOTween.IsTweening(HitText))) {
                    currentHitAmount += (previousHealth - playerInfo.Health);                      
                    // Below 1, one decimal is kept by truncation, so 0.37 shows "-0.3". From 1 up
                    // only the whole part is shown, so 2.8 shows "-2".
                    if(currentHitAmount < 1) {
                        HitText.text = "-" + (Mathf.FloorToInt(currentHitAmount * 10) / 10.0f);
                    } else {
                        HitText.text = "-" + Mathf.FloorToInt(currentHitAmount);    
                    }
                    HitText.DOFade(1f,.1f);
                } else {
                    // Otherwise the text restarts. Running tweens are finished and killed so they
                    // don't fight the new ones, and the text drops from y 36 to -32 over one
                    // second at 0.6 scale.
                    currentHitAmount = (previousHealth - playerInfo.Health);  
                    HitText.DOComplete();
                    HitText.DOKill();
                    HitTextRect.DOComplete();
                    HitTextRect.DOKill();
                    HitTextRect.localScale = Vector3.one * .6f;
                    if(currentHitAmount < 1) {
                        HitText.text = "-" + (Mathf.FloorToInt(currentHitAmount * 10) / 10.0f);
                    } else {
                        HitText.text = "-" + Mathf.FloorToInt(currentHitAmount);    
                    }               

                    HitTextRect.anchoredPosition = new Vector2(-4f, 36f);
                    HitText.DOFade(1f,.1f);
                    HitTextRect.DOAnchorPosY(-32f, 1f);
                    lastChangeWasDamage = true;
                }
            } 
            else if(previousHealth < playerInfo.Health) {
                // Heals mirror the damage branch in green with a plus sign. They add up only while
                // the number on screen is a heal.
                HitText.color = new Color(.52f,.84f,.2f,0f);
                hideDamageTextAtTime = Time.time + 1.5f;

                if(!lastChangeWasDamage && (DOTween.IsTweening(HitTextRect) || DOTween.IsTweening(HitText))) {
                    currentHitAmount += (playerInfo.Health - previousHealth);
                    if(currentHitAmount < 1) {
                        HitText.text = "+" + (Mathf.FloorToInt(currentHitAmount * 10) / 10.0f);
                    } else {
                        HitText.text = "+" + Mathf.FloorToInt(currentHitAmount);    
                    }
                    HitText.DOFade(1f,.1f);
                } else {
                    currentHitAmount = (playerInfo.Health - previousHealth);  
                    HitText.DOComplete();
                    HitText.DOKill();
                    HitTextRect.DOComplete();
                    HitTextRect.DOKill();
                    HitTextRect.localScale = Vector3.one * .6f;
                    if(currentHitAmount < 1) {
                        HitText.text = "+" + (Mathf.FloorToInt(currentHitAmount * 10) / 10.0f);
                    } else {
                        HitText.text = "+" + Mathf.FloorToInt(currentHitAmount);    
                    }               

                    HitTextRect.anchoredPosition = new Vector2(-4f, 36f);
                    HitText.DOFade(1f,.1f);
                    HitTextRect.DOAnchorPosY(-32f, 1f);
                    lastChangeWasDamage = false;
                }
            }
        }

        if (previousHealthDeltaTime > 0)
        {
            previousHealthDeltaTime -= Time.deltaTime;
        }
        // The loss bar hides once its time runs out.
        if (previousHealthDeltaTime <= 0)
        {
            HealthFillRed.gameObject.SetActive(false);
        }
        // On the first large drop the red bar appears at the previous health fraction and blinks
        // from white to red. For example, with MaxHealth 100 and health going from 50 to 40, the
        // drop of 10 exceeds 3, so the red bar reaches 0.5 while the fill shows 0.4.
        if ((previousHealth - playerInfo.Health > SUBTRACTION_BAR_BLINK_THRESHOLD) && previousHealthDeltaTime <= 0)
        {
            HealthFillRed.gameObject.SetActive(true);
            setHealthFillRed(previousHealth / playerInfo.MaxHealth);
            previousHealthDeltaTime = SUBTRACTION_BAR_DURATION;
            HealthFillRedImage.color = Color.white;
            HealthFillRedImage.DOColor(Color.red, SUBTRACTION_BAR_BLINK_DURATION)
                .SetLoops((int)(SUBTRACTION_BAR_DURATION/ SUBTRACTION_BAR_BLINK_DURATION))
                .SetEase(Ease.Flash);
        }
        // A large drop while the bar is shown restarts its timer and blink, but the red bar keeps
        // the fraction set by the first drop. The block above sets the timer, so this also runs in
        // that same call.
        if ((previousHealth - playerInfo.Health > SUBTRACTION_BAR_BLINK_THRESHOLD) && previousHealthDeltaTime > 0)
        {
            previousHealthDeltaTime = SUBTRACTION_BAR_DURATION;
            HealthFillRedImage.color = Color.white;
            HealthFillRedImage.DOKill();
            HealthFillRedImage.DOColor(Color.red, SUBTRACTION_BAR_BLINK_DURATION)
                .SetLoops((int)(SUBTRACTION_BAR_DURATION / SUBTRACTION_BAR_BLINK_DURATION))
                .SetEase(Ease.Flash);
        }

        if (previousPressureDeltaTime > 0)
        {
            previousPressureDeltaTime -= Time.deltaTime;
        }
        if (previousPressureDeltaTime <= 0)
        {
            PressureFillRed.gameObject.SetActive(false);
        }
        // Pressure mirrors the health loss bar, with a bounce ease.
        if ((previousPressure - playerInfo.Pressure > SUBTRACTION_BAR_BLINK_THRESHOLD) && previousPressureDeltaTime <= 0)
        {
            PressureFillRed.gameObject.SetActive(true);
            setPressureFillRed(previousPressure / playerInfo.MaxPressure);
            previousPressureDeltaTime = SUBTRACTION_BAR_DURATION;
            PressureFillRedImage.color = Color.white;
            PressureFillRedImage.DOColor(Color.red, SUBTRACTION_BAR_BLINK_DURATION)
                .SetLoops((int)(SUBTRACTION_BAR_DURATION / SUBTRACTION_BAR_BLINK_DURATION))
                .SetEase(Ease.InOutBounce);
        }
        if ((previousPressure - playerInfo.Pressure > SUBTRACTION_BAR_BLINK_THRESHOLD) && previousPressureDeltaTime > 0)
        {
            previousPressureDeltaTime = SUBTRACTION_BAR_DURATION;
            PressureFillRedImage.color = Color.white;
            PressureFillRedImage.DOKill();
            PressureFillRedImage.DOColor(Color.red, SUBTRACTION_BAR_BLINK_DURATION)
                .SetLoops((int)(SUBTRACTION_BAR_DURATION / SUBTRACTION_BAR_BLINK_DURATION))
                .SetEase(Ease.InOutBounce);
        }

        // Low health: the glow blinks with blinkingDeltaTime, and the sign pops in once its state
        // allows it.
        if (healthFactor < HEALTH_LOW_THRESHOLD)
        {
            if (blinkingDeltaTime < BLINK_DURATION)
            {
                HealthGlow.gameObject.SetActive(true);
            }
            else
            {
                HealthGlow.gameObject.SetActive(false);
            }
            // The sign shows only from the ready state (0 down to just above -1), and -1 then
            // records it as shown so it isn't replayed. Player one's sign swings in from -70
            // degrees and player two's from 70, settling with an elastic ease.
            if (healthLowSignCooldown <= 0 && healthLowSignCooldown > -1f)
            {
                HealthLowSignImage.enabled = true;
                if (playerInfo.playerNumber == PlayerInformation.PlayerNumber.one)
                {
                    HealthLowSign.localEulerAngles = new Vector3(0f, 0f, -70f);
                }
                else
                {
                    HealthLowSign.localEulerAngles = new Vector3(0f, 0f, 70f);
                }
                HealthLowSign.DORotate(new Vector3(0f, 0f, 0f), 1f).SetEase(Ease.OutElastic);
                HealthLowSignImage.DOFade(1f, .2f);
                healthLowSignCooldown = -1f;
            }
        }
        else
        {
            // When health is no longer low, a shown sign (-1) rotates away, fades after 0.4
            // seconds, and starts the SIGN_COOLDOWN countdown.
            HealthGlow.gameObject.SetActive(false);
            if (healthLowSignCooldown <= -1f)
            {
                if (playerInfo.playerNumber == PlayerInformation.PlayerNumber.one)
                {
                    // 290 degrees is the same angle as the -70 it swung in from.
                    HealthLowSign.DORotate(new Vector3(0f, 0f, 290f), 1f);
                }
                else
                {
                    HealthLowSign.DORotate(new Vector3(0f, 0f, 70f), 1f);
                }
                HealthLowSignImage.DOFade(0f, .2f).SetDelay(.4f);
                healthLowSignCooldown = SIGN_COOLDOWN;
            }
        }
        // With 1 to 2 seconds left, which is after the 0.6-second fade has ended, the image is
        // switched off.
        if (healthLowSignCooldown > 1 && healthLowSignCooldown < 2)
        {
            HealthLowSignImage.enabled = false;
        }

        // The pressure sign and glow follow IsSlowedDown, not pressureFactor. The sign uses the
        // same state values as the health sign.
        if (playerInfo.IsSlowedDown)
        {
            if (blinkingDeltaTime < BLINK_DURATION)
            {
                PressureGlow.gameObject.SetActive(true);
            }
            else
            {
                PressureGlow.gameObject.SetActive(false);
            }
            if (pressureLowSignCooldown <= 0 && pressureLowSignCooldown > -1f)
            {
                PressureLowSignImage.enabled = true;
                if (playerInfo.playerNumber == PlayerInformation.PlayerNumber.one)
                {
                    PressureLowSign.localEulerAngles = new Vector3(0f, 0f, -70f);
                }
                else
                {
                    PressureLowSign.localEulerAngles = new Vector3(0f, 0f, 70f);
                }
                PressureLowSign.DORotate(new Vector3(0f, 0f, 0f), 1f).SetEase(Ease.OutElastic);
                PressureLowSignImage.DOFade(1f, .2f);
                pressureLowSignCooldown = -1f;
            }

            if (PressureNeedle != null)
            {
                // Every 0.2 seconds the needle tweens to the low-pressure angle plus a random
                // offset of up to 15 degrees either way, so it trembles.
                if (needleTweenCooldown < .01f)
                {
                    PressureNeedle.DORotate(new Vector3(0f, 0f, NeedleAngleLowPressure + Random.Range(-15f, 15f)), .2f).SetEase(Ease.InOutBounce);
                    needleTweenCooldown = .2f;
                }
            }

            if (audioLowPressureWarning != null)
            {
                // A warning still at full volume is faded out. The exact volume match keeps the
                // fade from restarting while it is already fading.
                if (audioLowPressureWarning.isPlaying && !lowPressureSoundPlayed && (audioLowPressureWarning.volume == audioLowPressureWarningVolume))
                {
                    audioLowPressureWarning.DOFade(0f, audioLowPressureWarningFadeoutSpeed);
                }
            }

            // The low-pressure clip plays once per episode: only when a replenish source is
            // assigned and neither clip is playing.
            if (audioLowPressure != null)
            {
                if (!audioLowPressure.isPlaying)
                {
                    if (audioPressureReplenishing != null)
                    {
                        if (!audioPressureReplenishing.isPlaying)
                        {
                            if (!lowPressureSoundPlayed)
                            {
                                audioLowPressure.Play();
                                lowPressureSoundPlayed = true;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            PressureGlow.gameObject.SetActive(false);
            if (pressureLowSignCooldown <= -1f)
            {
                if (playerInfo.playerNumber == PlayerInformation.PlayerNumber.one)
                {
                    PressureLowSign.DORotate(new Vector3(0f, 0f, 290f), 1f);
                }
                else
                {
                    PressureLowSign.DORotate(new Vector3(0f, 0f, 70f), 1f);
                }
                PressureLowSignImage.DOFade(0f, .2f).SetDelay(.4f);
                pressureLowSignCooldown = SIGN_COOLDOWN;
            }

            if (PressureNeedle != null)
            {
                // Same jitter as above, but around the optimal angle.
                if (needleTweenCooldown < .01f)
                {
                    PressureNeedle.DORotate(new Vector3(0f, 0f, NeedleAngleOptimalPressure + Random.Range(-15f, 15f)), .2f).SetEase(Ease.InOutBounce);
                    needleTweenCooldown = .2f;
                }
            }

            // Below the warning threshold the warning is set back to full volume, which cancels
            // any fade in progress, and started when it is not playing.
            if (pressureFactor < PressureWarningSoundThreshold)
            {
                if (audioLowPressureWarning != null)
                {
                    audioLowPressureWarning.DOKill();
                    audioLowPressureWarning.volume = audioLowPressureWarningVolume;
                    if (!audioLowPressureWarning.isPlaying)
                    {
                        audioLowPressureWarning.Play();
                    }
                }
            }
            else
            {
                if (audioLowPressureWarning != null)
                {
                    // Above the threshold a playing warning fades out. The 0.01 tolerance starts
                    // the fade only near full volume, so a running fade isn't restarted every
                    // frame.
                    if (audioLowPressureWarning.isPlaying && (audioLowPressureWarning.volume >= (audioLowPressureWarningVolume - 0.01f)))
                    {
                        audioLowPressureWarning.DOFade(0f, audioLowPressureWarningFadeoutSpeed);
                    }
                }
            }

            // The replenish clip plays when pressure is above the threshold and rising after a
            // low-pressure episode, and it clears the latch.
            if ((pressureFactor > PressureReplenishSoundThreshold) && previousPressure < playerInfo.Pressure && lowPressureSoundPlayed)
            {
                if (audioPressureReplenishing != null)
                {
                    if (!audioPressureReplenishing.isPlaying)
                    {
                        audioPressureReplenishing.Play();
                        lowPressureSoundPlayed = false;
                    }
                }
            }
        }
        if (pressureLowSignCooldown > 1 && pressureLowSignCooldown < 2)
        {
            PressureLowSignImage.enabled = false;
        }

        // Stored last so the next call compares against this call's values.
        previousHealth = playerInfo.Health;
        previousPressure = playerInfo.Pressure;

        // The hint shows on this player's panel when both players are alive, both panels have a
        // hint group, the other player is below the low-health fraction and this one is above it.
        if (PlayerInformation.BothPlayersAlive && (playerOne.healthTransfer != null) && (playerTwo.healthTransfer != null)
            && playerInfo.OtherPlayer.Health < playerInfo.OtherPlayer.MaxHealth * HEALTH_LOW_THRESHOLD && healthFactor > HEALTH_LOW_THRESHOLD)
        {
            // Do notification stuff only if its not done already
            if (!DOTween.IsTweening(healthTransfer))
            {
                StartHealthTransferAnimation(true);
            }
        }
        else
        {
            // The reset runs only while the pulse is active, not on every frame.
            if (DOTween.IsTweening(healthTransfer))
            {
                StartHealthTransferAnimation(false);
            }
        }
    }

    /// <summary>
    /// Finishes and kills any running tween and hides the group. With animate set, alpha then
    /// pulses between 0.4 and 1 in 0.6-second legs without end.
    /// </summary>
    public void StartHealthTransferAnimation(bool animate)
    {
        // Stop all animations
        healthTransfer.DOComplete();
        healthTransfer.DOKill();

        healthTransfer.alpha = 0f;

        // Start animation maybe
        if (animate)
        {
            healthTransfer.alpha = 0.4f;
            healthTransfer.DOFade(1f, .6f).SetLoops(-1, LoopType.Yoyo);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Timers are counted down before the refresh, so UpdatePlayerGUI sees this frame's values.
        if (needleTweenCooldown > 0)
        {
            needleTweenCooldown -= Time.deltaTime;
        }
        blinkingDeltaTime += Time.deltaTime;
        if (blinkingDeltaTime >= BLINK_DURATION * 2)
        {
            blinkingDeltaTime = 0f;
        }
        if (healthLowSignCooldown > 0)
        {
            healthLowSignCooldown -= Time.deltaTime;
        }
        if (pressureLowSignCooldown > 0)
        {
            pressureLowSignCooldown -= Time.deltaTime;
        }
        if (previousHealthDeltaTime > 0)
        {
            previousHealthDeltaTime -= Time.deltaTime;
        }
        if (previousPressureDeltaTime > 0)
        {
            previousPressureDeltaTime -= Time.deltaTime;
        }

        // A dead player gets one last refresh in the first frame its death cam is in progress;
        // after that this panel stops updating its bars.
        if (PlayerNumber == PlayerInformation.PlayerNumber.one)
        { 
            if (PlayerInformation.PlayerOneAlive)
            {
                UpdatePlayerGUI(PlayerInformation.playerOne);
            }
            else
            {
                if (oneLastUpdateOnPlayerDeath)
                {
                    if (PlayerInformation.PlayerOneDeathCamInProgress)
                    {
                        oneLastUpdateOnPlayerDeath = false;
                        UpdatePlayerGUI(PlayerInformation.playerOne);
                    }
                }
            }
        }
        else if (PlayerNumber == PlayerInformation.PlayerNumber.two)
        {
            if (PlayerInformation.PlayerTwoAlive)
            {
                UpdatePlayerGUI(PlayerInformation.playerTwo);
            }
            else
            {
                if (oneLastUpdateOnPlayerDeath)
                {
                    if (PlayerInformation.PlayerTwoDeathCamInProgress)
                    {
                        oneLastUpdateOnPlayerDeath = false;
                        UpdatePlayerGUI(PlayerInformation.playerTwo);
                    }
                }
            }
        }

        // For slots with a cooldown source, the state changes only once 0.5 seconds have passed
        // since the last change. Cooldown() below 0.01 counts as ready: ready with enough pressure
        // activates the icon, and otherwise the icon greys out.
        for (int i = 0; i < AttachmentCooldown.Length; i++)
        {
            if (AttachmentCooldown[i] != null)
            {   
                if(lastStateSwtichTime[i] < Time.time - STATE_SWITCH_TIME_THRESHOLD) {
                    if(AttachmentCooldown[i].Cooldown() < 0.01f) {
                        if(AttachmentCooldown[i].EnoughPressureToStart()) {
                            ActivateIcon(i);
                        }
                        else {
                            DisableIconNoPressure(i);
                        }
                    } else {
                        DisableIconForCoolDown(i);
                    }
                }

                // The fill is updated every frame regardless of that delay; Cooldown() 0.3 gives a
                // fill of 0.7.
                AttachmentFill[i].fillAmount = 1f - AttachmentCooldown[i].Cooldown();
            }
        }
    }
    
    /// <summary>
    /// Greys out the slot: icon at 60 percent alpha and a dim control label. The guard on the
    /// disabled field runs this only when entering the disabled state, and the flag makes the next
    /// activation play the ready sound.
    /// </summary>
    private void DisableIconForCoolDown(int index)
    {
        if (!AttachmentFieldDisabled[index].enabled)
        {
            AttachmentFull[index].enabled = false;

            AttachmentFieldEmpty[index].enabled = false;
            AttachmentFieldDisabled[index].enabled = true;
            AttachmentFieldActive[index].enabled = false;

            AttachmentIcon[index].color = new Color(1f, 1f, 1f, .6f);
            AttachmentControls[index].color = CONTROL_DISABLED_COLOR;

            lastStateSwtichTime[index] = Time.time;

            AttachmentDisabledBecauseOfCooldown[index] = true;
        }
    }

    /// <summary>
    /// Like DisableIconForCoolDown, but it does not set the cooldown flag, so a slot that was only
    /// short of pressure becomes ready without a sound.
    /// </summary>
    private void DisableIconNoPressure(int index)
    {
        if (!AttachmentFieldDisabled[index].enabled)
        {
            AttachmentFull[index].enabled = false;

            AttachmentFieldEmpty[index].enabled = false;
            AttachmentFieldDisabled[index].enabled = true;
            AttachmentFieldActive[index].enabled = false;

            AttachmentIcon[index].color = new Color(1f, 1f, 1f, .6f);
            AttachmentControls[index].color = CONTROL_DISABLED_COLOR;

            lastStateSwtichTime[index] = Time.time;
        }
    }

    private void ActivateIcon(int index)
    {
        // Runs only when the slot isn't already shown as ready and no punch tween from an earlier
        // activation is still running.
        if (!AttachmentFull[index].enabled 
            && !DOTween.IsTweening(AttachmentIcon[index].rectTransform) 
            && !DOTween.IsTweening(AttachmentFieldActive[index].rectTransform))
        {
            // Moving the slot to the end of its parent draws it above neighbouring slots while it
            // punch-scales.
            Attachments[index].transform.SetAsLastSibling();

            AttachmentFull[index].enabled = true;

            AttachmentFieldEmpty[index].enabled = false;
            AttachmentFieldDisabled[index].enabled = false;
            AttachmentFieldActive[index].enabled = true;

            float duration = .75f;

            // Punches the scale by 25 percent over 0.75 seconds with 3 vibrations and elasticity
            // 0.2.
            AttachmentFieldActive[index].rectTransform.DOPunchScale(Vector3.one * .25f, duration, 3, 0.2f);

            AttachmentIcon[index].color = Color.white;
            AttachmentIcon[index].rectTransform.DOPunchScale(Vector3.one * .25f, duration, 3, 0.2f);

            AttachmentControls[index].color = Color.white;

            if (AttachmentDisabledBecauseOfCooldown[index])
            {
                AttachmentReadySound[index].Play();
            }

            lastStateSwtichTime[index] = Time.time;

            AttachmentDisabledBecauseOfCooldown[index] = false;
        }
    }
    
	/// <summary>
	/// Applies to both panels, so playerOne and playerTwo must both be registered.
	/// </summary>
	public static void SetSlotmachineUI(bool isEnabled) {
		playerOne.SlotmachineMode(isEnabled);
		playerTwo.SlotmachineMode(isEnabled);
	}

	/// <summary>
	/// Clears every marker, then enables the one for the slot. Armor has no marker, so it only
	/// clears.
	/// </summary>
	public void SetSlotSelectionMarker(VehicleSlot slot) {
		ClearSlotSelectionMarker();
		switch(slot){
			case VehicleSlot.Primary:
				SetSlotSelectionMarker(4);
				break;
			case VehicleSlot.Front:
				SetSlotSelectionMarker(0);
				break;
			case VehicleSlot.Top:
				SetSlotSelectionMarker(2);
				break;
			case VehicleSlot.Rear:
				SetSlotSelectionMarker(1);
				break;
			case VehicleSlot.Bottom:
				SetSlotSelectionMarker(3);
				break;
			case VehicleSlot.Armor:
				break;
		}
	}

	private void SetSlotSelectionMarker(int index) {
		AttachmentSlotSelectionMarker[index].enabled = true;
	}

	private void ClearSlotSelectionMarker() {
		for(int i=0;i<AttachmentSlotSelectionMarker.Length;i++){
			AttachmentSlotSelectionMarker[i].enabled = false;
		}
	}

	public void RegisterCooldown(string position, Sprite sidegradeIcon, ICooldown cdInterface, int pLevel)
	{
        // Maps the mount name to a slot index. An unknown name leaves -1, so only the panel
        // slide-in and the first-time reset below take effect.
        int attachmentPosition = -1;
        int i = 0;
		switch(position) {
			case "FrontMount":
			    attachmentPosition = 0;break;
            case "RearMount":
                attachmentPosition = 1;break;
		    case "TopMount":
				attachmentPosition = 2;break;
			case "BottomMount":
				attachmentPosition = 3;break;
			case "GunMount":
				attachmentPosition = 4;break;
		}
        if (attachmentPosition > -1)
        {
            hasSpecialInstalled[attachmentPosition] = true;
        }
        // The first registration slides the specials panel from its off-screen x of 510 or -510 to
        // 0, snapping to whole pixels.
        if (!PanelSpecial_Visible)
        {
            PanelSpecial_Visible = true;

			PanelRoot_Specials.DOAnchorPosX(0,1.25f,true).SetEase(Ease.OutElastic);
        }
        // On the first registration the level is read and every slot is reset to the disabled
        // field, with bars, stars and controls hidden. Slot 4 has no scales, bars or full image to
        // reset.
        if (_currentBuggyLevel == -1)
        {
            _currentBuggyLevel = 0;
            updateBuggyLevel();

            for (i = 0; i < 4; i++)
            {
                AttachmentScales[i].enabled = false;
                AttachmentStarBG[i].enabled = false;
                AttachmentStars[i].enabled = false;
                AttachmentFieldActive[i].enabled = false;
                AttachmentEmpty[i].enabled = false;
                AttachmentFull[i].enabled = false;
                AttachmentFill[i].enabled = false;
                AttachmentControls[i].enabled = false;
                AttachmentFieldDisabled[i].enabled = true;
                AttachmentFieldEmpty[i].enabled = false;
            }

            AttachmentStarBG[4].enabled = false;
            AttachmentStars[4].enabled = false;
            AttachmentFieldActive[4].enabled = false;
            AttachmentControls[4].enabled = false;
            AttachmentFieldDisabled[4].enabled = true;
            AttachmentFieldEmpty[4].enabled = false;
        }
        {
            if (attachmentPosition > -1)
            {
                // A null icon hides the slot's icon image.
                if (sidegradeIcon != null)
                {
                    AttachmentIcon[attachmentPosition].enabled = true;
                    AttachmentIcon[attachmentPosition].sprite = sidegradeIcon;
                }
                else
                {
                    AttachmentIcon[attachmentPosition].enabled = false;
                }

                // pLevel counts from 1, so level 1 picks star sprite 0 and level 3 picks sprite 2.
                // A level of 0 or less logs the error and falls back to sprite 0.
                if (pLevel - 1 < 0)
                    Debug.LogError("RegisterCooldown __ pLevel-1 < 0 in PlayerInfoGUI!\narr len: " + AttachmentStars.Length + ", attachmentPosition: " + attachmentPosition + "\ngui.AttachmentStarMaterial: " + AttachmentStarMaterial.Length + ", pLevel: " + pLevel + "\nposition: " + position);
                AttachmentStars[attachmentPosition].sprite = AttachmentStarMaterial[Mathf.Max(pLevel - 1, 0)];
            }

            // Only slots 0 to 3 take a cooldown source. A null source clears any earlier one and
            // shows the slot without refill bars.
            if (attachmentPosition > -1 && attachmentPosition < 4)
            {
                if (cdInterface != null)
                {
                    AttachmentCooldown[attachmentPosition] = cdInterface;
                    hasCooldownInterface[attachmentPosition] = true;
                    ShowRefillBars(true, attachmentPosition);
                }
                else
                {
                    AttachmentCooldown[attachmentPosition] = null;
                    hasCooldownInterface[attachmentPosition] = false;
                    ShowRefillBars(false, attachmentPosition);
                }
            }

            // The gun slot has no cooldown and is always shown active, with its stars and control.
            if (attachmentPosition == 4)
            {
                AttachmentFieldActive[attachmentPosition].enabled = true;
                
                AttachmentStarBG[attachmentPosition].enabled = true;
                AttachmentStars[attachmentPosition].enabled = true;
                AttachmentControls[attachmentPosition].enabled = true;
            }
        }
	}

    /// <summary>
    /// -1 covers all cooldown slots 0 to 3, and any other value covers that one slot. Slots with no
    /// special installed are skipped.
    /// </summary>
    private void ShowRefillBars(bool _show, int _attachmentPosition)
    {
        int start, end;
        if (_attachmentPosition == -1)
        {
            start = 0;
            end = 4;
        }
        else
        {
            start = _attachmentPosition;
            end = _attachmentPosition + 1;
        }

        for (int i = start; i < end; i++)
        {
            if (hasSpecialInstalled[i])
            {
                // With a cooldown source the field is active; _show only decides whether the
                // refill scales, fill and pulsing full image appear.
                if (hasCooldownInterface[i])
                {
                    AttachmentScales[i].enabled = _show;
                    AttachmentStarBG[i].enabled = true;
                    AttachmentStars[i].enabled = true;
                    AttachmentFieldDisabled[i].enabled = false;
                    AttachmentFieldEmpty[i].enabled = false;
                    AttachmentFieldActive[i].enabled = true;
                    AttachmentEmpty[i].enabled = _show;
                    AttachmentFull[i].DOKill();
                    AttachmentFill[i].enabled = _show;
                    AttachmentControls[i].enabled = true;

                    // With bars shown, the stars sit higher (y 20 and -36). With bars hidden they
                    // sit at -73 and -129, the same place as slots without a cooldown.
                    if (_show)
                    {
                        AttachmentStarBG[i].rectTransform.anchoredPosition = new Vector2(1f, -36f);
                        AttachmentStars[i].rectTransform.anchoredPosition = new Vector2(1f, 20f);

                        // The full image loops a fade from white to transparent each second. The
                        // DOKill above keeps these loops from piling up on repeated calls.
                        AttachmentFull[i].DOFade(0f, PULSE_DURATION)
                            .SetLoops(-1)
                            .SetEase(Ease.OutCirc); 

                        AttachmentFull[i].color = Color.white;
                    }
                    else
                    {
                        AttachmentStarBG[i].rectTransform.anchoredPosition = new Vector2(1f, -129f);
                        AttachmentStars[i].rectTransform.anchoredPosition = new Vector2(1f, -73f);
                        AttachmentFull[i].color = new Color(1f, 1f, 1f, 0f);
                    }

                    AttachmentFull[i].enabled = _show;
                }
                else
                {
                    // Without a cooldown source the slot shows only its disabled field and stars.
                    AttachmentScales[i].enabled = false;
                    AttachmentStarBG[i].enabled = true;
                    AttachmentStars[i].enabled = true;
                    AttachmentFieldDisabled[i].enabled = true;
                    AttachmentFieldEmpty[i].enabled = false;
                    AttachmentFieldActive[i].enabled = false;
                    AttachmentEmpty[i].enabled = false;
                    AttachmentFull[i].DOKill();
                    AttachmentFull[i].enabled = false;
                    AttachmentFill[i].enabled = false;
                    AttachmentControls[i].enabled = false;

                    AttachmentStarBG[i].rectTransform.anchoredPosition = new Vector2(1f, -129f);
                    AttachmentStars[i].rectTransform.anchoredPosition = new Vector2(1f, -73f);
                }
            }
        }
    }

    /// <summary>
    /// Reads CurrentLevel from this player's BuggyArmorControl and shows it counted from one, so
    /// level 0 shows "1".
    /// </summary>
    public void updateBuggyLevel()
    {
        if (PlayerNumber == PlayerInformation.PlayerNumber.one)
        {
            _currentBuggyLevel = PlayerInformation.playerOne.GetComponent<BuggyArmorControl>().CurrentLevel;
        }
        if (PlayerNumber == PlayerInformation.PlayerNumber.two)
        {
            _currentBuggyLevel = PlayerInformation.playerTwo.GetComponent<BuggyArmorControl>().CurrentLevel;
        }

        BuggyLevel.text = (_currentBuggyLevel + 1).ToString();
    }

    /// <summary>
    /// Entering slot machine mode hides the refill bars of all cooldown slots, and leaving it shows
    /// them again. Both cases clear the selection markers.
    /// </summary>
    public void SlotmachineMode(bool _isInSlotmchineMode)
    {
        ShowRefillBars(!_isInSlotmchineMode, -1);
        ClearSlotSelectionMarker();
    }

    private void ClearSpecialsUI() {
		PanelSpecial_Visible = false;
        // Player one's panel waits off screen at x -510 and player two's at 510; RegisterCooldown
        // slides it to 0.
        int anchorMultiply = (PlayerNumber == PlayerInformation.PlayerNumber.one ? -1 : 1);
        PanelRoot_Specials.anchoredPosition = new Vector2(510 * anchorMultiply, 0);
        PanelRoot_Specials.gameObject.GetComponent<Canvas>().sortingOrder = PanelRoot_Specials.gameObject.GetComponent<Canvas>().sortingOrder;
        // Cooldown slots are reset in the loop; slot 4 is reset separately, since it has no
        // scales, bars or full image.
        for (int i = 0; i < 4; i++)
        {
            hasSpecialInstalled[i] = false;
            hasCooldownInterface[i] = false;
            AttachmentScales[i].enabled = false;
            AttachmentStarBG[i].enabled = false;
            AttachmentStars[i].enabled = false;
            AttachmentFieldActive[i].enabled = false;
            AttachmentEmpty[i].enabled = false;
            AttachmentFull[i].enabled = false;
            AttachmentFill[i].enabled = false;
            AttachmentControls[i].enabled = false;
            AttachmentFieldDisabled[i].enabled = true;
            AttachmentFieldEmpty[i].enabled = false;
        }

        AttachmentStarBG[4].enabled = false;
        AttachmentStars[4].enabled = false;
        AttachmentFieldActive[4].enabled = false;
        AttachmentControls[4].enabled = false;
        AttachmentFieldEmpty[4].enabled = false;
        AttachmentFieldDisabled[4].enabled = true;
	}

    public static void SetAudioPlayerUIPanStereo(bool active)
    {
        // Does nothing unless both panels are registered.
        if (playerOne && playerTwo)
        {
            playerOne.SetTwoPlayerAudio(active);
            playerTwo.SetTwoPlayerAudio(active);
        }
    }

    private void SetTwoPlayerAudio(bool active)
    {
        // When active, player one's pressure clips pan left and player two's pan right by
        // twoPlayerStereoPan; otherwise all are centred. A component that is neither static
        // instance keeps its pan when active is true.
        if (active)
        {
            if (this == playerOne)
            {
                audioLowPressureWarning.panStereo = -twoPlayerStereoPan;
                audioLowPressure.panStereo = -twoPlayerStereoPan;
                audioPressureReplenishing.panStereo = -twoPlayerStereoPan;
            }
            else if (this == playerTwo)
            {
                audioLowPressureWarning.panStereo = twoPlayerStereoPan;
                audioLowPressure.panStereo = twoPlayerStereoPan;
                audioPressureReplenishing.panStereo = twoPlayerStereoPan;
            }
        }
        else
        {
            audioLowPressureWarning.panStereo = 0f;
            audioLowPressure.panStereo = 0f;
            audioPressureReplenishing.panStereo = 0f;
        }
    }

	/// <summary>
	/// zero is the start x and one is the end x. Showing goes from -350 to 170; hiding goes the
	/// other way. For player two both are mirrored, so a shown panel slides from 350 to -170.
	/// </summary>
	public void SetVisible(bool visible, bool immediate = false) {
		float zero = visible ? -350 : 170;
		float one = !visible ? -350 : 170;
        if (this == playerTwo)
        {
            zero *= -1;
            one *= -1;
        }
		
		// Immediate snaps straight to the end position. Otherwise any running slide is killed, the
		// scale is reset, and the panel jumps to the start and slides over 0.5 seconds with a
		// squash punch. SetUpdate(true) runs both tweens on unscaled time, so they play even when
		// Time.timeScale is 0.
		if(immediate) {
			mRt.anchoredPosition = new Vector2(one, 0);

		} else {
			mRt.DOKill();
			mRt.localScale = Vector3.one;

			mRt.anchoredPosition = new Vector2(zero, 0);
			mRt.DOPunchScale ( new Vector3( 0.1f, -0.1f, 0f ), 0.7f, 1, 1.0f ).SetEase(Ease.InOutElastic).SetUpdate(true);
			mRt.DOAnchorPos ( new Vector2( one, 0 ), .5f ).SetEase(Ease.InOutCubic).SetUpdate(true);
		}

		// Recorded for IsVisible, whether the change was immediate or animated.
		this.visible = visible;
	}

	public bool IsVisible() {
		return visible;
	}
}
