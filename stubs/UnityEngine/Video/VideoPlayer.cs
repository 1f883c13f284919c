// Stand-in for UnityEngine.Video.VideoPlayer and VideoClip (Unity engine): playback state on the unscaled clock, no picture.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1
    }

    public enum VideoRenderMode
    {
        CameraFarPlane = 0,
        CameraNearPlane = 1,
        RenderTexture = 2,
        MaterialOverride = 3,
        APIOnly = 4
    }

    public enum VideoAudioOutputMode
    {
        None = 0,
        AudioSource = 1,
        Direct = 2
    }

    public class VideoClip : Object
    {
        public double length { get; internal set; }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        // Files are not decoded here: a video from a url is a blank placeholder this long.
        internal static double sPlaceholderLength = 2.0;

        static readonly List<VideoPlayer> sLive = new List<VideoPlayer>();

        bool mPrepared, mPreparing, mPlaying, mPaused, mPlayWhenPrepared;
        double mTime, mLastClock;
        string mUrl = "";
        VideoClip mClip;

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;

        public VideoSource source { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public VideoRenderMode renderMode { get; set; }
        public Camera targetCamera { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;

        // Giving a url or a clip switches the source to it, as in Unity.
        public string url { get { return mUrl; } set { mUrl = value ?? ""; source = VideoSource.Url; Unprepare(); } }
        public VideoClip clip { get { return mClip; } set { mClip = value; source = VideoSource.VideoClip; Unprepare(); } }

        public bool isPrepared { get { return mPrepared; } }
        public bool isPlaying { get { return mPlaying && !mPaused; } }
        public double length { get { return !mPrepared ? 0.0 : source == VideoSource.VideoClip ? (mClip != null ? mClip.length : 0.0) : sPlaceholderLength; } }
        public double time { get { return mTime; } set { mTime = System.Math.Max(0.0, value); } }

        void Unprepare()
        {
            mPrepared = mPreparing = mPlaying = mPaused = false;
            mTime = 0.0;
        }

        bool HasContent { get { return source == VideoSource.Url ? mUrl.Length > 0 : mClip != null; } }

        // Preparing completes on the next frame.
        public void Prepare()
        {
            if (mPrepared || !HasContent) return;
            mPreparing = true;
            Track();
        }

        public void Play()
        {
            if (!HasContent) return;
            if (!mPrepared)
            {
                mPlayWhenPrepared = true;
                Prepare();
                return;
            }
            BeginPlay();
        }

        void BeginPlay()
        {
            mPlayWhenPrepared = false;
            mPaused = false;
            if (mPlaying) return;
            mPlaying = true;
            mLastClock = Time.unscaledTime;
            Track();
            started?.Invoke(this);
        }

        public void Stop()
        {
            mPlaying = mPaused = mPlayWhenPrepared = false;
            mTime = 0.0;
        }

        void Track()
        {
            if (!sLive.Contains(this)) sLive.Add(this);
        }

        void OnEnable()
        {
            if (playOnAwake) Play();
        }

        void OnDisable() { Stop(); }

        void Step()
        {
            if (mPreparing)
            {
                mPreparing = false;
                mPrepared = true;
                prepareCompleted?.Invoke(this);
                if (mPlayWhenPrepared) BeginPlay();
                return;
            }
            double now = Time.unscaledTime;
            if (mPlaying && !mPaused)
            {
                mTime += (now - mLastClock) * playbackSpeed;
                if (mTime >= length)
                {
                    if (isLooping) mTime %= System.Math.Max(length, 1e-6);
                    else
                    {
                        mPlaying = false;
                        mTime = 0.0;
                    }
                    loopPointReached?.Invoke(this);
                }
            }
            mLastClock = now;
        }

        // Called once a frame by the engine: finishes preparing, advances playback and raises its events.
        internal static void StepAll()
        {
            for (int i = sLive.Count - 1; i >= 0; i--)
            {
                VideoPlayer p = i < sLive.Count ? sLive[i] : null;
                if (p == null || (!p.mPlaying && !p.mPreparing))
                {
                    if (i < sLive.Count) sLive.RemoveAt(i);
                    continue;
                }
                if (p.isActiveAndEnabled) p.Step();
            }
        }

        internal static void ResetAll()
        {
            sLive.Clear();
            sPlaceholderLength = 2.0;
        }
    }
}
