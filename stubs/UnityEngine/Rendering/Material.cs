// Stand-in for UnityEngine.Material and UnityEngine.Shader (Unity engine): property values kept by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

        // Every shader name resolves: the shaders are blank placeholders.
        public static Shader Find(string name)
        {
            Shader s;
            if (!sShaders.TryGetValue(name, out s) || s == null)
            {
                s = new Shader();
                s.name = name;
                sShaders[name] = s;
            }
            return s;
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
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        // The standard colour and texture, and every property given a value.
        public bool HasProperty(string name) { return name == "_Color" || name == "_MainTex" || mValues.ContainsKey(name); }

        T Get<T>(string name, T fallback)
        {
            object v;
            return mValues.TryGetValue(name, out v) && v is T ? (T)v : fallback;
        }

        public void SetColor(string name, Color value) { mValues[name] = value; }

        public void SetTexture(string name, Texture value) { mValues[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }

        public void SetTextureOffset(string name, Vector2 value) { mValues[name + "_ST.offset"] = value; }

        public void EnableKeyword(string keyword) { mKeywords.Add(keyword); }
    }
}
