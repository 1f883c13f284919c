/*
 * Damages objects tagged "player" that enter the trigger. It does this only while the drill is on
 * or AlwaysActive is set, and at most once per OnlyDamageEveryXSeconds.
 */
using UnityEngine;

public class DrillerDamageArea : MonoBehaviour {

    public float OnlyDamageEveryXSeconds = 1f;
    public float Damage;
    public ParticleSystem[] DamageParticles;
    public bool AlwaysActive;
    AudioSource mSound;
    float InactiveUntil;
    bool drillActive;
    public bool DrillActive
    {
        get
        {
            return drillActive;
        }
        set
        {
            // The sound plays on every set to true, even if the drill is already on.
            if(value == true)
            {
                if(mSound != null)
                {
                    mSound.Play(); 
                }
            }
            drillActive = value;
        }
    }

    void Start()
    {
        // This runs before mSound is looked up, so the initial reset makes no sound.
        DrillActive = false;
        mSound = GetComponent<AudioSource>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (AlwaysActive || drillActive) { 
            if(InactiveUntil < Time.time)
            {
                if (other.gameObject.CompareTag("player"))
                {
                    Damageable rb = CarrotHelper.TryToGetComponent<Damageable>(other);
                    if (rb != null)
                    {
                        rb.Damage(Damage, Damageable.DamageType.unknown, false, true, true, true);
                        foreach (ParticleSystem ps in DamageParticles)
                        {
                            ps.Play();
                        }
                        // The cooldown starts only when a hit lands. A value of 0 or less means
                        // every entry deals damage.
                        if (OnlyDamageEveryXSeconds > 0f)
                        {
                            InactiveUntil = Time.time + OnlyDamageEveryXSeconds;
                        }
                    }
                }
            }
        }
    }
}
