/*
 * Moves a track-chasing hazard along the sector map's center line, at a speed shaped by how far it
 * trails the backmost player on screen. The static instance holds the newest one; an older
 * instance is destroyed without an explosion. Each frame it does nothing while time is paused or
 * no backmost player exists. Otherwise it steps along the track, eases its rotation toward the
 * track direction and optionally snaps to the map's height. Break, StopShedder and Die slow, stall
 * or remove it.
 */
using UnityEngine;
using DG.Tweening;

public class Shredder : MonoBehaviour {
	public static Shredder instance = null;

	public float Speed = 1.0f;
	private float previousSpeed = -1f;

	public AnimationCurve SpeedModifier;

	public bool CollapsingCaveSetup = false;
	public bool DisplayShredderInProgressBar;
	private ProgressBarGUI progressBarGUI;

	public bool FollowSectormapHeight = true;

	private Vector2 mMapPos;

	private float mDistanceOffset;

	public Transform ShredderCylinder;
	public float ShredderCylinderRotationSpeed = 0.4f;

	private LayerMask trackLayerMask;

	public bool ShreddingSoundFadeIn = true;
	public float ShreddingSoundFadeInTime = 2.0f;
	private AudioSource shredderAudio;

	public Transform RespawnPosition;

	public bool damageEnemies = true;

	void Start () {
		if (instance != null && instance != this) {
			instance.Die(false);
		}

		instance = this;

		// OnEnable runs before Start and has already filled progressBarGUI, so this repeats the
		// registration.
		if(progressBarGUI!=null && DisplayShredderInProgressBar){
			progressBarGUI.Shredder = transform;
		}

		mMapPos = Sectormap.instance.WorldToSectormap(transform.position);
	
		trackLayerMask = LayerMask.GetMask(new string[]{"Track", "Default", "Trigger"});

        // Fade in
        shredderAudio = GetComponent<AudioSource>();
        if(shredderAudio){
        	shredderAudio.loop = true;
        	if (ShreddingSoundFadeIn) {
        		float targetVolume = shredderAudio.volume;
        		shredderAudio.volume = 0f;
	            shredderAudio.DOFade(targetVolume, ShreddingSoundFadeInTime);
	        }
            shredderAudio.Play();
        }
	}

	public void TeleportToFrontBack(float newFrontBack) {
		// Keeps it off the map ends: 1.2 becomes 0.95 and -0.1 becomes 0.02.
		float clampedFrontBack = Mathf.Clamp(newFrontBack, 0.02f, 0.95f);
		Vector2 checkMapPos = new Vector2(0.5f, clampedFrontBack);
		Vector3 checkTrackDirection = Sectormap.instance.TrackDirectionAtPosition(checkMapPos).normalized;
		transform.position = Sectormap.instance.SectormapToWorld(checkMapPos);
		transform.LookAt(transform.position + checkTrackDirection, Vector3.up);
	}

	void OnEnable() {
		if (progressBarGUI == null) {
			progressBarGUI = ProgressBarGUI.instance;	
		}
		if (progressBarGUI != null && DisplayShredderInProgressBar) {
			progressBarGUI.Shredder = transform;
		}
	}
	
	void OnDisable() {
		if (progressBarGUI != null && DisplayShredderInProgressBar) {
			progressBarGUI.Shredder = null;
		}
	}

	void Update () {
		PlayerInformation backmostPlayerInformation = PlayerInformation.GetBackmostPlayer();
		if (Time.timeScale > 0 && backmostPlayerInformation != null) {
			// Get our sector's screen relative position ( switched so -1 is in front; 1 is in back)
			mMapPos = Sectormap.instance.WorldToSectormap(transform.position, true);
			if(mMapPos.y < 0) {
				Debug.LogError("Shredder sector pos is -1! Shredder will not update position or teleport player!");
				return;
			}
			float screenRelativeSectorFrontBack = Sectormap.instance.GetScreenRelativeFrontBack(mMapPos.y);

			//Get backmostPlayerInformation's sector's screen relative position
			float screenRelativeBackmostPlayerFrontBack = Sectormap.instance.GetScreenRelativeFrontBack(backmostPlayerInformation.MapCoord.y);


			if(backmostPlayerInformation.MapCoord.y < 0) {
				Debug.LogWarning("Player sector pos is -1! Shredder will not update position or teleport player!");
				return;
			}
			// Get the shredder's distance from the player
			float screenDistFromPlayer = screenRelativeBackmostPlayerFrontBack - screenRelativeSectorFrontBack;
            float speedModifier = SpeedModifier.Evaluate(screenDistFromPlayer);
            Vector3 trackDirection = Sectormap.instance.TrackDirectionAtPosition(mMapPos).normalized;
			// Forward steps use 1 percent of this and back-off steps 10 percent: with Speed 1, a
			// curve value of 1 and a 0.02 s frame, that is 0.02 units forward or 0.2 back.
			Vector3 slowTowards = trackDirection * Time.deltaTime * Speed * speedModifier * 100;

			// Backing off requires no collapsing cave setup and a positive offset set by BackOff,
			// and it lasts while the screen distance stays under that offset.
			if (!CollapsingCaveSetup && screenDistFromPlayer < mDistanceOffset && mDistanceOffset > 0) {
				// If we've burned through our no teleport zone - move back and slow down
				Quaternion newRotation = Quaternion.LookRotation(trackDirection, Vector3.up);
				transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, 0.05f);
				mMapPos = Sectormap.instance.WorldToSectormap(transform.position-slowTowards*0.1f, true);
				// Re-projecting through map coordinates with x fixed at 0.5 keeps the shredder on
				// the center line, whatever the step direction.
				transform.position = Sectormap.instance.SectormapToWorld(new Vector2(0.5f,mMapPos.y));	
			} else {
				Quaternion newRotation = Quaternion.LookRotation(trackDirection, Vector3.up);
				transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, 0.05f);
				mMapPos = Sectormap.instance.WorldToSectormap(transform.position+slowTowards*0.01f, true);
				transform.position = Sectormap.instance.SectormapToWorld(new Vector2(0.5f,mMapPos.y));	
			}
			RotateCylinder();
			UpdateSectormapHeight();
		}
	}

	void RotateCylinder() {
		if (ShredderCylinder != null) {
			// Fixed degrees per frame, not scaled by deltaTime.
			ShredderCylinder.Rotate(-ShredderCylinderRotationSpeed, 0, 0);		
		}
	}

	void UpdateSectormapHeight() {
		if (FollowSectormapHeight) {
			float localHeight = Sectormap.instance.GetHeightAtFrontBackCoordinate(mMapPos.y);
			transform.position = new Vector3(transform.position.x, localHeight, transform.position.z);
		}
	}
	
	Vector3 GetPlayerTeleportPosition(float shredderFrontback) {
		Vector2 teleportTargets = new Vector2(0.5f, shredderFrontback);
		// The probe starts 0.001 ahead of the front-back value and 2 units above the shredder,
		// casting 100 units down and including triggers.
		Vector3 raycastFrom = Sectormap.instance.SectormapToWorld(teleportTargets + new Vector2(0f, 0.001f));
		raycastFrom.y = transform.position.y + 2f;
		float checkOffset = 0.003f;		
		for (int i = 0; i < 10; ++i) {
			RaycastHit trackHit;
			if (Physics.Raycast(raycastFrom, Vector3.down, out trackHit, 100f, trackLayerMask, QueryTriggerInteraction.Collide)) {
				Vector3 trackHitpoint = trackHit.point;
				// A hit within 3 units above the death plane, or on a TemporaryDeath collider,
				// moves the probe 0.003 further ahead each try: to 0.003, then 0.006. A miss
				// retries the same point, and after 10 tries the last probe is used.
				if (trackHitpoint.y < LevelInfo.Instance.getDeathPlaneYCoordinate(shredderFrontback + checkOffset * i) + 3f || trackHit.collider.GetComponent<TemporaryDeath>() != null) {
					raycastFrom = Sectormap.instance.SectormapToWorld(teleportTargets + new Vector2(0f, checkOffset * (i + 1)));
					raycastFrom.y = transform.position.y + 2f;
				}
				else {
					break;
				}
			}
		}
		
		// Returns the probe origin, not the hit point.
		return raycastFrom;
	}
	
	void StopBreak() {
		// Restores the speed saved by a running Break before stopping it, since stopping it
		// mid-wait would leave breakSpeed in place.
		if (previousSpeed >= 0f) {
			Speed = previousSpeed;
		}
		previousSpeed = -1f;
		StopAllCoroutines();
	}

	/// <summary>
	/// previousSpeed of -1 means no brake is active; a call made during a brake only waits a frame.
	/// breakSpeed replaces Speed for slowdownTime seconds, then the saved value returns.
	/// </summary>
	public System.Collections.IEnumerator Break (float slowdownTime=2f, float breakSpeed=5) {
		if (previousSpeed >= 0f) {
			yield return null;
		}
		else {
			previousSpeed = Speed;
			Speed = breakSpeed; // Slow it down!
			yield return new WaitForSeconds(slowdownTime);
			Speed = previousSpeed;
			previousSpeed = -1f;
		}
	}
	
	public void StopShedder() {
        if (shredderAudio) {
            shredderAudio.Stop();    
        }
		StopBreak();
		Speed = 0.1f;
	}
	
	public void BackOff() {
		mDistanceOffset = 2f;
	}

	public void Die(bool withExplosion = true) {
        if (shredderAudio) {
            shredderAudio.Stop();    
        }
		if(withExplosion) {
			VehicleDestroyAnimation vda = gameObject.GetComponent<VehicleDestroyAnimation>();
			// Without a VehicleDestroyAnimation, only the audio stops and the object remains.
			if(vda != null) {
				vda.Explode();
			}
		} else {
			Destroy(gameObject);
		}
	}
}
