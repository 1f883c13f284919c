// Stand-in for UnityEngine.AudioSource, AudioClip and AudioSettings (Unity engine): playback state on the unscaled clock, no sound.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        // A silent clip of that many samples per channel.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip c = new AudioClip();
            c.name = name;
            c.samples = lengthSamples;
            c.channels = channels;
            c.frequency = frequency;
            return c;
        }
    }

    public static class AudioSettings
    {
        // The audio clock runs with unscaled time, as Unity's DSP clock does.
        public static double dspTime { get { return Time.unscaledTime; } }
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public class AudioSource : AudioBehaviour
    {
        bool mPlaying, mPaused;
        double mStartAt;     // dsp time the play begins (later than now for PlayDelayed/PlayScheduled)
        double mLastClock;
        float mPosition;     // seconds into the clip
        float mPitch = 1f;
        readonly List<float> mOneShotsLeft = new List<float>();
        AudioClip mClip;

        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public AudioClip clip
        {
            get { return mClip; }
            set
            {
                Advance();
                mClip = value;
                mPosition = 0f;
            }
        }

        public float pitch
        {
            get { return mPitch; }
            set
            {
                Advance();
                mPitch = value;
            }
        }

        // Brings the play position up to the clock: the clip advances by elapsed time times pitch.
        void Advance()
        {
            double now = AudioSettings.dspTime;
            double from = mLastClock;
            mLastClock = now;
            if (now <= from) return;
            // Pitch counts by its absolute value in this stub, so a negative pitch still moves the
            // position forward, unlike Unity, which plays the clip backwards.
            float pitchAbs = Mathf.Abs(mPitch);
            float elapsed = (float)(now - from) * pitchAbs;
            for (int i = mOneShotsLeft.Count - 1; i >= 0; i--)
            {
                mOneShotsLeft[i] -= elapsed;
                if (mOneShotsLeft[i] <= 0f) mOneShotsLeft.RemoveAt(i);
            }
            if (!mPlaying || mPaused) return;
            if (now <= mStartAt) return;
            elapsed = (float)(now - System.Math.Max(from, mStartAt)) * pitchAbs;
            float length = mClip != null ? mClip.length : 0f;
            mPosition += elapsed;
            if (mPosition < length) return;
            if (loop && length > 0f) mPosition %= length;
            else
            {
                mPlaying = false;
                mPosition = 0f;
            }
        }

        public bool isPlaying
        {
            get
            {
                Advance();
                return (mPlaying && !mPaused) || mOneShotsLeft.Count > 0;
            }
        }

        public float time
        {
            get
            {
                Advance();
                return mPosition;
            }
            set
            {
                Advance();
                mPosition = Mathf.Max(0f, value);
            }
        }

        void StartAt(double when)
        {
            Advance();
            if (mClip == null) return;
            if (mPlaying) mPosition = 0f;
            if (mPosition >= mClip.length) mPosition = 0f;
            mPlaying = true;
            mPaused = false;
            mStartAt = when;
        }

        public void Play() { StartAt(AudioSettings.dspTime); }

        public void PlayDelayed(float delay) { StartAt(AudioSettings.dspTime + delay); }

        public void PlayScheduled(double time) { StartAt(time); }

        public void Stop()
        {
            Advance();
            mPlaying = false;
            mPaused = false;
            mPosition = 0f;
            mOneShotsLeft.Clear();
        }

        public void Pause()
        {
            Advance();
            if (mPlaying) mPaused = true;
        }

        public void UnPause()
        {
            Advance();
            mPaused = false;
        }

        // As in Unity: playOnAwake starts the clip whenever the source is enabled, and disabling stops it.
        void OnEnable()
        {
            mLastClock = AudioSettings.dspTime;
            if (playOnAwake) Play();
        }

        void OnDisable() { Stop(); }
    }
}
