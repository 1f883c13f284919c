// Stand-in for UnityEngine.Material and UnityEngine.Shader (Unity engine): property values kept by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> sIds = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

        // Every shader name resolves: the shaders are blank placeholders.
        public static Shader Find(string name)
        {
            Shader s;
            // Unity returns null for a name it does not know, but here a shader is made and kept
            // by name.
            if (!sShaders.TryGetValue(name, out s) || s == null)
            {
                s = new Shader();
                s.name = name;
                sShaders[name] = s;
            }
            return s;
        }

        public static int PropertyToID(string name)
        {
            lock (sIds)
            {
                int id;
                if (!sIds.TryGetValue(name, out id))
                {
                    id = sIds.Count + 1;
                    sIds[name] = id;
                }
                return id;
            }
        }

        internal static string NameOf(int id)
        {
            lock (sIds)
            {
                foreach (KeyValuePair<string, int> kv in sIds) if (kv.Value == id) return kv.Key;
            }
            return "#" + id;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> mValues = new Dictionary<string, object>();
        readonly HashSet<string> mKeywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (KeyValuePair<string, object> kv in source.mValues) mValues[kv.Key] = kv.Value;
            mKeywords.UnionWith(source.mKeywords);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        // The standard colour and texture, and every property given a value.
        public bool HasProperty(string name) { return name == "_Color" || name == "_MainTex" || mValues.ContainsKey(name); }
        public bool HasProperty(int nameID) { return HasProperty(Shader.NameOf(nameID)); }

        T Get<T>(string name, T fallback)
        {
            object v;
            return mValues.TryGetValue(name, out v) && v is T ? (T)v : fallback;
        }

        public void SetColor(string name, Color value) { mValues[name] = value; }
        public void SetColor(int nameID, Color value) { SetColor(Shader.NameOf(nameID), value); }
        public Color GetColor(string name) { return Get(name, name == "_Color" ? Color.white : Color.clear); }
        public Color GetColor(int nameID) { return GetColor(Shader.NameOf(nameID)); }

        public void SetFloat(string name, float value) { mValues[name] = value; }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.NameOf(nameID), value); }
        public float GetFloat(string name) { return Get(name, 0f); }
        public float GetFloat(int nameID) { return GetFloat(Shader.NameOf(nameID)); }

        public void SetInt(string name, int value) { SetFloat(name, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }

        public void SetVector(string name, Vector4 value) { mValues[name] = value; }
        public void SetVector(int nameID, Vector4 value) { SetVector(Shader.NameOf(nameID), value); }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }

        public void SetTexture(string name, Texture value) { mValues[name] = value; }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.NameOf(nameID), value); }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }

        /// <summary>
        /// Offset and scale are kept apart from any _ST vector, so GetVector of the name plus _ST
        /// does not see them, unlike Unity.
        /// </summary>
        public void SetTextureOffset(string name, Vector2 value) { mValues[name + "_ST.offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_ST.offset", Vector2.zero); }
        public void SetTextureScale(string name, Vector2 value) { mValues[name + "_ST.scale"] = value; }
        public Vector2 GetTextureScale(string name) { return Get(name + "_ST.scale", Vector2.one); }

        public void EnableKeyword(string keyword) { mKeywords.Add(keyword); }
        public void DisableKeyword(string keyword) { mKeywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return mKeywords.Contains(keyword); }
    }
}
