/*
 * Plays an intro video through the platform video player, then either loads the next scene or
 * releases player spawns. A MEC coroutine waits for the loading screen, switches Steam controllers
 * to menu controls, pauses music and starts playback at the mixer's volume. Submit, Cancel or a
 * mouse click skips the video. Afterwards it restores music and in-game controls and hides its
 * children; the static instance lets other code query IsPlaying.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using PlatformPC;
using MovementEffects;
using Rewired;

public class VideoPlayerInitializer : MonoBehaviour
{
	public static VideoPlayerInitializer instance = null;

	/// <summary>
	/// _playing starts true, so IsPlaying holds from Awake until playback stops, including the wait
	/// before the video starts.
	/// </summary>
	public static bool IsPlaying => instance != null && instance._playing;

	private bool _playing = true;
	public string VideoPath;
	public AudioMixer MasterMixer;
	public AudioClip VideoAudio;
	public string LoadSceneAfterVideo;
    public bool UseScenePreloader = true;

	public PlayerSpawn[] ActivateSpawnsAfterVideo;

	private Player inputPlayer;

	void Awake()
	{
		instance = this;
	}
	// Use this for initialization
	void Start()
	{
		Timing.RunCoroutine(PlayVideoCoroutine());
	}

	private void OnDestroy()
	{
		instance = null;
	}

	private IEnumerator<float> PlayVideoCoroutine()
	{
		Debug.Log("[VIDPLAYER] Videoplayer coroutine started...");

		while (ScenePreloader.sLoadingScreenVisible)
		{
			yield return Timing.WaitForOneFrame;
		}

		if (SteamManager.Initialized)
		{
			InputAdapter.SetActionSetForAllControllers(InputAdapterSteamController.ActionSets.MenuControls, false);
		}

		if (GenericSingletonBehaviour<KeyTipManager>.hasInstance)
		{
			KeyTipManager.SetCursorState(true, false);
		}

		// wait a frame to let other stuff finish up
		yield return Timing.WaitForOneFrame;

		// Pause music
		if (MusicManager.instance != null)
		{
			MusicManager.instance.PauseMusic();
		}

		Debug.Log("[VIDPLAYER] Waiting for platform video player initialization...");
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(VideoPlayer.InitVideoPlayer(VideoPath, gameObject, VideoAudio)));

		float vol;
		MasterMixer.GetFloat("MasterVolume", out vol);
		// Maps the mixer's decibel value onto 0..1 for the video player. If sMinDbValue were -80,
		// -20 dB gives 0.75, and values outside the range clamp.
		float gotVolume = Mathf.InverseLerp(VolumeSetting.sMinDbValue, 0f, vol);

		Debug.Log("[VIDPLAYER] Setting Video Volume to " + gotVolume + " ~= "+ vol + "db");
		VideoPlayer.SetVolume(gotVolume);

		Debug.Log("[VIDPLAYER] Starting video playback");
		VideoPlayer.Play();

		inputPlayer = PressureInputManager.PlayerOne;

		// to prevent instant quit due double button press
		yield return Timing.WaitForSeconds(0.5f);

		// The loop also ends when the video finishes on its own, and the same cleanup follows
		// either way.
		while (VideoPlayer.IsPlaying)
		{
			if (PressureInputManager.AnyPlayer.GetButtonDown("Submit") ||
				PressureInputManager.AnyPlayer.GetButtonDown("Cancel") ||
				Input.GetKeyDown(KeyCode.Mouse0) ||
				Input.GetKeyDown(KeyCode.Mouse1))
			{
				break;
			}
			yield return Timing.WaitForOneFrame;
		}		

		Debug.Log("[VIDPLAYER] Stopping video playback");
		VideoPlayer.Stop();
		_playing = false;
		// From now on, deactivate all render objects in child objects, so black screen renders correctly when loading
		// other scenes
		for (int childIndex = 0; childIndex < transform.childCount; childIndex++)
		{
			transform.GetChild(childIndex).gameObject.SetActive(false);
		}

		// Unpause music
		if (MusicManager.instance != null)
		{
			MusicManager.instance.UnPauseMusic();
		}

		if (SteamManager.Initialized)
		{
			InputAdapter.SetActionSetForAllControllers(PlatformPC.InputAdapterSteamController.ActionSets.InGameControls, false);
		}

		// When a scene is named, the object is left in place rather than destroyed. Spawns are
		// only released when no scene is named.
		if (!string.IsNullOrEmpty(LoadSceneAfterVideo))
		{
			Debug.Log("[VIDPLAYER] Loading next scene");

            // Loads the scene with the preloader if UseScenePreloader is True
            if (UseScenePreloader)
            {
                ScenePreloader.LoadScene(LoadSceneAfterVideo, true);
            }
            // Uses the standard Async load function when UseScenePreloader is False
            else
            {
                AsyncOperation AO = SceneManager.LoadSceneAsync(LoadSceneAfterVideo, LoadSceneMode.Single);
                // While activation is held back Unity reports progress up to 0.9, so the loop
                // waits for loading to finish before switching scenes.
                AO.allowSceneActivation = false;

                while (AO.progress < 0.9f)
                {
                    yield return Timing.WaitForOneFrame;
                }

                AO.allowSceneActivation = true;
            }

        }
		else
		{
			// list is null if we want to activate player immediately after video
			if (ActivateSpawnsAfterVideo != null && ActivateSpawnsAfterVideo.Length > 0)
			{
				if (GenericSingletonBehaviour<KeyTipManager>.hasInstance)
				{
					KeyTipManager.SetCursorState(true, true);
				}

				for (int spawnIndex = 0; spawnIndex < ActivateSpawnsAfterVideo.Length; spawnIndex++)
				{
					// With an empty or null array this step is skipped, but the object is still
					// destroyed.
					ActivateSpawnsAfterVideo[spawnIndex].WaitSpawning = false;
				}
			}

			Debug.Log("[VIDPLAYER] All done, destroying ourself");
			// Delete myself from scene
			Destroy(gameObject);
		}
	}
}
