// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed key/values kept in a file in the data folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.json";
        static Dictionary<string, string[]> sValues;

        static Dictionary<string, string[]> Values
        {
            get
            {
                if (sValues == null)
                {
                    string path = Path.Combine(Application.DataFolder, FileName);
                    sValues = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path)) ?? new Dictionary<string, string[]>()
                        : new Dictionary<string, string[]>();
                }
                return sValues;
            }
        }

        internal static void Forget() { sValues = null; }

        static string Read(string key, string type)
        {
            string[] v;
            return Values.TryGetValue(key, out v) && v[0] == type ? v[1] : null;
        }

        static void Write(string key, string type, string value)
        {
            Values[key] = new[] { type, value };
            // Every Set writes the whole file at once, while Unity writes to disk only on Save or
            // on quit.
            Save();
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            string v = Read(key, "int");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static void SetInt(string key, int value) { Write(key, "int", value.ToString(CultureInfo.InvariantCulture)); }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            return Read(key, "string") ?? defaultValue;
        }

        public static void SetString(string key, string value) { Write(key, "string", value ?? ""); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void Save()
        {
            File.WriteAllText(Path.Combine(Application.DataFolder, FileName), JsonSerializer.Serialize(Values));
        }
    }
}
