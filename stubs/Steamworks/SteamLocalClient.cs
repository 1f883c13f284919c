// Stand-in for the Steam client itself (Steamworks.NET stand-in): the signed-in local user, the data folder and the callback queue.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Steamworks
{
    public static class SteamLocalClient
    {
        public static readonly CSteamID LocalUser = new CSteamID(76561197960265729ul);
        public const string LocalPersonaName = "Player";
        public static readonly AppId_t AppId = new AppId_t(0u);

        private static readonly object sLock = new object();
        private static readonly Dictionary<Type, List<Action<object>>> sCallbacks = new Dictionary<Type, List<Action<object>>>();
        private static readonly Dictionary<ulong, Action<object, bool>> sCallResults = new Dictionary<ulong, Action<object, bool>>();
        private static List<object> sQueuedCallbacks = new List<object>();
        private static List<KeyValuePair<ulong, object>> sQueuedResults = new List<KeyValuePair<ulong, object>>();
        private static ulong sNextCall = 1;

        // Where the stand-in keeps its files: the engine's data folder.
        public static string DataFolder
        {
            get { return UnityEngine.Application.persistentDataPath; }
        }

        internal static void Register(Type type, Action<object> handler)
        {
            lock (sLock)
            {
                if (!sCallbacks.TryGetValue(type, out List<Action<object>> list))
                {
                    sCallbacks[type] = list = new List<Action<object>>();
                }
                list.Add(handler);
            }
        }

        internal static void SetCallResult(SteamAPICall_t call, Action<object, bool> handler)
        {
            lock (sLock)
            {
                sCallResults[call.m_SteamAPICall] = handler;
            }
        }

        internal static void QueueCallback(object callback)
        {
            lock (sLock)
            {
                sQueuedCallbacks.Add(callback);
            }
        }

        internal static SteamAPICall_t QueueCallResult(object result)
        {
            lock (sLock)
            {
                SteamAPICall_t call = new SteamAPICall_t(sNextCall++);
                sQueuedResults.Add(new KeyValuePair<ulong, object>(call.m_SteamAPICall, result));
                return call;
            }
        }

        // Hands everything queued so far to its handlers; what they queue waits for the next run.
        internal static void Dispatch()
        {
            List<object> callbacks;
            List<KeyValuePair<ulong, object>> results;
            lock (sLock)
            {
                callbacks = sQueuedCallbacks;
                results = sQueuedResults;
                sQueuedCallbacks = new List<object>();
                sQueuedResults = new List<KeyValuePair<ulong, object>>();
            }
            foreach (object callback in callbacks)
            {
                Action<object>[] handlers;
                lock (sLock)
                {
                    if (!sCallbacks.TryGetValue(callback.GetType(), out List<Action<object>> list))
                    {
                        continue;
                    }
                    handlers = list.ToArray();
                }
                foreach (Action<object> handler in handlers)
                {
                    handler(callback);
                }
            }
            foreach (KeyValuePair<ulong, object> result in results)
            {
                Action<object, bool> handler;
                lock (sLock)
                {
                    if (!sCallResults.Remove(result.Key, out handler))
                    {
                        continue;
                    }
                }
                handler(result.Value, false);
            }
        }

        internal static void Clear()
        {
            lock (sLock)
            {
                sCallbacks.Clear();
                sCallResults.Clear();
                sQueuedCallbacks.Clear();
                sQueuedResults.Clear();
            }
        }

        internal static T LoadJson<T>(string fileName) where T : new()
        {
            string path = Path.Combine(DataFolder, fileName);
            if (!File.Exists(path))
            {
                return new T();
            }
            return JsonSerializer.Deserialize<T>(File.ReadAllText(path)) ?? new T();
        }

        internal static void SaveJson<T>(string fileName, T data)
        {
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(Path.Combine(DataFolder, fileName), JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
