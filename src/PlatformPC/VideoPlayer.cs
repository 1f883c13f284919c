using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

namespace PlatformPC
{
    /// <summary>
    /// Plays one full-screen video on the PC: the engine's video player for the picture and a
    /// separate audio source for its sound track.
    /// </summary>
    public static class VideoPlayer
    {
        private static UnityEngine.Video.VideoPlayer sPlayer;
        private static AudioSource sAudio;

        /// <summary>
        /// Sets up the players on host for the video at path and waits until the video is prepared.
        /// </summary>
        public static IEnumerator<float> InitVideoPlayer(string path, GameObject host, AudioClip audio)
        {
            sPlayer = host.GetComponent<UnityEngine.Video.VideoPlayer>();
            if (sPlayer == null)
            {
                sPlayer = host.AddComponent<UnityEngine.Video.VideoPlayer>();
            }
            sPlayer.playOnAwake = false;
            sPlayer.isLooping = false;
            sPlayer.renderMode = UnityEngine.Video.VideoRenderMode.CameraNearPlane;
            sPlayer.targetCamera = Camera.main;
            // The sound comes from its own clip, not from the video file.
            sPlayer.audioOutputMode = UnityEngine.Video.VideoAudioOutputMode.None;
            sPlayer.url = path;

            sAudio = host.GetComponent<AudioSource>();
            if (sAudio == null)
            {
                sAudio = host.AddComponent<AudioSource>();
            }
            sAudio.playOnAwake = false;
            sAudio.loop = false;
            sAudio.clip = audio;

            sPlayer.Prepare();
            // Without a file there is nothing to prepare, and playback ends at once.
            while (sPlayer != null && !string.IsNullOrEmpty(path) && !sPlayer.isPrepared)
            {
                yield return Timing.WaitForOneFrame;
            }
        }

        /// <summary>
        /// Volume of the video's sound, 0..1.
        /// </summary>
        public static void SetVolume(float volume)
        {
            if (sAudio != null)
            {
                sAudio.volume = Mathf.Clamp01(volume);
            }
        }

        public static void Play()
        {
            if (sPlayer != null)
            {
                sPlayer.Play();
            }
            if (sAudio != null && sAudio.clip != null)
            {
                sAudio.Play();
            }
        }

        public static bool IsPlaying
        {
            get { return sPlayer != null && sPlayer.isPlaying; }
        }

        public static void Stop()
        {
            if (sPlayer != null)
            {
                sPlayer.Stop();
            }
            if (sAudio != null)
            {
                sAudio.Stop();
            }
        }
    }
}
