// Stand-in of UnityEngine.PlayerPrefs for running the game without the engine: a JSON file
// PlayerPrefs.json under Application.persistentDataPath, read when first needed, written by Save.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // A key lives in one of the three maps, by the type it was last set with.
        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        static Store s_Store;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Store Data
        {
            get
            {
                if (s_Store == null)
                    s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), s_Json) : new Store();
                return s_Store;
            }
        }

        static void Set<T>(Dictionary<string, T> map, string key, T value) { DeleteKey(key); map[key] = value; }
        static T Get<T>(Dictionary<string, T> map, string key, T defaultValue) { return map.TryGetValue(key, out T v) ? v : defaultValue; }

        public static void SetInt(string key, int value) { Set(Data.ints, key, value); }
        public static void SetFloat(string key, float value) { Set(Data.floats, key, value); }
        public static void SetString(string key, string value) { Set(Data.strings, key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(Data.ints, key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(Data.floats, key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(Data.strings, key, defaultValue); }
        public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key); }
        /// <summary>
        /// Only this call writes the file, unlike Unity, which by default also writes the
        /// preferences to disk when the application quits.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, s_Json)); }

        internal static void DropCache() { s_Store = null; }
    }
}
