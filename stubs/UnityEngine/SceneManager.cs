// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes built by registered builders, loaded at frame end.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal readonly int mHandle;

        internal Scene(int handle) { mHandle = handle; }

        public string name { get { SceneManager.Data d = SceneManager.Get(mHandle); return d == null ? null : d.Name; } }

        public int buildIndex { get { SceneManager.Data d = SceneManager.Get(mHandle); return d == null ? -1 : d.BuildIndex; } }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in PlayerLoop.AllGameObjects())
            {
                if (go.transform.parent == null && go.mScene == mHandle) list.Add(go);
            }
            return list.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.mHandle == b.mHandle; }

        public static bool operator !=(Scene a, Scene b) { return a.mHandle != b.mHandle; }

        public override bool Equals(object other) { return other is Scene && ((Scene)other).mHandle == mHandle; }

        public override int GetHashCode() { return mHandle; }
    }

    public static class SceneManager
    {
        internal sealed class Data
        {
            public string Name;
            public int BuildIndex;
            public bool Loaded;
        }

        sealed class Pending
        {
            public string Name;
            public int BuildIndex;
            public LoadSceneMode Mode;
            public AsyncOperation Op;
        }

        internal const int DontDestroyHandle = 1;
        static readonly Dictionary<int, Data> sScenes = new Dictionary<int, Data>();
        static readonly List<Pending> sPending = new List<Pending>();
        internal static readonly List<KeyValuePair<string, Action>> sBuild = new List<KeyValuePair<string, Action>>();
        static int sNextHandle;
        static int sActive;

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() { Reset(); }

        internal static int CurrentHandle { get { return sActive; } }

        internal static Data Get(int handle)
        {
            Data d;
            return sScenes.TryGetValue(handle, out d) ? d : null;
        }

        internal static void Reset()
        {
            sScenes.Clear();
            sPending.Clear();
            sBuild.Clear();
            sceneLoaded = null;
            sScenes[DontDestroyHandle] = new Data { Name = "DontDestroyOnLoad", BuildIndex = -1, Loaded = true };
            sScenes[2] = new Data { Name = "", BuildIndex = -1, Loaded = true };
            sActive = 2;
            sNextHandle = 3;
        }

        public static int sceneCountInBuildSettings { get { return sBuild.Count; } }

        public static Scene GetActiveScene() { return new Scene(sActive); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, -1, mode); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Queue(null, sceneBuildIndex, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(sceneName, -1, mode, new AsyncOperation()); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Queue(null, sceneBuildIndex, mode, new AsyncOperation()); }

        static AsyncOperation Queue(string name, int index, LoadSceneMode mode, AsyncOperation op = null)
        {
            if (name == null)
            {
                if (index < 0 || index >= sBuild.Count)
                {
                    Debug.LogError("Scene with build index: " + index + " couldn't be loaded because it has not been added to the build settings.");
                    return null;
                }
                name = sBuild[index].Key;
            }
            else
            {
                // A name missing from the build list is still queued with index -1 and loads as an
                // empty scene, where Unity logs an error and loads nothing.
                index = sBuild.FindIndex(e => e.Key == name || e.Key.EndsWith("/" + name));
                if (index >= 0) name = sBuild[index].Key;
            }
            sPending.Add(new Pending { Name = name, BuildIndex = index, Mode = mode, Op = op });
            return op;
        }

        static void Unload(int handle)
        {
            Data d = Get(handle);
            if (d == null || !d.Loaded || handle == DontDestroyHandle) return;
            PlayerLoop.DestroyScene(h => h == handle);
            d.Loaded = false;
            sScenes.Remove(handle);
        }

        // End of frame: applies plain loads now, async ones once activation was allowed a frame before.
        internal static void ProcessPending()
        {
            foreach (Pending p in sPending.ToArray())
            {
                if (p.Op != null)
                {
                    if (!p.Op.mActivationSeen)
                    {
                        p.Op.mProgress = 0.9f;
                        if (p.Op.allowSceneActivation) p.Op.mActivationSeen = true;
                        continue;
                    }
                }
                sPending.Remove(p);
                Load(p);
                if (p.Op != null) p.Op.Finish();
            }
        }

        static void Load(Pending p)
        {
            if (p.Mode == LoadSceneMode.Single)
            {
                foreach (int h in new List<int>(sScenes.Keys))
                {
                    if (h != DontDestroyHandle) Unload(h);
                }
            }
            int handle = sNextHandle++;
            sScenes[handle] = new Data { Name = p.Name, BuildIndex = p.BuildIndex, Loaded = true };
            if (p.Mode == LoadSceneMode.Single)
            {
                sActive = handle;
                Time.sLevelLoadTime = Time.sTime;
            }
            Action build = p.BuildIndex >= 0 ? sBuild[p.BuildIndex].Value : null;
            int keep = sActive;
            sActive = handle;
            if (build == null) Debug.Log("scene " + p.Name + " has no builder: loaded empty");
            else
            {
                try
                {
                    build();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            sActive = p.Mode == LoadSceneMode.Single ? handle : keep;
            if (sceneLoaded != null) sceneLoaded(new Scene(handle), p.Mode);
        }
    }
}
