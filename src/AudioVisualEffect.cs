/*
 * Plays a pooled one-shot effect each time the object is enabled: fires the animator trigger,
 * starts every assigned particle system and a random clip at a random pitch, then recycles the
 * object after DecayTime seconds.
 */
using UnityEngine;

public class AudioVisualEffect : MonoBehaviour
{
	public ParticleSystem[] Particles;

	public float DecayTime = 5;

	private AudioSource mAudio;

	public AudioClip[] SoundVariants;
	public Vector2 SoundPitchRange = new Vector2(1, 1);

	public Animator EffectAnimator;

	void OnEnable()
	{
		if (mAudio == null)
			mAudio = GetComponent<AudioSource>();
		if (EffectAnimator != null)
			EffectAnimator.SetTrigger("PlayEffect");

		// Invoke looks Recycle up by its string name, so renaming that method silently cancels the
		// return to the pool.
		Invoke("Recycle", DecayTime);
		for (int i = 0; i < Particles.Length; i++)
		{
			if (Particles[i] != null)
			{
				Particles[i].Play();
			}
		}

        if (mAudio != null)
        {
            int variant = Random.Range(0, SoundVariants.Length);
            mAudio.clip = SoundVariants[variant];
            mAudio.pitch = Random.Range(SoundPitchRange.x, SoundPitchRange.y);
            mAudio.Play();
        }
	}

	void Recycle()
	{
		// Unparented before recycling, so the pooled object is returned without a parent.
		transform.SetParent(null);
		gameObject.Recycle();
	}
}
