// Stand-in for UnityEngine.Animator (Unity engine): parameters kept by name hash, the state it was told to play per layer.
// A trigger given a clip's animation events (by the driver) calls each by name on its object at the event's time.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public struct AnimatorStateInfo
    {
        internal int mHash;
        internal float mNormalizedTime;

        public bool IsName(string name) { return mHash != 0 && Animator.StringToHash(name) == mHash; }
    }

    public class Animator : Behaviour
    {
        // A layer's state and how far it has played, advanced lazily from the clock.
        class Layer
        {
            public int hash;
            public float time;
        }

        readonly Dictionary<int, object> mParams = new Dictionary<int, object>();
        readonly Dictionary<int, Layer> mLayers = new Dictionary<int, Layer>();
        // Set by the driver: the events of the clip each trigger plays, in time order.
        internal readonly Dictionary<int, (string method, float time)[]> mEvents = new Dictionary<int, (string method, float time)[]>();
        readonly List<(string method, float time)> mPending = new List<(string method, float time)>();
        float mEventTime;
        float mLastClock = -1f;
        bool mStopped;

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }

        // CRC-32 of the name, as Unity hashes state and parameter names.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (char ch in name ?? "")
            {
                crc ^= (byte)ch;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        T Get<T>(int id)
        {
            object v;
            return mParams.TryGetValue(id, out v) && v is T ? (T)v : default(T);
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id)
        {
            mParams[id] = true;
            (string method, float time)[] events;
            if (!mEvents.TryGetValue(id, out events)) return;
            Advance();
            if (mPending.Count == 0) EngineDriver.AfterUpdate += PlayEvents;
            mPending.Clear();
            mPending.AddRange(events);
            mEventTime = 0f;
        }

        // Each frame, as the animation update does: calls the events whose time has come.
        void PlayEvents()
        {
            if (this != null) Advance();
            while (this != null && mPending.Count > 0 && mPending[0].time <= mEventTime)
            {
                string method = mPending[0].method;
                mPending.RemoveAt(0);
                gameObject.SendMessage(method);
            }
            if (this == null || mPending.Count == 0)
            {
                mPending.Clear();
                EngineDriver.AfterUpdate -= PlayEvents;
            }
        }

        public void ResetTrigger(string name) { mParams[StringToHash(name)] = false; }
        public void ResetTrigger(int id) { mParams[id] = false; }
        public void SetBool(string name, bool value) { mParams[StringToHash(name)] = value; }
        public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
        public void SetInteger(string name, int value) { mParams[StringToHash(name)] = value; }

        float Clock() { return updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time; }

        void Advance()
        {
            float now = Clock();
            if (mLastClock >= 0f && isActiveAndEnabled && !mStopped)
            {
                foreach (Layer l in mLayers.Values) l.time += (now - mLastClock) * speed;
                mEventTime += (now - mLastClock) * speed;
            }
            mLastClock = now;
        }

        Layer LayerAt(int index)
        {
            Layer l;
            if (!mLayers.TryGetValue(index, out l)) mLayers[index] = l = new Layer();
            return l;
        }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            Advance();
            Layer l = LayerAt(layer < 0 ? 0 : layer);
            if (normalizedTime == float.NegativeInfinity) normalizedTime = l.hash == stateNameHash ? l.time : 0f;
            l.hash = stateNameHash;
            mStopped = false;
            l.time = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            Layer l = LayerAt(layerIndex);
            return new AnimatorStateInfo { mHash = l.hash, mNormalizedTime = l.time };
        }

        // Unity 5's Stop: the animator stops advancing until told to play again.
        [System.Obsolete("Stop is obsolete. Use Animator.enabled = false instead.")]
        public void Stop()
        {
            Advance();
            mStopped = true;
        }

        // Steps the animator by the given time, as a manual update does.
        public void Update(float deltaTime)
        {
            Advance();
            foreach (Layer l in mLayers.Values) l.time += deltaTime * speed;
            mEventTime += deltaTime * speed;
        }
    }
}
