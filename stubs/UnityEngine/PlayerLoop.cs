// Part of the UnityEngine stand-in (Unity engine): the object registry, lifecycle messages and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        static readonly List<GameObject> sObjects = new List<GameObject>();
        static readonly List<ScriptableObject> sAssets = new List<ScriptableObject>();
        static readonly List<Component> sLive = new List<Component>();
        static readonly List<MonoBehaviour> sStartQueue = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> sDestroyQueue = new List<KeyValuePair<Object, double>>();

        internal static void Register(GameObject go) { sObjects.Add(go); }

        internal static void Register(ScriptableObject so) { sAssets.Add(so); }

        internal static GameObject[] AllGameObjects() { return sObjects.ToArray(); }

        internal static object Create(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        internal static List<Object> FindObjects(Type type, bool includeInactive)
        {
            List<Object> list = new List<Object>();
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                foreach (GameObject go in sObjects)
                {
                    if (includeInactive || go.activeInHierarchy) list.Add(go);
                }
            }
            if (type != typeof(GameObject))
            {
                foreach (GameObject go in sObjects)
                {
                    if (!includeInactive && !go.activeInHierarchy) continue;
                    foreach (Component c in go.mComponents)
                    {
                        if (!c.mDestroyed && type.IsInstanceOfType(c)) list.Add(c);
                    }
                }
                foreach (ScriptableObject so in sAssets)
                {
                    if (type.IsInstanceOfType(so)) list.Add(so);
                }
            }
            return list;
        }

        // Lifecycle

        internal static void ActivateComponent(Component c)
        {
            if (!c.mAwoken)
            {
                c.mAwoken = true;
                Messages.Send(c, "Awake");
            }
            Behaviour b = c as Behaviour;
            if (c.mDestroyed || c.mLive || (b != null && !b.mEnabled) || !c.mGameObject.activeInHierarchy) return;
            Enable(c);
        }

        static void Enable(Component c)
        {
            c.mLive = true;
            if (c is MonoBehaviour) sLive.Add(c);
            Messages.Send(c, "OnEnable");
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mb.mStarted && !mb.mStartQueued && c.mLive)
            {
                mb.mStartQueued = true;
                sStartQueue.Add(mb);
            }
        }

        static void Disable(Component c)
        {
            if (!c.mLive) return;
            c.mLive = false;
            if (c is MonoBehaviour) sLive.Remove(c);
            Messages.Send(c, "OnDisable");
        }

        internal static void EnableBehaviour(Behaviour b)
        {
            if (!b.mAwoken) ActivateComponent(b);
            else if (!b.mLive) Enable(b);
        }

        internal static void DisableBehaviour(Behaviour b) { Disable(b); }

        static List<GameObject> Tree(GameObject root, bool activeOnly)
        {
            List<GameObject> list = new List<GameObject>();
            Collect(root, activeOnly, list);
            return list;
        }

        static void Collect(GameObject go, bool activeOnly, List<GameObject> list)
        {
            if (activeOnly && !go.mActiveSelf) return;
            list.Add(go);
            foreach (Transform child in go.mTransform.mChildren.ToArray()) Collect(child.mGameObject, activeOnly, list);
        }

        internal static void ActivateTree(GameObject root)
        {
            foreach (GameObject go in Tree(root, true))
            {
                foreach (Component c in go.mComponents.ToArray())
                {
                    if (!c.mDestroyed && go.activeInHierarchy) ActivateComponent(c);
                }
            }
        }

        internal static void DeactivateTree(GameObject root)
        {
            foreach (GameObject go in Tree(root, false))
            {
                foreach (Component c in go.mComponents.ToArray())
                {
                    Disable(c);
                    if (c is MonoBehaviour) Coroutines.StopWhere(co => co.mOwner == (object)c);
                }
            }
        }

        // Destruction

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t <= 0f)
            {
                if (obj.mDestroyPending) return;
                obj.mDestroyPending = true;
            }
            sDestroyQueue.Add(new KeyValuePair<Object, double>(obj, t <= 0f ? double.MinValue : Time.sTime + t));
        }

        static void ProcessDestroyQueue()
        {
            foreach (KeyValuePair<Object, double> e in sDestroyQueue.ToArray())
            {
                if (e.Value > Time.sTime) continue;
                sDestroyQueue.Remove(e);
                if (!e.Key.mDestroyed) DestroyNow(e.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.mDestroyed) return;
            if (obj is GameObject) DestroyGameObject((GameObject)obj);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component) DestroyComponent((Component)obj);
            else if (obj is ScriptableObject)
            {
                ScriptableObject so = (ScriptableObject)obj;
                Messages.Send(so, "OnDisable");
                Messages.Send(so, "OnDestroy");
                sAssets.Remove(so);
                so.mDestroyed = true;
            }
            else obj.mDestroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            Disable(c);
            if (c.mAwoken) Messages.Send(c, "OnDestroy");
            c.mGameObject.mComponents.Remove(c);
            Retire(c);
        }

        static void Retire(Component c)
        {
            c.mDestroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Coroutines.StopWhere(co => co.mOwner == mb);
                Invokes.Cancel(mb, null);
                sStartQueue.Remove(mb);
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = Tree(go, false);
            foreach (GameObject g in tree) g.mDestroyPending = true;
            if (go.activeInHierarchy) DeactivateTree(go);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.mComponents.ToArray())
                {
                    if (c.mAwoken && !c.mDestroyed) Messages.Send(c, "OnDestroy");
                }
            }
            Transform parent = go.mTransform.mParent;
            if (parent != null) parent.mChildren.Remove(go.mTransform);
            go.mTransform.mParent = null;
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.mComponents) Retire(c);
                sObjects.Remove(g);
                g.mDestroyed = true;
            }
        }

        // Scene change: destroys every root outside the kept scene, calling OnDisable/OnDestroy.
        internal static void DestroyScene(Predicate<int> sceneMatch)
        {
            foreach (GameObject go in sObjects.ToArray())
            {
                if (!go.mDestroyed && go.mTransform.mParent == null && sceneMatch(go.mScene)) DestroyGameObject(go);
            }
        }

        internal static void Clear()
        {
            foreach (GameObject go in sObjects)
            {
                go.mDestroyed = true;
                foreach (Component c in go.mComponents) c.mDestroyed = true;
            }
            foreach (ScriptableObject so in sAssets) so.mDestroyed = true;
            sObjects.Clear();
            sAssets.Clear();
            sLive.Clear();
            sStartQueue.Clear();
            sDestroyQueue.Clear();
            Coroutines.Clear();
            Invokes.Clear();
        }

        // The frame

        // Objects enabled by a Start start in the same frame, before their first FixedUpdate.
        static void RunStarts()
        {
            while (sStartQueue.Count > 0)
            {
                MonoBehaviour mb = sStartQueue[0];
                sStartQueue.RemoveAt(0);
                mb.mStartQueued = false;
                if (mb.mDestroyed || mb.mStarted || !mb.mLive) continue;
                mb.mStarted = true;
                MethodInfo m = Messages.Find(mb.GetType(), "Start");
                if (m == null) continue;
                IEnumerator routine = Messages.Call(mb, m, null) as IEnumerator;
                if (routine != null && !mb.mDestroyed && mb.gameObject.activeInHierarchy) Coroutines.Start(mb, routine, "Start");
            }
        }

        static void CallAll(string message)
        {
            foreach (Component c in sLive.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || !mb.mLive || !mb.mStarted) continue;
                MethodInfo m = Messages.Find(mb.GetType(), message);
                if (m != null) Messages.Call(mb, m, null);
            }
        }

        internal static void SendToAll(string message)
        {
            foreach (Component c in sLive.ToArray())
            {
                if (c.mLive && c is MonoBehaviour) Messages.Send(c, message);
            }
        }

        internal static void RunFrame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            EngineDriver.Raise(EngineDriver.HookBeforeUpdate);
            RunStarts();
            double step = Time.fixedDeltaTime;
            while (step > 0 && Time.sFixedTime + step <= Time.sTime + 1e-7)
            {
                Time.sFixedTime += step;
                Time.sInFixed = true;
                try
                {
                    CallAll("FixedUpdate");
                    EngineDriver.Raise(EngineDriver.HookAfterFixedUpdate);
                    Coroutines.RunAfterFixedStep();
                }
                finally
                {
                    Time.sInFixed = false;
                }
            }
            CallAll("Update");
            Coroutines.RunUpdatePhase();
            Invokes.Run();
            EngineDriver.Raise(EngineDriver.HookAfterUpdate);
            CallAll("LateUpdate");
            // The cameras draw after LateUpdate; scripts hear OnRenderObject once they have.
            if (Camera.allCameras.Length > 0) SendToAll("OnRenderObject");
            Coroutines.RunEndOfFrame();
            // Pending destroys run here, after LateUpdate, OnRenderObject and end-of-frame
            // coroutines. Unity instead destroys them once the current Update loop ends and before
            // rendering.
            ProcessDestroyQueue();
            SceneManager.ProcessPending();
        }
    }
}
