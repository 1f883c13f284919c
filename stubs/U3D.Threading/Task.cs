// Stand-in for U3D.Threading.Tasks.Task: Run really runs on a worker thread; RunInMainThread queues to the engine's frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

namespace U3D.Threading.Tasks
{
    public class Task
    {
        private static readonly ConcurrentQueue<Action> sMainThreadQueue = new ConcurrentQueue<Action>();
        private static readonly List<System.Threading.Tasks.Task> sWorkers = new List<System.Threading.Tasks.Task>();
        private static bool sHooked;

        private readonly System.Threading.Tasks.Task mTask;

        private Task(System.Threading.Tasks.Task task)
        {
            mTask = task;
        }

        public static Task Run(Action action)
        {
            Hook();
            var task = System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    RunInMainThread(() => Debug.LogException(e));
                }
            });
            lock (sWorkers)
            {
                sWorkers.RemoveAll(t => t.IsCompleted);
                sWorkers.Add(task);
            }
            return new Task(task);
        }

        public static Task RunInMainThread(Action action)
        {
            Hook();
            sMainThreadQueue.Enqueue(action);
            return new Task(null);
        }

        /// <summary>Driver use only (host and tests): waits until every worker has finished.</summary>
        public static void WaitForWorkers()
        {
            System.Threading.Tasks.Task[] running;
            lock (sWorkers)
            {
                running = sWorkers.ToArray();
            }
            System.Threading.Tasks.Task.WaitAll(running);
        }

        private static void Hook()
        {
            if (sHooked)
            {
                return;
            }
            sHooked = true;
            EngineDriver.AfterUpdate += RunMainThreadQueue;
            EngineDriver.OnReset += () =>
            {
                WaitForWorkers();
                while (sMainThreadQueue.TryDequeue(out _))
                {
                }
            };
        }

        private static void RunMainThreadQueue()
        {
            while (sMainThreadQueue.TryDequeue(out Action action))
            {
                action();
            }
        }
    }
}
