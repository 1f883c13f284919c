using UnityEngine;
using System.Collections;

public class StickyBomb : MonoBehaviour {

    public GameObject SpawnOnExplode;
    public float Timer;
    public string[] StickToTags;
    private float RemainingTime;
    private bool IsSticking;
    private Damageable StuckDamageable;
    [HideInInspector]
    public Damageable.DamageType StickyBombOwner;

    /// <summary>
    /// The bomb waits quietly until 1.5 seconds remain, then blinks faster and faster until the
    /// timer runs out.
    /// </summary>
    private IEnumerator Start() {
        float endTime = Time.time + Timer;
        if (Timer > 1.5f) {
            yield return new WaitForSeconds(Timer - 1.5f);
        }

        Renderer renderer = GetComponentInChildren<Renderer>();

        float waitTime = 0.3f;
        while (Time.time < endTime) {
            if (renderer.material.HasProperty("_EmissionColor")) {
                //make material emit red light
                renderer.material.EnableKeyword("_EMISSION");
                renderer.material.SetColor("_EmissionColor", Color.red * 2f);
                yield return new WaitForSeconds(0.1f);
                //turn off light, blinking
                renderer.material.SetColor("_EmissionColor", Color.black);
            }
            
            // Each gap is halved: 0.15, then 0.075, and so on, plus 0.1 seconds of glow when the
            // material supports emission.
            waitTime *= 0.5f;
            yield return new WaitForSeconds(waitTime);
        }

        Explosion explosion = SpawnOnExplode.Spawn(transform.position).GetComponent<Explosion>();
        if (explosion != null) {
            explosion.ExplosionOwner = StickyBombOwner;
        }
       
        StopWatchingStuckDamageable();
        gameObject.Recycle();
    }

    private void OnCollisionEnter(Collision other) {
        if (!IsSticking) {
            for (int i = 0; i < StickToTags.Length; i++) {
                if (other.gameObject.CompareTag(StickToTags[i])) {
                    //disable rigid body, collider was never disabled because it needs a collider to create this collision event
                    Rigidbody rigidBody = gameObject.GetComponentInChildren<Rigidbody>();
                    if (rigidBody != null) {
                        Destroy(rigidBody);
                    }

                    //encounter cases where multiple collisions are present -_-
                    Transform hitCollider;
                    // The contact's collider is preferred, so the bomb sticks to the exact child
                    // part that was hit.
                    if (other.contacts != null && other.contacts.Length > 0 && other.contacts[0].otherCollider != null) {
                        hitCollider = other.contacts[0].otherCollider.transform;
                    }
                    else {
                        hitCollider = other.transform;
                    }

                    transform.SetParent(hitCollider);
                    IsSticking = true;

                    //watch when damageable dies, then detach the bomb
                    Damageable damageable = hitCollider.GetComponentInParent<Damageable>();
                    if (damageable != null) {
                        // The listener lets the bomb fall off instead of vanishing with the dying
                        // object.
                        damageable.mOnDeath.AddListener(OnDamageableDied);
                        StuckDamageable = damageable;
                    }

                    break;
                }
            }
        }
    }

    private void StopWatchingStuckDamageable() {
        if (StuckDamageable != null) {
            StuckDamageable.mOnDeath.RemoveListener(OnDamageableDied);
            StuckDamageable = null;
        }
    }

    private void OnDamageableDied() {
        //save parents velocity because he went OOOOUUUTT
        Vector3 parentVelocity = Vector3.zero;
        Rigidbody parentRigidbody = gameObject.GetComponentInParent<Rigidbody>();
        if (parentRigidbody != null) {
            parentVelocity = parentRigidbody.velocity;
        }


        StopWatchingStuckDamageable();
        transform.SetParent(null);
        IsSticking = false;

        //add new rigidbody with saved parent velocity
        Rigidbody body = gameObject.AddComponent<Rigidbody>();
        body.interpolation = RigidbodyInterpolation.Interpolate;
        body.mass = 10f;
        body.drag = 0.25f;
        //if death was caused by enemy, a positive parent velocity would launch the bomb in the direction the enemy was flying -> not funky
        body.velocity = parentVelocity + Vector3.up;
        body.angularVelocity = new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f));
    }
}
