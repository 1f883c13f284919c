/*
 * Drives one boss trailer: each frame the wheel animation speed and the turret guns' velocity
 * follow the boss Speed. Two BreakChain calls open the ramp, which costs the boss a ninth of its
 * health, removes the blocking collider, explodes the turrets and starts ReleaseTubes. That
 * coroutine drops the tubes one at a time as physics objects driven by MantisTube, then moves the
 * boss to its next phase. DropTrailerAnimationFinished replaces the animated parts with a detached
 * physical trailer.
 */
using System.Collections;
using UnityEngine;

public class MantisTrailer : MonoBehaviour
{
    public MantisMain BossObject;
    public Animator RampAnimator;
    public GameObject[] Tubes;
    public GameObject BlockCollider;
    public GameObject PhysicalTrailer;
    public GameObject[] AnimatedTrailerParts;
    public VehicleDestroyAnimation ExplodingTurrets;
    public Animator Turrets;
    public VehicleGun[] TurretGuns;
    public bool ActivateTurretsOnAwake = false;
    public AudioSource ReleaseTubesAudio;

    private int BrokenChains = 0;
    private Animator mWheelRotationAnim;
    private void Awake()
    {
        mWheelRotationAnim = GetComponent<Animator>();

        if(ActivateTurretsOnAwake)
        {
            ActivateTurrets();
        }
    }

    private void Update()
    {
        // The wheel animation plays at 0.075 times the boss speed; a speed of 20 gives 1.5.
        mWheelRotationAnim.speed = BossObject.Speed * 0.075f;

        for (int i = 0; i < TurretGuns.Length; i++)
        {
            // Each gun is given a velocity of -Speed along world z as its owner's motion.
            TurretGuns[i].NoOwnerRigidbodyVelocity = new Vector3(0, 0, -BossObject.Speed);
        }
    }

    public void BreakChain()
    {
        BrokenChains++;
        // The ramp opens on the second call. Because the check is >=, any later call runs OpenRamp
        // again.
        if (BrokenChains >= 2)
        {
            OpenRamp();
        }
    }

    public void ActivateTurrets()
    {
        // A difficulty other than these three sets no trigger.
        switch(LevelInfo.Instance.Difficulty)
        {
                case LevelInfo.DifficultySetting.easy:
                Turrets.SetTrigger("easy");
                break;
                case LevelInfo.DifficultySetting.normal:
                Turrets.SetTrigger("normal");
                break;
                case LevelInfo.DifficultySetting.hard:
                Turrets.SetTrigger("hard");
                break;
        }
    }

    private void OpenRamp()
    {
        // 0.111111 is about a ninth of the boss's starting health of 1.
        BossObject.ReceiveDamage(0.111111f);
        BlockCollider.SetActive(false);

        ExplodingTurrets.Explode();
        
        RampAnimator.SetTrigger("open");
        StartCoroutine(ReleaseTubes());
    }

    public void DropTrailerAnimationFinished()
    {
        foreach (var obj in AnimatedTrailerParts)
            obj.SetActive(false);

        PhysicalTrailer.transform.parent = null;
        PhysicalTrailer.SetActive(true);
    }
    
    private IEnumerator ReleaseTubes()
    {
        // The tubes start dropping 1.4 s after the ramp trigger, one every 0.1 s. A tube that has
        // been destroyed compares equal to null and is skipped without a wait.
        yield return new WaitForSeconds(1.4f);
        ReleaseTubesAudio.Play();

        mWheelRotationAnim.SetTrigger("drop");

        foreach (var tube in Tubes)
        {
            if (tube != null)
            {
                yield return new WaitForSeconds(0.1f);
                tube.transform.SetParent(null);
                tube.GetComponent<Collider>().enabled = true;
                // Each tube gets a new Rigidbody with mass 150 and drag 1, plus a MantisTube that
                // pushes it backwards starting at 25.
                var rb = tube.AddComponent<Rigidbody>();
                rb.interpolation = RigidbodyInterpolation.Interpolate;
                rb.mass = 150;
                rb.drag = 1;
                var tubeComponent = tube.AddComponent<MantisTube>();
                tubeComponent.InitVelocity = 25;
            }
        }

        // The boss advances only after every tube has been handled.
        BossObject.NextPhase();
    }

}
