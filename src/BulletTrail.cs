/*
 * A particle trail that moves with its parent until Detach. After that it travels on its own at a
 * fixed velocity with emission off, and it recycles itself after DecayTime.
 */
using UnityEngine;

public class BulletTrail : MonoBehaviour {

    public ParticleSystem Particles;
    public float DecayTime;

    private Vector3 mVelocity = new Vector3();

    private void OnEnable()
    {
        mVelocity = Vector3.zero;

        ParticleSystem.EmissionModule em = Particles.emission;
        em.enabled = true;
    }

    void Update()
    {
        // Before Detach mVelocity is zero, so the trail only follows its parent's transform.
        transform.position += mVelocity * Time.deltaTime;
    }

    public void Detach(Rigidbody parentRb)
    {
        Detach(parentRb.velocity);
    }

    public void Detach(Vector3 velocity)
    {
        transform.SetParent(null);
        mVelocity = velocity;

        ParticleSystem.EmissionModule em = Particles.emission;
        em.enabled = false;

        Invoke("Decay", DecayTime);
    }

    void Decay()
    {
        mVelocity = Vector3.zero;
        gameObject.Recycle();
    }
}
