/*
 * Public methods that play the ramp's dust and sounds, and replace the ramp with a detached copy.
 */
using UnityEngine;

public class MantisRamp : MonoBehaviour 
{
    public GameObject DetachedRampPrefab;
    public ParticleSystem Dust;
    public ParticleSystem[] MovementDust;
    public AudioClip OpenSound;
    public AudioClip HitGroundSound;

    public void DustParticles()
    {
        Dust.Play();
        foreach (var particle in MovementDust)
        {
            particle.Play();
        }
    }

    public void ReleaseRamp()
    {
        // The detached copy is spawned at the same position and rotation, so the swap happens in
        // place before this ramp is removed.
        Instantiate(DetachedRampPrefab, transform.position, transform.rotation);

        Destroy(gameObject);
    }

    public void PlayRampOpenSound()
    {
        // Both sound methods share one AudioSource, so starting one clip cuts off the other.
        var audio = GetComponent<AudioSource>();
        audio.clip = OpenSound;
        audio.Play();

    }

    public void PlayRampHitGroundSound()
    {
        var audio = GetComponent<AudioSource>();
        audio.clip = HitGroundSound;
        audio.Play();
    }
}
