/*
 * Turns debris touching this trigger into pressure and health for the PlayerInformation found in
 * its parents. Trigger enter and stay both run CollectorTest, which checks in a fixed order:
 * ignored tags, Collectable, Destructable (destructed unless an invincible Damageable),
 * TouchTrigger and Damageable leave the object alone or handle it apart, and anything else is
 * collected. CollectDebris removes the object, scales the refill by collider size and enemy
 * origin, then triggers particles, sound and a grind animation that lasts one second past the
 * latest pickup.
 */
using UnityEngine;
using System.Collections;

public class ScrapCollector : MonoBehaviour {

    public float RefillFactorPressure;
    /// <summary>
    /// Health added per pickup before the size and origin factor.
    /// </summary>
    public float RefillFactorHealth = 2f;
    /// <summary>
    /// Applied to any debris not tagged EnemyDebris.
    /// </summary>
    public float NonEnemyRefillMultiplier = 0.5f;
    public ParticleSystem[] WoodenParticles;
    public ParticleSystem[] MetalParticles;
    public ParticleSystem[] GenericParticles;
    public AudioSource Audio;
    public AudioClip[] AudioClips;
    public Animator CollectorAnimator;
    public string[] IgnoreTags;
    private PlayerInformation mInfo;

    /// <summary>
    /// Reset to 1 on each pickup, so the grind animation keeps running until a full second passes
    /// with no pickup.
    /// </summary>
    private float mAnimationTime;
    private Coroutine mAnimationRoutine;

    void Start(){
        mInfo = GetComponentInParent<PlayerInformation>();
    }

    /// <summary>
    /// Stay fires every physics step, but collected objects are destroyed or recycled, so each one
    /// pays out on a single call.
    /// </summary>
    void OnTriggerStay(Collider other) {
        CollectorTest(other);
    }

    void OnTriggerEnter(Collider other) {
        CollectorTest(other);
    }

    void CollectorTest(Collider other) {
        for (int i = 0; i < IgnoreTags.Length; i++) {
            if (other.gameObject.CompareTag(IgnoreTags[i])) {
                return;
            }
        }
       
        if (other.gameObject.GetComponent<Collectable>() != null) {
            return;
        }

        Destructable destructable = other.gameObject.GetComponent<Destructable>();
        // Destructables are checked before the plain Damageable test, so a damageable Destructable
        // is still destructed unless it is invincible.
        if (destructable != null) {
            //this distinction for not sprayed enemies is quite ugly
            Damageable noDestruction = destructable.GetComponent<Damageable>();
            if (noDestruction == null || !noDestruction.isInvincible()) {
                destructable.DestructInternal(transform.forward, transform.position);
            }
            return;
        }

        if (other.gameObject.GetComponent<TouchTrigger>() != null) {
            return;
        }

        if (other.gameObject.GetComponent<Damageable>() != null) {
            return;
        }

        DebrisDecay debrisDecay = other.gameObject.GetComponent<DebrisDecay>();
        if (debrisDecay != null) {
            // Debris flagged CollectorImmunity is skipped.
            if (!debrisDecay.CollectorImmunity) {
                CollectDebris(other.gameObject, other, debrisDecay.DebrisMaterialType, debrisDecay.RecycleOnDecay);
            }
        }
        else {
            CollectDebris(other.gameObject, other);
        }
    }

    private void CollectDebris(GameObject debris, Collider collider, DebrisDecay.DebrisType debrisType = DebrisDecay.DebrisType.generic, bool recycleDebris = false) {
        if (recycleDebris) {
            debris.Recycle();
        }
        else {
            Destroy(debris);
        }

        // Factor is 0.5 plus half the CarrotHelper.faktorAusProzentualenAnteilen result for the
        // bounds size against 3 and 10; a result of 1 gives 1, which the default non-enemy
        // multiplier halves to 0.5.
        float factor = 0.5f + CarrotHelper.faktorAusProzentualenAnteilen(3f, 10f, collider.bounds.size.magnitude) * 0.5f;
        if (!debris.CompareTag("EnemyDebris")) {
            factor *= NonEnemyRefillMultiplier;
        }
        mInfo.Pressure += RefillFactorPressure * factor;
        mInfo.Health += RefillFactorHealth * factor;

        StartParticles(debrisType);
        PlaySound();

        mAnimationTime = 1f;
        // Only one animation routine runs; later pickups just extend its timer.
        if (mAnimationRoutine == null) {
            mAnimationRoutine = StartCoroutine(AnimateCollector());
        }
    }

    private IEnumerator AnimateCollector() {
        CollectorAnimator.SetBool("grind", true);
        while (mAnimationTime > 0f) {
            mAnimationTime -= Time.deltaTime;
            yield return null;
        }
        mAnimationRoutine = null;
        CollectorAnimator.SetBool("grind", false);
    }

    private void StartParticles(DebrisDecay.DebrisType debrisType) {
        if (debrisType == DebrisDecay.DebrisType.wood) {
            foreach (ParticleSystem particles in WoodenParticles) {
                particles.Play();
            }
        }
        else if (debrisType == DebrisDecay.DebrisType.metal) {
            foreach (ParticleSystem particles in MetalParticles) {
                particles.Play();
            }
        }
        else if (debrisType == DebrisDecay.DebrisType.generic) {
            foreach (ParticleSystem particles in GenericParticles) {
                particles.Play();
            }
        }
    }

    private void PlaySound() {
        // A new clip starts only after the previous one ends, with a random clip and a pitch from
        // 0.85 to 1.15.
        if (!Audio.isPlaying) {
            Audio.clip = AudioClips[Random.Range(0, AudioClips.Length)];
            Audio.pitch = Random.Range(0.85f, 1.15f);
            Audio.Play();
        }
    }
}
