// The UnityEngine stand-in's driver (not a Unity API): used only by the host and the tests to run the engine.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineDriver
    {
        internal const int HookBeforeUpdate = 0;
        internal const int HookAfterFixedUpdate = 1;
        internal const int HookAfterUpdate = 2;

        // Raised by Reset so other stand-ins can clear their state.
        public static event Action OnReset;

        // Run each frame before Start/FixedUpdate/Update: input plug-ins.
        public static event Action BeforeUpdate;

        // Run after each fixed step's FixedUpdate: physics plug-ins.
        public static event Action AfterFixedUpdate;

        // Run after Update, coroutines and Invoke, before LateUpdate: tween and coroutine plug-ins, main-thread queues.
        public static event Action AfterUpdate;

        // Set by Application.Quit.
        public static bool QuitRequested { get; internal set; }

        // Every exception the scripts threw into the engine (logged as Unity does), oldest first.
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static void Raise(int hook)
        {
            Action a = hook == HookBeforeUpdate ? BeforeUpdate : hook == HookAfterFixedUpdate ? AfterFixedUpdate : AfterUpdate;
            if (a == null) return;
            foreach (Action d in a.GetInvocationList())
            {
                try
                {
                    d();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Destroys everything silently and clears scenes, time, input, coroutines, pending loads, quit flag, PlayerPrefs cache and Resources.
        public static void Reset()
        {
            PlayerLoop.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Forget();
            Resources.Reset();
            Application.Reset();
            Debug.Reset();
            QuitRequested = false;
            Exceptions.Clear();
            if (OnReset != null) OnReset();
        }

        public static void SetDataFolder(string path)
        {
            Application.sDataFolder = System.IO.Path.GetFullPath(path);
            PlayerPrefs.Forget();
        }

        // The scene list in build order, each with the builder that makes its objects.
        public static void RegisterScenes(params (string name, Action build)[] scenes)
        {
            SceneManager.sBuild.Clear();
            foreach ((string name, Action build) s in scenes) SceneManager.sBuild.Add(new KeyValuePair<string, Action>(s.name, s.build));
        }

        // Turns a root object built inactive into a prefab: an asset outside every scene whose clones start active.
        public static GameObject MakePrefab(GameObject root)
        {
            if (root.transform.parent != null) throw new ArgumentException("A prefab must be a root object.");
            if (root.activeInHierarchy) PlayerLoop.DeactivateTree(root);
            root.mAsset = true;
            root.mActiveSelf = true;
            root.mScene = 0;
            return root;
        }

        // What an animator controller asset holds for a trigger: the animation events of the clip it plays, in time order.
        public static void SetAnimationEvents(Animator animator, string trigger, params (string method, float time)[] events) { animator.mEvents[Animator.StringToHash(trigger)] = events; }

        public static void RegisterResource(string path, Func<Object> build) { Resources.sBuilders[path] = build; }

        // Loads build scene 0 at once, as the player does at start.
        public static void LoadFirstScene()
        {
            SceneManager.LoadScene(0);
            SceneManager.ProcessPending();
        }

        public static void RunFrame() { PlayerLoop.RunFrame(); }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !QuitRequested; i++) PlayerLoop.RunFrame();
        }

        // Frames of 1/60 s of unscaled time.
        public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds * 60f - 1e-4)); }

        // The key is down from the next frame on (GetKeyDown true for that frame) until released.
        public static void PressKey(KeyCode key) { Input.Press(key); }

        public static void ReleaseKey(KeyCode key) { Input.Release(key); }

        public static void SetAxis(string axisName, float value) { Input.SetAxis(axisName, value); }

        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
    }
}
