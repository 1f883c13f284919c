// Stand-in for MEC (More Effective Coroutines), MovementEffects.Timing: IEnumerator<float> coroutines run on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public struct CoroutineHandle
    {
        internal readonly int Id;

        internal CoroutineHandle(int id)
        {
            Id = id;
        }
    }

    /// <summary>
    /// A coroutine yields the local time at which it wants to run again: WaitForOneFrame resumes it
    /// next frame, WaitForSeconds after that many seconds of scaled time, WaitUntilDone when another
    /// coroutine has ended.
    /// </summary>
    public static class Timing
    {
        public const float WaitForOneFrame = float.NegativeInfinity;

        private class Routine
        {
            public int Id;
            public IEnumerator<float> Body;
            public float ResumeAt;
            public int WaitingFor;
        }

        private static readonly List<Routine> sRoutines = new List<Routine>();
        private static int sNextId = 1;
        private static int sPendingWaitFor;
        private static bool sHooked;

        public static float LocalTime
        {
            get { return Time.time; }
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            Hook();
            var routine = new Routine { Id = sNextId++, Body = coroutine };
            sRoutines.Add(routine);
            // As in MEC, the first step runs at once.
            Step(routine);
            return new CoroutineHandle(routine.Id);
        }

        public static float WaitForSeconds(float waitTime)
        {
            if (float.IsNaN(waitTime))
            {
                waitTime = 0f;
            }
            return LocalTime + waitTime;
        }

        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            sPendingWaitFor = IsRunning(otherCoroutine) ? otherCoroutine.Id : 0;
            return float.NaN;
        }

        public static bool IsRunning(CoroutineHandle handle)
        {
            return sRoutines.Exists(r => r.Id == handle.Id);
        }

        private static void Hook()
        {
            if (sHooked)
            {
                return;
            }
            sHooked = true;
            EngineDriver.AfterUpdate += Update;
            EngineDriver.OnReset += () => sRoutines.Clear();
        }

        private static void Update()
        {
            foreach (Routine routine in sRoutines.ToArray())
            {
                if (!sRoutines.Contains(routine))
                {
                    continue;
                }
                if (routine.WaitingFor != 0)
                {
                    if (sRoutines.Exists(r => r.Id == routine.WaitingFor))
                    {
                        continue;
                    }
                    routine.WaitingFor = 0;
                }
                else if (routine.ResumeAt > LocalTime)
                {
                    continue;
                }
                Step(routine);
            }
        }

        private static void Step(Routine routine)
        {
            sPendingWaitFor = 0;
            bool more;
            try
            {
                more = routine.Body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                sRoutines.Remove(routine);
                return;
            }
            float next = routine.Body.Current;
            if (float.IsNaN(next))
            {
                routine.WaitingFor = sPendingWaitFor;
                routine.ResumeAt = float.NegativeInfinity;
            }
            else
            {
                routine.ResumeAt = next;
            }
            sPendingWaitFor = 0;
        }
    }
}
