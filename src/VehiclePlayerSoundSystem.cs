/*
 * Plays a vehicle's sounds and spawns its collision effects, all driven by its VehicleControler.
 * Engine loops take their volume and pitch from per-snippet curves of speed; alongside them run
 * water sounds, boost sounds on each boost change, a lavapool sound with a fade-out, and effect
 * prefabs chosen by surface tag. Start runs as a coroutine: it waits out the loading screen,
 * builds the engine sources, hooks the pause menu and vehicle events, and only then sets
 * mInitialized, which Update checks first. The pause events set a flag that also freezes Update.
 * Collisions arrive through the vehicle's OnCollision event, and OnTouchDown arms the landing
 * check that the collision handler uses up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VehiclePlayerSoundSystem : MonoBehaviour
{
	/// <summary>
	/// One shared source plays both boost clips: the unload clip when boosting starts, the charge
	/// clip when it stops.
	/// </summary>
	[HeaderAttribute("Boost Sound")]
	public AudioSource BoostAudioSource;

	public AudioClip BoostUnload;

	public float BoostUnloadVolume;

	public AudioClip BoostCharge;

	public float BoostChargeVolume;

	/// <summary>
	/// Boost state seen in the previous Update; comparing it with the current state finds the frame
	/// where boosting starts or stops.
	/// </summary>
	private bool mPreviousBoostState;

	[HeaderAttribute("Engine Sound")]
	public UnityEngine.Audio.AudioMixerGroup MixerGroup;

	public float MaxDistance = 200f;

	public float MinDistance = 60f;

	[SerializeField]
	private AudioSnippet[] Snippets;

	/// <summary>
	/// Engine sources created in Start, one per entry of Snippets and in the same order. Update
	/// pairs sources[i] with Snippets[i].
	/// </summary>
	private List<AudioSource> sources;

	[HeaderAttribute("Water Audio")]
	public AudioSource WaterAudio;

	public AudioSource WaterAudioEnter;

	public AudioClip[] WaterAudioEnterClips;

	[HideInInspector]
	public bool drivingThroughWater;

	/// <summary>
	/// Time.time before which the water enter sound may not play again. Each enter sound pushes it
	/// 5 seconds ahead.
	/// </summary>
	private float waterAudioEnterCooldownTime;

	/// <summary>
	/// Scales the speed-based water target volume before the per-frame fade moves toward it.
	/// </summary>
	public float WaterVolumeMultiplier = 1f;

	private const float WaterVolumeRefSpeed = 300f;

	private const float WaterVolumeAdd = 0.3f;

	/// <summary>
	/// Fixed volume change per frame for the water fade, so the fade length depends on frame rate.
	/// Going from 0 to 0.8 takes 20 frames.
	/// </summary>
	private const float volumeDeltaPerFrame = 0.04f;

	[HeaderAttribute("Lavapool Audio")]
	public AudioSource LavapoolAudio;

	/// <summary>
	/// Lavapool volume captured in Start. Restarting the sound or cancelling a fade puts the volume
	/// back to this value.
	/// </summary>
	private float LavapoolAudioDefaultVolume;

	/// <summary>
	/// Handle of the running lavapool fade-out, or null when none is running. PlayLavapoolDamage
	/// and OnDisable check it.
	/// </summary>
	private Coroutine LavapoolFadeoutCR;

	[HeaderAttribute("Repair Effect")]
	public AudioSource RepairSendAudio;

	public AudioSource RepairReceivedAudio;

	[HeaderAttribute("Ignite Engine")]
	public AudioSource IgniteEngineAudio;

	/// <summary>
	/// Largest angle, in degrees, between a contact normal and a vehicle axis for that contact to
	/// count as a hit on that side.
	/// </summary>
	[HeaderAttribute("Collision Sound and Effect")]
	public float CollisionAngelThreshold = 45f;

	public GameObject GroundFrontCollision;

	public GameObject GroundSideCollision;

	public GameObject GroundBottomCollision;

	public GameObject WoodFrontCollision;

	public GameObject WoodSideCollision;

	public GameObject WoodBottomCollision;

	public GameObject RockFrontCollision;

	public GameObject RockSideCollision;

	public GameObject RockBottomCollision;

	public GameObject TilesFrontCollision;

	public GameObject TilesSideCollision;

	public GameObject TilesBottomCollision;

	public GameObject VehicleFrontCollision;

	public GameObject VehicleSideCollision;

	public GameObject VehicleBottomCollision;

	public GameObject DefaultFrontCollision;

	public GameObject DefaultSideCollision;

	public GameObject DefaultBottomCollision;

	/// <summary>
	/// Set by the touchdown event and cleared by the next bottom hit. A bottom hit can pick an
	/// effect only while this is set.
	/// </summary>
	private bool VehicleWasMidAir;

	/// <summary>
	/// Each side's hit flag is dropped when the collision's relative speed is below its minimum. At
	/// 15, a front hit is ignored while a side hit counts.
	/// </summary>
	public float FrontCollisionMinVelocity = 20f;

	public float BackCollisionMinVelocity = 10f;

	public float SideCollisionMinVelocity = 10f;

	public float BottomCollisionMinVelocity = 50f;

	public float TopCollisionMinVelocity = 20f;

	public bool RandomVisualsEffectYOrientaion = true;

	private VehicleControler mVehicle;

	private bool paused;

	/// <summary>
	/// Set at the end of Start; until then Update returns at once because the sources and vehicle
	/// reference don't exist yet.
	/// </summary>
	private bool mInitialized;

	/// <summary>
	/// Coroutine Start: no setup happens until ScenePreloader reports the loading screen gone, so a
	/// vehicle spawned during loading stays silent until then.
	/// </summary>
	private IEnumerator Start()
	{
		while (ScenePreloader.sLoadingScreenVisible)
		{
			yield return null;
		}
		this.sources = new List<AudioSource>();
		// A source is added for every snippet, not just the missing ones. If the object already
		// has at least as many AudioSources as there are snippets, the list stays empty and the
		// engine loop in Update does nothing.
		if (base.GetComponents<AudioSource>().Length < this.Snippets.Length)
		{
			for (int i = 0; i < this.Snippets.Length; i++)
			{
				AudioSource audioSource = base.gameObject.AddComponent<AudioSource>();
				audioSource.outputAudioMixerGroup = this.MixerGroup;
				audioSource.maxDistance = this.MaxDistance;
				audioSource.minDistance = this.MinDistance;
				// Each engine source is fully 3D, starts at volume 0 and loops, so Update only has
				// to set volume and pitch.
				audioSource.spatialBlend = 1f;
				audioSource.clip = this.Snippets[i].audioClip;
				this.sources.Add(audioSource);
				audioSource.volume = 0f;
				audioSource.loop = true;
				audioSource.Play();
			}
		}
		// These handlers are removed again in OnDestroy.
		GameMenuInput.instance.OnPauseMenueClosed += this.ResumeSounds;
		GameMenuInput.instance.OnPauseMenueOpend += this.PauseSounds;
		this.mVehicle = base.GetComponentInParent<VehicleControler>();
		this.mVehicle.OnCollision += this.VehicleCollision;
		this.mVehicle.OnTouchDown += this.VehicleTouchDown;
		// Must run before any PlayLavapoolDamage call, since that call restores this value.
		this.LavapoolAudioDefaultVolume = this.LavapoolAudio.volume;
		this.mInitialized = true;
		this.IgniteEngineAudio.Play();
		yield break;
	}

	/// <summary>
	/// Stops the lavapool sound mid-fade and clears the handle, so PlayLavapoolDamage treats the
	/// fade as finished.
	/// </summary>
	private void OnDisable()
	{
		if (this.LavapoolFadeoutCR != null)
		{
			this.LavapoolAudio.Stop();
			this.LavapoolFadeoutCR = null;
		}
	}

	private void OnDestroy()
	{
		GameMenuInput.instance.OnPauseMenueClosed -= this.ResumeSounds;
		GameMenuInput.instance.OnPauseMenueOpend -= this.PauseSounds;
	}

	/// <summary>
	/// The boost source is stopped, not paused, so ResumeSounds leaves it silent until the next
	/// boost change plays a clip.
	/// </summary>
	private void PauseSounds()
	{
		this.paused = true;
		this.BoostAudioSource.Stop();
		for (int i = 0; i < this.sources.Count; i++)
		{
			this.sources[i].Pause();
		}
	}

	private void ResumeSounds()
	{
		this.paused = false;
		for (int i = 0; i < this.sources.Count; i++)
		{
			this.sources[i].Play();
		}
	}

	/// <summary>
	/// Each frame: engine volume and pitch from speed, then the water fade and enter sound, then
	/// the boost sounds. Nothing runs while paused, loading, or before Start is done.
	/// </summary>
	private void Update()
	{
		if (this.paused || ScenePreloader.sLoadingScreenVisible || !this.mInitialized)
		{
			return;
		}
		float speed;
		// When the vehicle component is disabled, the recalculated speed is used instead.
		if (!this.mVehicle.enabled)
		{
			speed = this.mVehicle.CurrentSpeedRecalculated;
		}
		else
		{
			speed = this.mVehicle.CurrentSpeed;
		}
		for (int i = 0; i < this.sources.Count; i++)
		{
			speed = Mathf.Abs(speed);
			// Curves take the absolute speed, so driving backwards at 50 sounds the same as
			// forwards at 50.
			this.sources[i].volume = this.Snippets[i].volume.Evaluate(speed);
			this.sources[i].pitch = this.Snippets[i].pitch.Evaluate(speed);
		}
		if (this.WaterAudio != null)
		{
			// Water sounds only while in water and touching ground. Outside those conditions the
			// sound fades out and then stops.
			if (this.drivingThroughWater && !this.mVehicle.isMidAir)
			{
				// Pitch grows with speed: at 150 it is 0.5 + 150/300 = 1.0.
				this.WaterAudio.pitch = 0.5f + speed / 300f;
				if (!this.WaterAudio.isPlaying)
				{
					this.WaterAudio.Play();
					// The enter sound only plays when the loop has just started and the cooldown
					// has passed. With no enter clips, the source's existing clip plays.
					if (Time.time > this.waterAudioEnterCooldownTime)
					{
						if (this.WaterAudioEnterClips != null && this.WaterAudioEnterClips.Length > 0)
						{
							this.WaterAudioEnter.clip = this.WaterAudioEnterClips[UnityEngine.Random.Range(0, this.WaterAudioEnterClips.Length)];
						}
						this.WaterAudioEnter.Play();
						this.waterAudioEnterCooldownTime = Time.time + 5f;
					}
				}
				// Below speed 60 (60/300 = 0.2) the target is 0. Above that, 0.3 is added: speed
				// 150 gives 0.5 + 0.3 = 0.8 before the multiplier.
				float targetWaterVolume = speed / WaterVolumeRefSpeed;
				if (targetWaterVolume < 0.2f)
				{
					targetWaterVolume = 0f;
				}
				else
				{
					targetWaterVolume += WaterVolumeAdd;
				}
				targetWaterVolume *= this.WaterVolumeMultiplier;
				// Volume steps 0.04 per frame toward the target and stays within 0 to 1.
				if (this.WaterAudio.volume < targetWaterVolume)
				{
					this.WaterAudio.volume = Mathf.Clamp(this.WaterAudio.volume + volumeDeltaPerFrame, 0f, 1f);
				}
				else if (this.WaterAudio.volume > targetWaterVolume)
				{
					this.WaterAudio.volume = Mathf.Clamp(this.WaterAudio.volume - volumeDeltaPerFrame, 0f, 1f);
				}
			}
			else
			{
				if (this.WaterAudio.volume > 0f)
				{
					this.WaterAudio.volume = Mathf.Clamp(this.WaterAudio.volume - volumeDeltaPerFrame, 0f, 1f);
				}
				// The loop stops once the fade drops below 0.05, so the next water entry counts as
				// a fresh start.
				if (this.WaterAudio.volume < 0.05f && this.WaterAudio.isPlaying)
				{
					this.WaterAudio.Stop();
				}
			}
		}
		// Boost start: restart the shared source with the unload clip and volume. Boost end:
		// restart it with the charge clip. Frames with no change leave it alone.
		if (this.mVehicle.IsBoosting && !this.mPreviousBoostState)
		{
			this.BoostAudioSource.Stop();
			this.BoostAudioSource.volume = this.BoostUnloadVolume;
			this.BoostAudioSource.clip = this.BoostUnload;
			this.BoostAudioSource.Play();
		}
		else if (!this.mVehicle.IsBoosting && this.mPreviousBoostState)
		{
			this.BoostAudioSource.Stop();
			this.BoostAudioSource.volume = this.BoostChargeVolume;
			this.BoostAudioSource.clip = this.BoostCharge;
			this.BoostAudioSource.Play();
		}
		this.mPreviousBoostState = this.mVehicle.IsBoosting;
	}

	/// <summary>
	/// Arms the landing check: the next collision with a bottom hit uses up this flag.
	/// </summary>
	private void VehicleTouchDown()
	{
		this.VehicleWasMidAir = true;
	}

	/// <summary>
	/// Sorts the collision into hit sides from its contact normals, drops sides whose relative
	/// speed is too low, then spawns one effect prefab chosen by the other object's tag. The
	/// priority is front, then either side, then bottom.
	/// </summary>
	private void VehicleCollision(Collision collision, Rigidbody rb)
	{
		bool frontHit = false;
		bool backHit = false;
		bool rightSideHit = false;
		bool leftSideHit = false;
		bool bottomHit = false;
		bool topHit = false;
		// Within one contact the else-if order decides: a normal that qualifies for several axes
		// counts only for the first. Different contacts can set different flags.
		for (int i = 0; i < collision.contacts.Length; i++)
		{
			// A normal within the threshold of -forward means the other surface pushes the vehicle
			// backwards, so the hit is on the front. A normal 30° off -forward with a 45°
			// threshold counts as front.
			if (Vector3.Angle(collision.contacts[i].normal, -rb.transform.forward) < this.CollisionAngelThreshold)
			{
				frontHit = true;
			}
			else if (Vector3.Angle(collision.contacts[i].normal, rb.transform.forward) < this.CollisionAngelThreshold)
			{
				backHit = true;
			}
			else if (Vector3.Angle(collision.contacts[i].normal, -rb.transform.right) < this.CollisionAngelThreshold)
			{
				rightSideHit = true;
			}
			else if (Vector3.Angle(collision.contacts[i].normal, rb.transform.right) < this.CollisionAngelThreshold)
			{
				leftSideHit = true;
			}
			else if (Vector3.Angle(collision.contacts[i].normal, rb.transform.up) < this.CollisionAngelThreshold)
			{
				bottomHit = true;
			}
			else if (Vector3.Angle(collision.contacts[i].normal, -rb.transform.up) < this.CollisionAngelThreshold)
			{
				topHit = true;
			}
		}
		if (collision.relativeVelocity.magnitude < this.FrontCollisionMinVelocity)
		{
			frontHit = false;
		}
		if (collision.relativeVelocity.magnitude < this.BackCollisionMinVelocity)
		{
			backHit = false;
		}
		if (collision.relativeVelocity.magnitude < this.SideCollisionMinVelocity)
		{
			rightSideHit = false;
		}
		if (collision.relativeVelocity.magnitude < this.SideCollisionMinVelocity)
		{
			leftSideHit = false;
		}
		// A bottom hit needs the touchdown flag and uses it up even when too slow. At 40 against a
		// minimum of 50, the flag clears and no effect spawns.
		if (this.VehicleWasMidAir && bottomHit)
		{
			this.VehicleWasMidAir = false;
			if (collision.relativeVelocity.magnitude < this.BottomCollisionMinVelocity)
			{
				bottomHit = false;
			}
		}
		else
		{
			bottomHit = false;
		}
		if (collision.relativeVelocity.magnitude < this.TopCollisionMinVelocity)
		{
			topHit = false;
		}
		GameObject collisionEffect = null;
		// The tag picks the prefab set: tiles, rock, two ground tags, metal or enemy (vehicle
		// set), two wood tags, and everything else (default set). A null prefab for the chosen
		// side means no effect.
		switch (collision.gameObject.tag)
		{
		case "matTiles":
			if (frontHit)
			{
				if (this.TilesFrontCollision != null)
				{
					collisionEffect = this.TilesFrontCollision.Spawn(base.transform.position);
				}
			}
			else if (rightSideHit || leftSideHit)
			{
				if (this.TilesSideCollision != null)
				{
					collisionEffect = this.TilesSideCollision.Spawn(base.transform.position);
				}
			}
			else if (bottomHit && this.TilesBottomCollision != null)
			{
				collisionEffect = this.TilesBottomCollision.Spawn(base.transform.position);
			}
			break;
		case "matRock":
			if (frontHit)
			{
				if (this.RockFrontCollision != null)
				{
					collisionEffect = this.RockFrontCollision.Spawn(base.transform.position);
				}
			}
			else if (rightSideHit || leftSideHit)
			{
				if (this.RockSideCollision != null)
				{
					collisionEffect = this.RockSideCollision.Spawn(base.transform.position);
				}
			}
			else if (bottomHit && this.RockBottomCollision != null)
			{
				collisionEffect = this.RockBottomCollision.Spawn(base.transform.position);
			}
			break;
		case "matDirt":
		case "riverbed":
			if (frontHit)
			{
				if (this.GroundFrontCollision != null)
				{
					collisionEffect = this.GroundFrontCollision.Spawn(base.transform.position);
				}
			}
			else if (rightSideHit || leftSideHit)
			{
				if (this.GroundSideCollision != null)
				{
					collisionEffect = this.GroundSideCollision.Spawn(base.transform.position);
				}
			}
			else if (bottomHit && this.GroundBottomCollision != null)
			{
				collisionEffect = this.GroundBottomCollision.Spawn(base.transform.position);
			}
			break;
		case "matMetal":
		case "enemy":
			if (frontHit)
			{
				if (this.VehicleFrontCollision != null)
				{
					collisionEffect = this.VehicleFrontCollision.Spawn(base.transform.position);
				}
			}
			else if (rightSideHit || leftSideHit)
			{
				if (this.VehicleSideCollision != null)
				{
					collisionEffect = this.VehicleSideCollision.Spawn(base.transform.position);
				}
			}
			else if (bottomHit && this.VehicleBottomCollision != null)
			{
				collisionEffect = this.VehicleBottomCollision.Spawn(base.transform.position);
			}
			break;
		case "matWood":
		case "wood":
			if (frontHit)
			{
				if (this.WoodFrontCollision != null)
				{
					collisionEffect = this.WoodFrontCollision.Spawn(base.transform.position);
				}
			}
			else if (rightSideHit || leftSideHit)
			{
				if (this.WoodSideCollision != null)
				{
					collisionEffect = this.WoodSideCollision.Spawn(base.transform.position);
				}
			}
			else if (bottomHit && this.WoodBottomCollision != null)
			{
				collisionEffect = this.WoodBottomCollision.Spawn(base.transform.position);
			}
			break;
		default:
			if (frontHit)
			{
				if (this.DefaultFrontCollision != null)
				{
					collisionEffect = this.DefaultFrontCollision.Spawn(base.transform.position);
				}
			}
			else if (rightSideHit || leftSideHit)
			{
				if (this.DefaultSideCollision != null)
				{
					collisionEffect = this.DefaultSideCollision.Spawn(base.transform.position);
				}
			}
			else if (bottomHit && this.DefaultBottomCollision != null)
			{
				collisionEffect = this.DefaultBottomCollision.Spawn(base.transform.position);
			}
			break;
		}
		// Effects spawn at the vehicle's position, not the contact point. Random yaw between -180
		// and 180 degrees keeps repeated effects from looking the same.
		if (collisionEffect != null && this.RandomVisualsEffectYOrientaion)
		{
			collisionEffect.transform.Rotate(Vector3.up, UnityEngine.Random.Range(-180f, 180f));
		}
	}

	public void PlayRepairSendSound()
	{
		this.RepairSendAudio.Play();
	}

	public void PlayRepairReceivedSound()
	{
		this.RepairReceivedAudio.Play();
	}

	/// <summary>
	/// Called with true while taking lavapool damage and false when it ends. True cancels any fade
	/// and restores the default volume. False starts a fresh fade-out.
	/// </summary>
	public void PlayLavapoolDamage(bool active)
	{
		if (active)
		{
			// Cancelling a fade restores the volume at once, so the sound carries on at full level
			// without restarting.
			if (this.LavapoolFadeoutCR != null)
			{
				base.StopCoroutine(this.LavapoolFadeoutCR);
				this.LavapoolAudio.volume = this.LavapoolAudioDefaultVolume;
			}
			if (!this.LavapoolAudio.isPlaying)
			{
				this.LavapoolAudio.volume = this.LavapoolAudioDefaultVolume;
				this.LavapoolAudio.Play();
			}
		}
		else
		{
			// Any running fade is stopped first, so only one fade lowers the volume at a time.
			if (this.LavapoolFadeoutCR != null)
			{
				base.StopCoroutine(this.LavapoolFadeoutCR);
			}
			this.LavapoolFadeoutCR = base.StartCoroutine(this.FadeoutLavapoolSound());
		}
	}

	/// <summary>
	/// Lowers the volume by 0.03 each frame, then stops the sound and clears the handle. From 0.6
	/// this takes about 20 frames.
	/// </summary>
	private IEnumerator FadeoutLavapoolSound()
	{
		while (this.LavapoolAudio.volume > 0.03f)
		{
			this.LavapoolAudio.volume -= 0.03f;
			yield return null;
		}
		this.LavapoolAudio.Stop();
		this.LavapoolFadeoutCR = null;
		yield break;
	}

	/// <summary>
	/// One engine layer: its clip loops on its own source, and its two curves map absolute speed to
	/// pitch and volume.
	/// </summary>
	[Serializable]
	public struct AudioSnippet
	{
		public AudioClip audioClip;

		public AnimationCurve pitch;

		public AnimationCurve volume;
	}
}
