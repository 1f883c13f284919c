// Stand-in for UnityEngine.Coroutine and the yield instructions (Unity engine): a scheduler of IEnumerators.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoot;
        internal string mMethodName;
        internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal bool mDone;
        internal object mWait;
        internal int mWaitFrame;
        internal double mWaitUntil;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;

        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float mUntil;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
            // The deadline is fixed here and never reset, and setting waitTime does not move it.
            // Unity starts timing at the first keepWaiting check and resets afterwards, so an
            // instance can be yielded again.
            mUntil = Time.realtimeSinceStartup + time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < mUntil; } }
    }

    // The scheduler behind StartCoroutine.
    internal static class Coroutines
    {
        static readonly List<Coroutine> sAll = new List<Coroutine>();

        internal static void Clear() { sAll.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine { mOwner = owner, mRoot = routine, mMethodName = methodName };
            co.mStack.Push(routine);
            sAll.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            co.mDone = true;
            sAll.Remove(co);
        }

        internal static void StopWhere(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in sAll) if (match(co)) co.mDone = true;
            sAll.RemoveAll(match);
        }

        // Runs the coroutine until it waits for something that is not yet there.
        static void Step(Coroutine co)
        {
            while (!co.mDone)
            {
                if (co.mOwner.mDestroyed || !co.mOwner.gameObject.activeInHierarchy)
                {
                    Stop(co);
                    return;
                }
                IEnumerator top = co.mStack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(co);
                    return;
                }
                if (co.mDone) return;
                if (!more)
                {
                    co.mStack.Pop();
                    if (co.mStack.Count == 0)
                    {
                        Stop(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is CustomYieldInstruction)
                {
                    if (!((CustomYieldInstruction)y).keepWaiting) continue;
                }
                else if (y is IEnumerator)
                {
                    co.mStack.Push((IEnumerator)y);
                    continue;
                }
                else if (y is Coroutine && ((Coroutine)y).mDone)
                {
                    continue;
                }
                else if (y is AsyncOperation && ((AsyncOperation)y).isDone)
                {
                    continue;
                }
                co.mWait = y;
                co.mWaitFrame = Time.frameCount;
                if (y is WaitForSeconds) co.mWaitUntil = Time.sTime + ((WaitForSeconds)y).mSeconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            object y = co.mWait;
            if (y is WaitForEndOfFrame || y is WaitForFixedUpdate) return false;
            if (Time.frameCount <= co.mWaitFrame) return false;
            if (y is WaitForSeconds) return Time.sTime >= co.mWaitUntil;
            if (y is CustomYieldInstruction) return !((CustomYieldInstruction)y).keepWaiting;
            if (y is Coroutine) return ((Coroutine)y).mDone;
            if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
            return true;
        }

        // The phase after Update: resumes every coroutine whose wait is over.
        internal static void RunUpdatePhase()
        {
            foreach (Coroutine co in sAll.ToArray())
            {
                if (!co.mDone && Ready(co)) Step(co);
            }
        }

        internal static void RunEndOfFrame()
        {
            foreach (Coroutine co in sAll.ToArray())
            {
                if (!co.mDone && co.mWait is WaitForEndOfFrame) Step(co);
            }
        }

        internal static void RunAfterFixedStep()
        {
            foreach (Coroutine co in sAll.ToArray())
            {
                if (!co.mDone && co.mWait is WaitForFixedUpdate) Step(co);
            }
        }
    }

    // The Invoke/InvokeRepeating queue.
    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public float Rate;
            public int Frame;
        }

        static readonly List<Entry> sAll = new List<Entry>();

        internal static void Clear() { sAll.Clear(); }

        internal static void Add(MonoBehaviour owner, string method, float time, float rate)
        {
            sAll.Add(new Entry { Owner = owner, Method = method, Due = Time.sTime + time, Rate = rate, Frame = Time.frameCount });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            sAll.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method));
        }

        internal static void Run()
        {
            foreach (Entry e in sAll.ToArray())
            {
                if (!sAll.Contains(e)) continue;
                if (e.Owner.mDestroyed)
                {
                    sAll.Remove(e);
                    continue;
                }
                if (e.Frame >= Time.frameCount || Time.sTime < e.Due) continue;
                if (e.Rate > 0f) e.Due += e.Rate;
                else sAll.Remove(e);
                System.Reflection.MethodInfo m = Messages.Find(e.Owner.GetType(), e.Method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                    continue;
                }
                Messages.Call(e.Owner, m, null);
            }
        }
    }
}
