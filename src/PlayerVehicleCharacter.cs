/*
 * Drives a vehicle occupant's voice and animation: random shout and rant clips on lift-off, on
 * hits and when a truck is destroyed; repeating idle animations for racingtub characters; and a
 * death sequence that detaches, spins and lifts the character before destroying it. Vehicle events
 * are hooked in Start only when a PlayerInformation is in the parents. The chance curves are also
 * built there from the inspector thresholds, so later edits to those fields have no effect.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PlayerVehicleCharacter : MonoBehaviour {
	[System.Serializable]
	public struct SoundCategory {
		public AudioClip[] Sounds;
	}

	/// <summary>
	/// Values double as indices into SoundCategories: Rant uses entry 0 and Shout uses entry 1.
	/// </summary>
	public enum SoundTypes {
		Rant = 0,
		Shout = 1
	}

	public string DieAnimationTrigger = "die";
	public float DeathAnimationTime = 3;

	public Animator CharacterAnimator;
	public string InitialTrigger;

	public Vector3 MoveUpVector = new Vector3(0, 1, 0); // initial out of vehicle movement

	public Vector3 LocalSpinPositionOffset; // local space where the character will spin around
	
	public float JumpShoutTiltMin = 25f;
	public float JumpShoutTiltMax = 90f;
	public float JumpShoutMinSpeed = 70f;
	public float JumpShoutHighSpeed = 130f;
	public float JumpShoutChanceMinSpeed = 0.1f;
	public float JumpShoutChanceMaxSpeed = 0.5f;
	
	public float FrontCollisionAngelThreshold = 45f;
	public float CollisionRantMinVelocity = 15f;
	public float CollisionRantChanceMinVelocity = 0.3f;
	public float CollisionRantHighVelocity = 60f;
	public float CollisionRantChanceHighVelocity = 1f;
	
	public SoundCategory[] SoundCategories;

	AnimationCurve SpeedToJumpShoutChance;
	AnimationCurve CollisionVelocityToRantChance;

	bool mPlayingDyingSound;

	AudioSource mAudio;
	
	Vector3 mSpinAxis;
	float mSpinSpeed;
	
	Vector3 mWorldUpVector;

	VehicleControler mVehicleControler;

	public void Start () {
		mAudio = GetComponent<AudioSource>();
		if (InitialTrigger.Length > 0 && CharacterAnimator != null) {
			CharacterAnimator.SetTrigger(InitialTrigger);
			if (InitialTrigger.StartsWith("racingtub")) {
				// PlayRacingtubAnimations queues itself again every 3 to 6 seconds, even without
				// an animator.
				Invoke("PlayRacingtubAnimations", 2f);
			}
		}
		if (GetComponentInParent<PlayerInformation>()) {
			mVehicleControler = GetComponentInParent<VehicleControler>();
			mVehicleControler.OnLiftOff += LiftOff;
			mVehicleControler.OnCollision += VehicleCollision;
		}
		
		// Keyframes built from a time and a value get flat tangents, so the curve eases between
		// the two points and holds its end values outside them: with the defaults, speed 100
		// evaluates to 0.3 and speed 200 to 0.5.
		SpeedToJumpShoutChance = new AnimationCurve(new Keyframe[] { new Keyframe(JumpShoutMinSpeed, JumpShoutChanceMinSpeed), new Keyframe(JumpShoutHighSpeed, JumpShoutChanceMaxSpeed)});
		CollisionVelocityToRantChance = new AnimationCurve(new Keyframe[] { new Keyframe(CollisionRantMinVelocity, CollisionRantChanceMinVelocity), new Keyframe(CollisionRantHighVelocity, CollisionRantChanceHighVelocity) });
	}

	void LiftOff() {
		if (mVehicleControler.CurrentSpeed >= JumpShoutMinSpeed && !mAudio.isPlaying) {
			if (mVehicleControler.IsTilted(JumpShoutTiltMin, JumpShoutTiltMax)) {
				float chance = SpeedToJumpShoutChance.Evaluate(mVehicleControler.CurrentSpeed);
				// Succeeds when the curve value exceeds a uniform 0..1 draw.
				if (chance > UnityEngine.Random.Range(0f, 1f)) {
					PlayRandomSound(SoundTypes.Shout);
				}
			}
		}
	}

	/// <summary>
	/// Candidates are only the active drivers of players that are not Dead. When both players have
	/// one, Random.Range(0, 2) returns 0 or 1, so each is picked half the time. Nothing plays if
	/// the chosen character is already speaking.
	/// </summary>
	public static void OnTruckDestroyed() {
		//One player must be alive else this is no call back
		PlayerVehicleCharacter playerOnesCharacter = null;
		PlayerVehicleCharacter playerTwosCharacter = null;

		//Get characters from alive players
		if (PlayerInformation.playerOne != null && PlayerInformation.playerOne.Dead == false) {
			if (PlayerInformation.playerOne.DriverMorgan != null && PlayerInformation.playerOne.DriverMorgan.activeSelf == true) {
				playerOnesCharacter = PlayerInformation.playerOne.DriverMorgan.GetComponent<PlayerVehicleCharacter>();
			}
			else if (PlayerInformation.playerOne.DriverTiki != null && PlayerInformation.playerOne.DriverTiki.activeSelf == true) {
				playerOnesCharacter = PlayerInformation.playerOne.DriverTiki.GetComponent<PlayerVehicleCharacter>();
			}
		}

		if (PlayerInformation.playerTwo != null && PlayerInformation.playerTwo.Dead == false) {
			if (PlayerInformation.playerTwo.DriverMorgan != null && PlayerInformation.playerTwo.DriverMorgan.activeSelf == true) {
				playerTwosCharacter = PlayerInformation.playerTwo.DriverMorgan.GetComponent<PlayerVehicleCharacter>();
			}
			else if (PlayerInformation.playerTwo.DriverTiki != null && PlayerInformation.playerTwo.DriverTiki.activeSelf == true) {
				playerTwosCharacter = PlayerInformation.playerTwo.DriverTiki.GetComponent<PlayerVehicleCharacter> ();
			}
		}

		//Play sound of respective character
		PlayerVehicleCharacter destinedForShoutOut = null;
		if (playerTwosCharacter == null) {
			destinedForShoutOut = playerOnesCharacter;
		}
		else if(playerOnesCharacter == null) {
			destinedForShoutOut = playerTwosCharacter;
		}
		else {
			if(UnityEngine.Random.Range(0, 2) == 0) {
				destinedForShoutOut = playerTwosCharacter;
			}
			else {
				destinedForShoutOut = playerOnesCharacter;
			}
		}
			
		//Play Sound
		if (destinedForShoutOut != null && destinedForShoutOut.mAudio.isPlaying == false) {
			destinedForShoutOut.PlayRandomSound(SoundTypes.Shout);
		}
	}

	void VehicleCollision(Collision collision, Rigidbody rb) {
		if (mAudio != null && !mAudio.isPlaying) {
			Vector3 _relativeVelocity = collision.relativeVelocity;
			if (_relativeVelocity.magnitude >= CollisionRantMinVelocity) {
				if (collision.collider.gameObject.layer == LayerMask.NameToLayer("Track")) {
					// A contact counts only when its normal lies within
					// FrontCollisionAngelThreshold of the vehicle's backward vector. Each such
					// contact rolls separately until one plays, so several contacts raise the
					// overall chance; with the defaults, 15 maps to 0.3 and 60 or more to 1.
					for (int i = 0; i < collision.contacts.Length; ++i) {
						if (Vector3.Angle(collision.contacts[i].normal, -rb.transform.forward) < FrontCollisionAngelThreshold) {
							float chance = CollisionVelocityToRantChance.Evaluate(collision.relativeVelocity.magnitude);
							if (chance > UnityEngine.Random.Range(0f, 1f)) {
								PlayRandomSound(SoundTypes.Rant);
								return;
							}
						}
					}
				}
			}
		}
	}

	public void DetatchAndDie() {
		// Unparenting first frees the character from the vehicle's movement.
		transform.parent = null;
		if (CharacterAnimator != null) {
			CharacterAnimator.SetTrigger(DieAnimationTrigger);
		}

		StartCoroutine(MoveUpwards());
	}

	public void JustPlayDeathAnimation () {
		if (CharacterAnimator != null) {
			CharacterAnimator.SetTrigger(DieAnimationTrigger);
		}
	}
	
	IEnumerator MoveUpwards() {
		float time = 0;
		
		mSpinSpeed = UnityEngine.Random.Range(280f, 460f);
		mSpinAxis = UnityEngine.Random.insideUnitSphere;

		// The world lift vector is fixed here, at the orientation the character has at death.
		mWorldUpVector = transform.TransformDirection(MoveUpVector);

		while(time < DeathAnimationTime) {
			Vector3 rotCenter = transform.TransformPoint(LocalSpinPositionOffset);
			transform.RotateAround(rotCenter, mSpinAxis, mSpinSpeed * Time.deltaTime);
			// The lift is not scaled by deltaTime, so total rise depends on frame count: at 60 fps
			// over 3 seconds that is 180 steps of half the vector.
			transform.position += mWorldUpVector * 0.5f;
			
			time += Time.deltaTime;
			yield return null;
		}
		
		Destroy(gameObject);
	}

	private void PlayRacingtubAnimations() {
		if (CharacterAnimator != null) {
			StartCoroutine(PlayRacingtubAnimations_CR());
		}
		Invoke("PlayRacingtubAnimations", UnityEngine.Random.Range(3f, 6f));
	}

	public void OnVehicleHit() {
		// Range(0, 5) yields 0 to 4, so 2, 3 and 4 trigger the hit animation three times in five.
		if (UnityEngine.Random.Range(0, 5) >= 2 && CharacterAnimator != null) {
			CharacterAnimator.SetTrigger("racingtub_hit");
		}
	}

	private IEnumerator PlayRacingtubAnimations_CR() {
		// Range(1, 8) picks 1 to 7; after one frame it is reset to 0 and the hit trigger is
		// cleared, so the animator sees a one-frame pulse.
		CharacterAnimator.SetInteger("racingtub_animation", UnityEngine.Random.Range(1, 8));
		yield return null;
		CharacterAnimator.ResetTrigger("racingtub_hit");
		CharacterAnimator.SetInteger("racingtub_animation", 0);
	}

	public void PlayRandomSound (SoundTypes category) {
		// Does nothing when the category index is out of range, its clip list is empty or there is
		// no AudioSource; otherwise any clip in progress is cut off.
		if (SoundCategories != null && SoundCategories.Length > (int)category && SoundCategories[(int)category].Sounds.Length > 0 && mAudio != null) {
			if (mAudio.isPlaying) {
				mAudio.Stop();	
			}
			int index = SoundCategories[(int)category].Sounds.Length;
			mAudio.clip = SoundCategories[(int)category].Sounds[UnityEngine.Random.Range(0, index)];
			mAudio.pitch = UnityEngine.Random.Range(0.95f, 1.05f);
			mAudio.Play();
		}
	}

	public void PlayDyingSound (SoundTypes category) {
		// The flag is never cleared in this class, so only the first call per instance plays.
		if (!mPlayingDyingSound) {
			mPlayingDyingSound = true;
			PlayRandomSound(category);
		}
	}
}
