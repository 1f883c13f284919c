// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerGroup (Unity engine): exposed parameters and groups read from the mixer's data.
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
        // The group's path from the master group, e.g. "Master/FX".
        internal string path;
    }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> mDefaults = new Dictionary<string, float>();
        readonly Dictionary<string, float> mValues = new Dictionary<string, float>();
        readonly List<AudioMixerGroup> mGroups = new List<AudioMixerGroup>();

        // Builds a mixer from its data: {"name": ..., "groups": ["Master", "Master/Music", ...], "exposedParameters": {"MasterVolume": 0, ...}}.
        internal static AudioMixer FromJson(string json)
        {
            AudioMixer mixer = new AudioMixer();
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                JsonElement root = doc.RootElement;
                JsonElement e;
                mixer.name = root.TryGetProperty("name", out e) ? e.GetString() : "";
                if (root.TryGetProperty("groups", out e))
                {
                    foreach (JsonElement g in e.EnumerateArray())
                    {
                        string path = g.GetString();
                        AudioMixerGroup group = new AudioMixerGroup();
                        group.path = path;
                        group.name = path.Substring(path.LastIndexOf('/') + 1);
                        group.audioMixer = mixer;
                        mixer.mGroups.Add(group);
                    }
                }
                if (root.TryGetProperty("exposedParameters", out e))
                    foreach (JsonProperty p in e.EnumerateObject()) mixer.mDefaults[p.Name] = (float)p.Value.GetDouble();
            }
            return mixer;
        }

        // True only for an exposed parameter.
        public bool SetFloat(string name, float value)
        {
            if (name == null || !mDefaults.ContainsKey(name)) return false;
            mValues[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            if (name == null || !mDefaults.ContainsKey(name)) return false;
            if (!mValues.TryGetValue(name, out value)) value = mDefaults[name];
            return true;
        }

        // Groups whose path contains the sub-path ("Master" finds them all).
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            List<AudioMixerGroup> found = new List<AudioMixerGroup>();
            foreach (AudioMixerGroup g in mGroups)
                if (string.IsNullOrEmpty(subPath) || g.path.Contains(subPath)) found.Add(g);
            return found.ToArray();
        }
    }
}
