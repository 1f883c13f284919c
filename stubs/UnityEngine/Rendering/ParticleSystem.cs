// Stand-in for UnityEngine.ParticleSystem (Unity engine): play state, emitted particles' lifetimes and module settings kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            float mMin, mMax;

            public MinMaxCurve(float constant)
            {
                mMin = mMax = constant;
            }
            public float constantMax { get { return mMax; } set { mMax = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        // The modules are views on their system, as in Unity: a copy still changes the system.
        public struct EmissionModule
        {
            internal ParticleSystem mSystem;

            public bool enabled { get { return mSystem.mEmissionEnabled; } set { mSystem.mEmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return mSystem.mRate; } set { mSystem.mRate = value; } }

            [Obsolete("rate property is deprecated. Use rateOverTime or rateOverDistance instead.")]
            public MinMaxCurve rate { get { return rateOverTime; } set { rateOverTime = value; } }
        }

        public struct ShapeModule
        {
            internal ParticleSystem mSystem;

            public bool enabled { get { return mSystem.mShapeEnabled; } set { mSystem.mShapeEnabled = value; } }
            public float radius { get { return mSystem.mShapeRadius; } set { mSystem.mShapeRadius = value; } }
        }

        internal bool mEmissionEnabled = true;
        internal MinMaxCurve mRate = new MinMaxCurve(10f);
        internal bool mShapeEnabled = true;
        internal float mShapeRadius = 1f;

        bool mPlaying, mPaused;
        float mPlayStart;
        readonly List<float> mParticleEnds = new List<float>();

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float simulationSpeed { get; set; } = 1f;
        public int maxParticles { get; set; } = 1000;

        public EmissionModule emission { get { return new EmissionModule { mSystem = this }; } }
        public ShapeModule shape { get { return new ShapeModule { mSystem = this }; } }

        [Obsolete("startSize property is deprecated. Use main.startSize or main.startSizeMultiplier instead.")]
        public float startSize { get; set; } = 1f;
        [Obsolete("startSpeed property is deprecated. Use main.startSpeed or main.startSpeedMultiplier instead.")]
        public float startSpeed { get; set; } = 5f;
        [Obsolete("startLifetime property is deprecated. Use main.startLifetime or main.startLifetimeMultiplier instead.")]
        public float startLifetime { get; set; } = 5f;
        [Obsolete("startColor property is deprecated. Use main.startColor instead.")]
        public Color startColor { get; set; } = Color.white;

        [Obsolete("emissionRate property is deprecated. Use emission.rateOverTime or emission.rateOverTimeMultiplier instead.")]
        public float emissionRate { get { return mRate.constantMax; } set { mRate = value; } }

        [Obsolete("enableEmission property is deprecated. Use emission.enabled instead.")]
        public bool enableEmission { get { return mEmissionEnabled; } set { mEmissionEnabled = value; } }

        float Now() { return Time.time * simulationSpeed; }

        // Playing lasts the duration unless it loops.
        bool Running()
        {
            if (mPlaying && !mPaused && !loop && Now() - mPlayStart >= duration) mPlaying = false;
            return mPlaying;
        }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (!ps.Running()) ps.mPlayStart = ps.Now();
                ps.mPlaying = true;
                ps.mPaused = false;
            }
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                ps.mPlaying = false;
                ps.mPaused = false;
            }
        }

        // Each emitted particle lives its start lifetime.
        public void Emit(int count)
        {
            float end = Now() + startLifetime;
            for (int i = 0; i < count && mParticleEnds.Count < maxParticles; i++) mParticleEnds.Add(end);
        }

        void Awake()
        {
            if (playOnAwake) Play(false);
        }
    }
}
