// Stand-in for UnityEngine.Resources (Unity engine): assets registered through the driver, or files under Resources/ (text, or prefabs in plain JSON).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Func<Object>> sBuilders = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();
        static readonly string[] sTextExtensions = { ".txt", ".tsv", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        internal static void Reset()
        {
            sBuilders.Clear();
            sLoaded.Clear();
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Find(path);
            if (o == null) return null;
            if (systemTypeInstance.IsInstanceOfType(o)) return o;
            GameObject go = o as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return null;
        }

        static IEnumerable<string> Roots()
        {
            yield return Path.Combine(AppContext.BaseDirectory, "Resources");
            yield return Path.GetFullPath("Resources");
        }

        static Object Find(string path)
        {
            Object o;
            if (sLoaded.TryGetValue(path, out o) && o != null) return o;
            Func<Object> build;
            if (sBuilders.TryGetValue(path, out build)) o = build();
            else o = FromFile(path);
            if (o != null) sLoaded[path] = o;
            return o;
        }

        static Object FromFile(string path)
        {
            // Only text files and JSON prefabs are found, so images, audio and other assets that
            // Unity loads from Resources give null here.
            foreach (string root in Roots())
            {
                foreach (string ext in sTextExtensions)
                {
                    string file = Path.Combine(root, path + ext);
                    if (!File.Exists(file)) continue;
                    GameObject prefab = ext == ".json" ? PrefabFromJson(File.ReadAllText(file)) : null;
                    if (prefab != null) return prefab;
                    TextAsset t = new TextAsset(File.ReadAllBytes(file));
                    t.name = Path.GetFileNameWithoutExtension(file);
                    return t;
                }
            }
            return null;
        }

        // A prefab in its plain form, {"name", "components": [{"type", "fields": {name: value}}]}, built as
        // EngineDriver.MakePrefab builds one, so its scripts never wake; any other JSON stays text.
        static GameObject PrefabFromJson(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                JsonElement root = doc.RootElement, components;
                if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("components", out components)) return null;
                GameObject go = new GameObject(root.GetProperty("name").GetString());
                go.SetActive(false);
                foreach (JsonElement c in components.EnumerateArray())
                {
                    string typeName = c.GetProperty("type").GetString();
                    Type type = null;
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) type = type ?? a.GetType(typeName);
                    Component comp = go.AddComponent(type);
                    foreach (JsonProperty p in c.GetProperty("fields").EnumerateObject())
                    {
                        FieldInfo f = type.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        f.SetValue(comp, JsonSerializer.Deserialize(p.Value.GetRawText(), f.FieldType));
                    }
                }
                return EngineDriver.MakePrefab(go);
            }
        }
    }
}
