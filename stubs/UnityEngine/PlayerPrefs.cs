// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed values kept in PlayerPrefs.json under
// Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string s_file;
        static Dictionary<string, object> s_values;

        static Dictionary<string, object> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_values != null && file == s_file) return s_values;
                s_file = file;
                s_values = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, string[]>>(File.ReadAllText(file)))
                        s_values[kv.Key] = kv.Value[0] == "int" ? int.Parse(kv.Value[1]) : kv.Value[0] == "float" ? float.Parse(kv.Value[1], System.Globalization.CultureInfo.InvariantCulture) : (object)kv.Value[1];
                return s_values;
            }
        }

        /// <summary>
        /// Each set rewrites the whole JSON file at once; Unity keeps changes in memory and writes
        /// them only on Save or when the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            var data = new Dictionary<string, string[]>();
            foreach (var kv in Values)
                data[kv.Key] = new[] { kv.Value is int ? "int" : kv.Value is float ? "float" : "string", kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value?.ToString() };
            File.WriteAllText(s_file, JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        internal static void Reset() { s_values = null; s_file = null; }
    }
}
