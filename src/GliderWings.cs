/*
 * Lets a vehicle deploy glider wings: Use spends an initial amount of pressure and opens them if
 * they are closed and off cooldown, and each Update while open applies lift, steering and forward
 * force through ApplyForces. The wings close on Release, on landing or when disabled, and closing
 * starts a cooldown that Cooldown reports as a 0 to 1 fraction. While open and mid-air, Update
 * also drops up to two bombs each time the vehicle covers BombDropMinDistance horizontally, no
 * sooner than BombDropMinTime apart. Controller, rigidbody and player information come from
 * parents in Start, which Use relies on.
 */
using UnityEngine;

public class GliderWings : MonoBehaviour, ICooldown
{
    public Animator GliderAnimator;
    public float UpwardForceFactor;
    public float UpwardForceFactorPulled;
    public float SteeringForce;
    public float MinimumSpeed;

    public float ForwardForce;
    public AnimationCurve ForwardAttenuation;
    public float InitialPressureConsumption;
    public AnimationCurve InitialUpwardAttenuation;
    public float InitialUpwardForce;
    public float ConsumePressurePerSecond;
    public float Duration;
    public float CooldownDuration;
    public AudioClip OpenSound;
    public AudioClip CloseSound;

    public GameObject GliderBombPrefab;
    public bool FlyWithoutRamp = true;

    /// <summary>
    /// Horizontal distance and minimum time that must both pass between bomb drops.
    /// </summary>
    public float BombDropMinDistance = 1.0f;
    public float BombDropMinTime = 0.3f;
    private float nextBombDropTime;

    public int numberOfBombs;
    /// <summary>
    /// Offsets of the first and second bomb in the buggy's local space; only the first two entries
    /// are read.
    /// </summary>
    public Vector3[] BombPos;

    private VehicleControler mVehicleControler;
    private bool mActive;

    private Rigidbody mRigidbody;
    private Vector3 mRelativeGliderForce;
    private Coroutine mBombDropCR;
    private PlayerInformation mInfo;


    private Rigidbody rbody;
    private Transform buggyTransform;
    private AudioSource mAudio;
    /// <summary>
    /// Horizontal distance travelled toward the next drop, reduced by BombDropMinDistance per drop
    /// so the remainder carries over.
    /// </summary>
    private float dropBombDeltaDistance = 0;
    private Vector2 lastGliderPods2D = Vector2.zero;

    private float gliderOpenTime;

    /// <summary>
    /// Returns 1 while open, 0 once ready, and otherwise the fraction of cooldown left; e.g.
    /// CooldownDuration 4 and 1 s after closing gives 3 / 4 = 0.75.
    /// </summary>
    float ICooldown.Cooldown()
    {
        if (mActive)
        {
            return 1;
        }
        else if (Time.time > cooldownUntilTime)
        {
            return 0;
        }
        else
        {
            return (cooldownUntilTime - Time.time) / CooldownDuration;
        }
    }

    private void Start()
    {
        mInfo = GetComponentInParent<PlayerInformation>();
        mVehicleControler = GetComponentInParent<VehicleControler>();
        mRigidbody = GetComponentInParent<Rigidbody>();
        mAudio = GetComponent<AudioSource>();
    }

    private void OnDisable()
    {
        // CloseGlider sets a full cooldown, which the next line replaces so the wings are ready as
        // soon as the component is re-enabled.
        CloseGlider();
        cooldownUntilTime = Time.time;
    }

    private float cooldownUntilTime;
    private float groundedTime;

    private void Update()
    {
        if (mActive && mVehicleControler != null)
        {
            gliderOpenTime += Time.deltaTime;
            

            // Landing checks start 0.5 s after opening; before that the wings stay open even on
            // the ground.
            if (gliderOpenTime > 0.5f)
            {
                if (mVehicleControler.isGrounded)
                {
                    CloseGlider();
                }
                else if (mVehicleControler.isMidAir == false)
                {
                    groundedTime += Time.deltaTime;
                    if (groundedTime > 1.0f)
                    {
                        CloseGlider();
                    }
                }
                else if (groundedTime > 0)
                {
                    groundedTime -= Time.deltaTime;
                }
            }

            ApplyForces();

            // When the nose points more than about 24° above horizontal (dot with up over 0.4),
            // each frame moves the forward vector 5% toward its horizontal projection.
            if (mVehicleControler.isMidAir && Vector3.Dot(buggyTransform.forward, Vector3.up) > 0.4f)
            {
                buggyTransform.forward = Vector3.Lerp(Vector3.ProjectOnPlane(buggyTransform.forward, Vector3.up),
                    buggyTransform.forward, 0.95f);
            }

            if (GliderBombPrefab != null)
            {
                if (mVehicleControler.isMidAir && this.numberOfBombs>0)
                {
                    Vector3 pos = transform.position;
                    Vector2 gliderPods2D = new Vector2(pos.x, transform.position.z);
                    // Only x and z count, so climbing or falling adds no bomb distance.
                    dropBombDeltaDistance += Mathf.Abs(Vector2.Distance(lastGliderPods2D, gliderPods2D));
                    lastGliderPods2D = gliderPods2D;
                    if (dropBombDeltaDistance >= BombDropMinDistance && Time.time > nextBombDropTime)
                    {
                        nextBombDropTime = Time.time + BombDropMinTime;
                        // Subtracting instead of zeroing keeps the overshoot; e.g. minimum 1 and
                        // 2.4 accumulated leaves 1.4, though the next drop still waits for
                        // BombDropMinTime.
                        dropBombDeltaDistance -= BombDropMinDistance;


                        GameObject firstBomb = null, secondBomb = null;

                        // A numberOfBombs above 2 still drops two.
                        if (this.numberOfBombs >= 1)
                        {
                            firstBomb = Instantiate(GliderBombPrefab, transform.position, Quaternion.identity);
                            firstBomb.transform.position += mInfo.transform.TransformVector(BombPos[0]);
                        }
                        if (this.numberOfBombs >= 2)
                        {
                            secondBomb = Instantiate(GliderBombPrefab, transform.position, Quaternion.identity);
                            secondBomb.transform.position += mInfo.transform.TransformVector(BombPos[1]);
                        }

                        if (mInfo.playerNumber == PlayerInformation.PlayerNumber.one)
                        {
                            if (firstBomb != null) firstBomb.GetComponent<Gliderbomb>().BombOwner = Damageable.DamageType.playerOne;
                            if (secondBomb != null) secondBomb.GetComponent<Gliderbomb>().BombOwner = Damageable.DamageType.playerOne;
                        }
                        else
                        {
                            if (firstBomb != null) firstBomb.GetComponent<Gliderbomb>().BombOwner = Damageable.DamageType.playerTwo;
                            if (secondBomb != null) secondBomb.GetComponent<Gliderbomb>().BombOwner = Damageable.DamageType.playerTwo;
                        }

                        if (firstBomb != null) firstBomb.GetComponent<Rigidbody>().AddForce(-mInfo.transform.up * 10, ForceMode.VelocityChange);
                        if (secondBomb != null) secondBomb.GetComponent<Rigidbody>().AddForce(-mInfo.transform.up * 10, ForceMode.VelocityChange);

                        if (mRigidbody != null)
                        {
                            // Bombs take 80% of the vehicle's velocity plus 5 along the buggy's
                            // forward axis.
                            if (firstBomb != null) firstBomb.GetComponent<Rigidbody>().velocity = mRigidbody.velocity * 0.8f + mInfo.transform.forward *5 ;
                            if (secondBomb != null) secondBomb.GetComponent<Rigidbody>().velocity = mRigidbody.velocity * 0.8f + mInfo.transform.forward *5 ;
                        }
                    }
                }
            }
        }
        else
        {
            // Keeping the last position current while closed means the first open frame adds only
            // that frame's movement to the drop distance.
            Vector3 pos = transform.position;
            lastGliderPods2D = new Vector2(pos.x, transform.position.z);
        }
    }

    public void Use()
    {
        // && stops at the first false, so pressure is consumed only after the open and cooldown
        // checks pass.
        if (mActive == false && Time.time > cooldownUntilTime && mInfo.TryToConsumePressure(InitialPressureConsumption))
        {
            OpenGlider();
        }
    }

    public void Release()
    {
        if (mActive)
        {
            CloseGlider();
        }
    }

    private void OpenGlider()
    {
        GliderAnimator.SetTrigger("open");
        mActive = true;

        if (buggyTransform == null)
        {
            buggyTransform = mInfo.transform;
        }

        mAudio.Stop();
        mAudio.volume = 1.0f;
        mAudio.clip = OpenSound;
        mAudio.Play();

        gliderOpenTime = 0;
        groundedTime = 0;
    }

    /// <summary>
    /// Plays the close sound and starts a cooldown even when called while already closed, as from
    /// OnDisable.
    /// </summary>
    private void CloseGlider()
    {
        mActive = false;

        GliderAnimator.SetTrigger("close");

        mAudio.Stop();
        mAudio.clip = CloseSound;
        mAudio.volume = 0.8f;
        mAudio.Play();

        cooldownUntilTime = Time.time + CooldownDuration;
    }

    private void ApplyForces()
    {
        // Forward force follows a speed curve, and steering scales with how closely the vehicle
        // faces the track direction, clamped to 0..1 so facing away gives no steering force.
        float attenuation = ForwardAttenuation.Evaluate(mVehicleControler.CurrentSpeed);
        float alignment =
            Mathf.Clamp(
                Vector3.Dot(mVehicleControler.transform.forward,
                    Sectormap.instance.TrackDirectionAtPosition(mVehicleControler.transform.position)), 0, 1);

        // Forward force is dropped entirely while the vehicle is being pulled.
        mRelativeGliderForce = new Vector3(mVehicleControler.Steering * SteeringForce * alignment, 0,
            mVehicleControler.isBeingPulled ? 0 : ForwardForce * attenuation);

        // Lift for leaving flat ground: while faster than MinimumSpeed, rising slower than 20 and
        // less than 12 units above ground, a curve over time since opening adds upward force.
        if (FlyWithoutRamp && mVehicleControler.CurrentSpeedRecalculated > this.MinimumSpeed)
        {
            var veloctiy = mRigidbody.velocity;
            if (veloctiy.y < 20 && mVehicleControler.CurrentGroundDistance < 12)
            mRelativeGliderForce.y += InitialUpwardAttenuation.Evaluate(gliderOpenTime) * InitialUpwardForce;
        }

        if (mVehicleControler.CurrentGroundDistance > 12)
        {
            // Pulls down 800 per unit above 12, capped at 7000; e.g. at 15 units 2400, with the
            // cap reached at 20.75 units.
            mRelativeGliderForce.y -= Mathf.Clamp(800 * (mVehicleControler.CurrentGroundDistance - 12), 0, 7000);
        }


        // Force × deltaTime as an impulse gives the same total per second at any frame rate,
        // applied in the rigidbody's local axes.
        mRigidbody.AddRelativeForce(mRelativeGliderForce * Time.deltaTime, ForceMode.Impulse);

        if (mRigidbody.velocity.y < 0)
        {
            // Fall speed mapped to 0..1, saturating at 20; e.g. falling at 10 gives 0.5.
            float velocity01 = Mathf.Clamp(-mRigidbody.velocity.y / 20, 0, 1);

            // Fraction of gravity cancelled this frame; e.g. factor 0.5, attenuation 0.5 and
            // velocity01 0.5 give 0.5 × 0.9 + 0.15 = 0.6.
            float refinedUpwardsForceFactor = (mVehicleControler.isBeingPulled ? UpwardForceFactorPulled : UpwardForceFactor) *
                                              (1 - 0.2f * attenuation) + 0.30f * velocity01;

            if (mRigidbody.velocity.y < -5 && mVehicleControler.CurrentGroundDistance > 0 && mVehicleControler.CurrentGroundDistance < 10)
            {
                // Falling faster than 5 within 10 units of ground adds 1.5 gravities of lift on
                // its own, braking the descent before landing.
                refinedUpwardsForceFactor += 1.5f;
            }

            mRigidbody.AddForce(-Physics.gravity * refinedUpwardsForceFactor * Time.deltaTime, ForceMode.VelocityChange);
        }
    }

    public bool EnoughPressureToStart()
    {
        // Checks pressure without consuming it, and is false while mInfo is not yet set.
        return mInfo && mInfo.HasEnoughPressure(InitialPressureConsumption);
    }
}
