using UnityEngine;
using System.Collections;

public class VehicleCharacter : MonoBehaviour
{
	[Tooltip("Toggle whether this character was spawned as part of an object pool")]
	public bool PooledCharacter; 
	[Tooltip("Toggle whether this character should die instantly when spawned (used when cars crash)")]
	public bool DieOnSpawn;
	public Animator CharacterAnimator;
	[Tooltip("Trigger to call when spawning a character, i.e. tub animation")]
	public string InitialTrigger;
	[Tooltip("Trigger to call when dying, i.e. tub die animation")]
	public string DieAnimationTrigger = "die";
	[Tooltip("How long to wait before destroying character once dead")]
	public float DeathAnimationTime = 3.0f;

	[Tooltip("Move upwards via zero-g movement when dying")]
	public Vector3 MoveUpVector = new Vector3(0.0f, 1.0f, 0.0f);
	[Tooltip("Spin the character when dying, specify the offset from character that the spin positioon should be offset")]
	public Vector3 LocalSpinPositionOffset;

	public SoundCategory[] SoundCategories;
	public enum SoundTypes { Rant, Shout };

	bool mPlayingDyingSound;
	AudioSource mAudio;

	// For zero-g movement after dying
	Vector3 mSpinAxis;
	float mSpinSpeed;
	Vector3 mWorldUpVector;

	private VehicleControler mVehicleControler;

	void OnEnable()
	{
		mAudio = GetComponent<AudioSource>();
		// An empty InitialTrigger skips DieOnSpawn entirely, so such a character neither dies nor
		// animates on enable.
		if(InitialTrigger.Length > 0 && CharacterAnimator != null)
		{
			if(DieOnSpawn)
			{
				DetatchAndDie();
			}
			else
			{
				CharacterAnimator.SetTrigger(InitialTrigger);
				if(InitialTrigger.StartsWith("racingtub"))
				{
					// Idle loop starts 2 seconds after the intro trigger, only for triggers
					// beginning with "racingtub"; OnDisable uses the same prefix test to cancel
					// it.
					Invoke("PlayRacingtubAnimations", 2.0f);
				}
			}
		}
	}

	void OnDisable()
	{
		if(InitialTrigger.Length > 0)
		{
			if(InitialTrigger.StartsWith("racingtub"))	
			{
				CancelInvoke("PlayRacingtubAnimations");
			}
			// Reset here so a pooled character can play its dying sound again after being reused.
			mPlayingDyingSound = false;
		}
	}

	public void DetatchAndDie()
	{
		// Unparent first so the rise and spin are not carried along with the vehicle.
		transform.parent = null;

		if(CharacterAnimator != null)
		{
			CharacterAnimator.SetTrigger(DieAnimationTrigger);
		}

		StartCoroutine(MoveUpwards());
	}

	public void JustPlayDeathAnimation()
	{
		if(CharacterAnimator != null)
		{
			CharacterAnimator.SetTrigger(DieAnimationTrigger);
		}
	}

	IEnumerator MoveUpwards()
	{
		float elapsedTime = 0.0f;

		// Random spin speed to apply when destoryed - Zero-g environment
		mSpinSpeed = Random.Range(280.0f, 460.0f);
		// Random spin axis
		mSpinAxis = Random.insideUnitSphere;
		// World up cached
		mWorldUpVector = transform.TransformDirection(MoveUpVector);

		// Move upwards and spin
		while(elapsedTime < DeathAnimationTime)
		{
			// Update position and spin
			Vector3 rotCenter = transform.TransformPoint(LocalSpinPositionOffset);
			transform.RotateAround(rotCenter, mSpinAxis, mSpinSpeed * Time.deltaTime);
			// The rise is a fixed 0.5 units per frame, not scaled by deltaTime, so the distance
			// covered in DeathAnimationTime depends on frame rate; only the spin is time-based.
			transform.position += mWorldUpVector * 0.5f;

			// Update timer
			elapsedTime += Time.deltaTime;
			yield return null;
		}

		// End of coroutine - destroy object
		if(PooledCharacter)
		{
			// Pooled characters go back to the pool, which re-runs OnEnable on reuse.
			gameObject.Recycle();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void PlayRacingtubAnimations()
	{
		if(CharacterAnimator != null)
		{
			StartCoroutine(PlayRacingtubAnimations_CR());
		}
		// Reschedules itself every 3 to 6 seconds until OnDisable cancels it, even when no
		// animator is set.
		Invoke("PlayRacingtubAnimations", Random.Range(3.0f, 6.0f));
	}

	public void OnVehicleHit()
	{
		if(CharacterAnimator != null)
		{
			StartCoroutine(PlayRacingtubAnimationsHit_CR());
		}
	}

	IEnumerator PlayRacingtubAnimations_CR()
	{
		// Play random idle animation
		CharacterAnimator.SetInteger("racingtub_animation", Random.Range(1, 4));
		// Wait for next frame to allow the state transition to happen
		yield return null;
		// Reset to 0 to allow another random animation to be played
		CharacterAnimator.SetInteger("racingtub_animation_hit", 0);
		// The hit parameter is also cleared here, so an idle pick in the same frame as a hit can
		// cancel the hit trigger before it transitions.
		CharacterAnimator.SetInteger("racingtub_animation", 0);
	}

	IEnumerator PlayRacingtubAnimationsHit_CR()
	{
		// Play random hit animation
		CharacterAnimator.SetInteger("racingtub_animation_hit", Random.Range(1, 6));
		// Wait for next frame to allow the state transition to happen
		yield return null;
		// Reset to 0 to allow another random animation to be played
		CharacterAnimator.SetInteger("racingtub_animation_hit", 0);
		CharacterAnimator.SetInteger("racingtub_animation", 0);
	}

	public void PlayRandomSound(SoundTypes category)
	{
		// SoundTypes values index SoundCategories, so the array order must match the enum, Rant
		// first.
		if(SoundCategories != null && SoundCategories.Length > (int)category
		&& (SoundCategories[(int)category].Sounds.Length > 0) && mAudio != null)
		{
			// Stop any currently playing sound in case we're playing some 'effort' sounds frequently
			if(mAudio.isPlaying)
			{
				mAudio.Stop();
			}

			// Play one of the sounds in the category
			int numSounds = SoundCategories[(int)category].Sounds.Length;
			// Random.Range with ints excludes the maximum, so every index from 0 to numSounds-1
			// can be chosen.
			mAudio.clip = SoundCategories[(int)category].Sounds[Random.Range(0, numSounds)];
			// Send it out of tune a little to make the sounds less repetitive
			mAudio.pitch = Random.Range(0.95f, 1.05f);

			mAudio.Play();
		}
	}

	public void PlayDyingSound(SoundTypes category)
	{
		if(!mPlayingDyingSound)
		{
			mPlayingDyingSound = true;
			PlayRandomSound(category);
		}
	}


	[System.Serializable]
	public struct SoundCategory
	{
		public AudioClip[] Sounds;
	}
}
