/*
 * Plays an intro followed by an endless run of loop clips without gaps, scheduling each clip on
 * the audio DSP clock and alternating between the AudioSources found on this object. Play
 * schedules the intro and fills a buffer of loop indices. About a second before each clip ends,
 * Update schedules the next loop on the idle source at nextEventTime and swaps currentSource.
 * PauseMusic and UnPauseMusic move nextEventTime to halt or resume that scheduling.
 * AlternativeMusic can be cross-faded against the main sources, and volume ramps use unscaled time
 * so they still run while the game's time scale is changed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicManager : MonoBehaviour
{
	public static MusicManager instance;

	public AudioClip Intro;

	public bool PlayOnStart = true;
	public float PlaybackDelay;
	public int ForcedInitialLoop = -1;

	public AudioClip[] Loops;


	public AudioSource AlternativeMusic;
	private Coroutine mFadeCR;

	private AudioSource[] mAudio; //!< music audio source. Should be two sources for switching between tracks when looping.
	private int previousSource;
	private int currentSource;

	private float mMusicSourceVolumeLevel = 0.0f;

	/// <summary>
	/// DSP time at which the clip most recently scheduled will end, so it is the start time for the
	/// next clip.
	/// </summary>
	double nextEventTime;
	/// <summary>
	/// Loop indices for one pass through Loops, consumed through indexIterator and refilled by
	/// FillIndexBuffer once exhausted.
	/// </summary>
	private int[] indexBuffer;
	private int indexIterator = 0;
	private bool mPlaying = false; //!< Global playing status set by Play()

	void Awake()
	{
		instance = this;
		mAudio = GetComponents<AudioSource>();
	}

	IEnumerator Start()
	{
		// Waits frame by frame until the loading screen is gone, so the intro's scheduled start is
		// not spent behind it.
		while(ScenePreloader.sLoadingScreenVisible)
		{
			yield return null;
		}

		// Realtime wait, so a paused or scaled time scale does not stretch the delay.
		yield return new WaitForSecondsRealtime(PlaybackDelay);

		// make sure there is no race condition with video start
		if (PlayOnStart && VideoPlayerInitializer.instance == null)
		{
			Play();
		}

		// Ensure minimal music volume for safety
		float volume = 0.0f;
		// Reads the mixer parameter through the first source's output group, so mAudio must hold
		// at least one source with a mixer group assigned.
		mAudio[0].outputAudioMixerGroup.audioMixer.GetFloat("MusicVolume", out volume);
		if (volume <= VolumeSetting.sMinDbValue)
		{
			mAudio[0].outputAudioMixerGroup.audioMixer.SetFloat("MusicVolume", -100.0f);
		}
	}

	void Update()
	{
		double time = AudioSettings.dspTime;

		// Schedules one second ahead of the boundary so PlayScheduled has time to start
		// sample-accurately; a looping current source is left alone, and mPlaying stays false
		// until Play runs.
		if (mPlaying && time + 1.0 > nextEventTime && !mAudio[currentSource].loop)
		{
			// The other source holding Intro means the intro is what is playing now, so only the
			// first loop after it is forced; the buffer index still advances in that case.
			if (ForcedInitialLoop >= 0 && mAudio[1 - currentSource].clip == Intro)
			{
				mAudio[currentSource].clip = Loops[ForcedInitialLoop];
			}
			else
			{
				mAudio[currentSource].clip = Loops[indexBuffer[indexIterator]];
			}

			mAudio[currentSource].PlayScheduled(nextEventTime);

			// Example: a loop scheduled at 15.1 lasting 20 s moves nextEventTime to 35.1, so
			// Update acts again once dspTime passes 34.1.
			nextEventTime += mAudio[currentSource].clip.length;

			previousSource = currentSource;
			// The swap assumes exactly two sources: previousSource is the one just scheduled and
			// currentSource becomes the idle one.
			currentSource = 1 - currentSource;

			indexIterator++;

			if (indexIterator >= indexBuffer.Length)
			{
				FillIndexBuffer();
			}
		}
	}

	public void ReplacePlayingMusic(AudioSource newSource)
	{
		if (newSource == null)
		{
			Debug.LogWarning("MusicManager, ReplacePlayingMusic: Trying to replace audio source with missing component.");
			return;
		}

		// Stops both slots and puts newSource in the current slot; Update keeps scheduling onto
		// that slot only while newSource.loop is false.
		mAudio[currentSource].Stop();
		mAudio[previousSource].Stop();

		mAudio[currentSource] = newSource;
		mAudio[currentSource].Play();
	}

	public void Play()
	{
		mPlaying = true;
		mAudio[currentSource].clip = Intro;

		// Saved as the target level that CrossFade restores the main sources to; before Play has
		// run it is 0.
		mMusicSourceVolumeLevel = mAudio[0].volume;

		// Starting 0.1 s ahead gives the scheduler lead time. Example: dspTime 5.0 and a 10 s
		// intro schedule it at 5.1 and set nextEventTime to 15.1.
		nextEventTime = AudioSettings.dspTime + 0.1;

		mAudio[currentSource].PlayScheduled(nextEventTime);

		nextEventTime += mAudio[currentSource].clip.length;

		previousSource = currentSource;
		currentSource = 1 - currentSource;

		FillIndexBuffer();
	}

	private void FillIndexBuffer()
	{
		// Each pass asks CarrotHelper for Loops.Length indices in the range 0 to Loops.Length - 1;
		// Loops must not be empty.
		CarrotHelper.SetupRandomIndex(0, Loops.Length - 1);

		List<int> tmpList = new List<int>();

		for (int i = 0; i < Loops.Length; i++)
		{
			tmpList.Add(CarrotHelper.PickRandomIndex());
		}

		indexBuffer = tmpList.ToArray();

		indexIterator = 0;
	}

	public void SetMusicVolume(float volume)
	{
		if (mAudio.Length > 0)
		{
			mAudio[0].outputAudioMixerGroup.audioMixer.SetFloat("MusicVolume", volume);
		}
	}

	#region Cross Fade

	public void SwitchBetweenAlternativeMusic(bool altMusicOn)
	{
		if (AlternativeMusic != null)
		{
			if (mFadeCR != null)
			{
				StopCoroutine(mFadeCR);
				mFadeCR = null;
			}

			// A running fade is stopped first so two fades never write the volumes at once; the
			// new fade starts from whatever levels the old one reached.
			mFadeCR = StartCoroutine(CrossFade(altMusicOn));
		}
	}

	public void PauseMusic()
	{
		mAudio[previousSource].Pause();
		// Pushing nextEventTime far ahead keeps Update's one-second check from scheduling anything
		// while paused.
		nextEventTime = 999999.0;
	}

	public void UnPauseMusic()
	{
		// A null clip means Play has never assigned one, so playback starts from the intro
		// instead.
		if (mAudio[previousSource].clip == null)
		{
			Play();
			return;
		}

		mAudio[previousSource].UnPause();
		// Rebuilds the end time from the resumed clip's remaining length. Example: a 30 s clip
		// paused at 12 s ends 18 s after now.
		nextEventTime = AudioSettings.dspTime + mAudio[previousSource].clip.length - mAudio[previousSource].time;
	}

	IEnumerator CrossFade(bool altMusicOn)
	{
		if (altMusicOn)
		{
			AlternativeMusic.Play();
		}

		float startMain = mAudio[0].volume;
		float startAlt = AlternativeMusic.volume;

		// Turning the alternative on fades main to silence and alternative up to the level saved
		// in Play; turning it off does the reverse.
		float endMain = altMusicOn ? 0.0f : mMusicSourceVolumeLevel;
		float endAlt = altMusicOn ? mMusicSourceVolumeLevel : 0.0f;

		float t = 0;

		while (t < 1)
		{
			float mainVolume = Mathf.Lerp(startMain, endMain, t);
			float altVolume = Mathf.Lerp(startAlt, endAlt, t);

			for (int i = 0; i < mAudio.Length; i++)
			{
				mAudio[i].volume = mainVolume;
			}
			AlternativeMusic.volume = altVolume;

			// Doubling unscaled delta makes the fade last about half a second of real time.
			t += Time.unscaledDeltaTime * 2;

			yield return null;
		}

		if (!altMusicOn)
		{
			AlternativeMusic.Stop();
		}
		else
		{
			// When switching to the alternative, the main sources are left at exactly zero rather
			// than at the last interpolated value.
			foreach (AudioSource s in mAudio)
			{
				s.volume = 0;
			}
		}

		mFadeCR = null;
	}

	/// <summary>
	/// Public coroutine that the caller must start; it fades only the main sources, over about one
	/// second of unscaled time, and leaves AlternativeMusic untouched.
	/// </summary>
	public IEnumerator FadeoutLevelMusic()
	{
		float startMain = mAudio[0].volume;
		float endMain = 0.0f;
		float t = 0;

		while (t < 1)
		{
			float mainVolume = Mathf.Lerp(startMain, endMain, t);

			for (int i = 0; i < mAudio.Length; i++)
			{
				mAudio[i].volume = mainVolume;
			}

			t += Time.unscaledDeltaTime;

			yield return null;
		}

		foreach (AudioSource s in mAudio)
		{
			s.volume = 0;
		}
	}


	#endregion
}
