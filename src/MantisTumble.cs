/*
 * While tumbling, slides the parent backwards along world z at InitSpeed, which drops by 1 per
 * second. TumbleAnimationFinished hands the motion to a new Rigidbody on the parent with the
 * remaining speed and stops steam emission. From then on Update slows the jaw animator until it
 * stops.
 */
using UnityEngine;

public class MantisTumble : MonoBehaviour
{
    public float InitSpeed;
    public Animator MantisJaw;
    public ParticleSystem[] SteamParticles;

    private bool mTumbling = true;
    private void Update()
    {
        if (mTumbling)
        {
            transform.parent.position += -Vector3.forward * InitSpeed * Time.deltaTime;
            // InitSpeed is not clamped: starting at 10 it reaches 0 after 10 s and turns negative
            // after that.
            InitSpeed -= Time.deltaTime;
        }
        else if(MantisJaw.speed > 0)
        {
            // Jaw speed falls by 1 per second while it is positive, and the last step can take it
            // slightly below zero.
            MantisJaw.speed -= Time.deltaTime;
        }
    }

    public void TumbleAnimationFinished()
    {
        mTumbling = false;
        Rigidbody rb = transform.parent.gameObject.AddComponent<Rigidbody>();
        rb.interpolation = RigidbodyInterpolation.Interpolate;
        rb.mass = 1000;
        rb.drag = 1;

        // The body starts at the current tumble speed, so the motion continues without a jump.
        rb.velocity = -Vector3.forward * InitSpeed;

        foreach (ParticleSystem particle in SteamParticles)
        {
            ParticleSystem.EmissionModule emission = particle.emission;
            emission.enabled = false;
        }

    }

}
