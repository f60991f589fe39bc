// Stand-in for the Unity engine: PlayerPrefs, kept in one JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Store Data
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return store;
            }
        }

        public static void SetInt(string key, int value)
        {
            DeleteKey(key);
            Data.ints[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Data.ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            DeleteKey(key);
            Data.floats[key] = value;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float value;
            return Data.floats.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            DeleteKey(key);
            Data.strings[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Data.strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static void DeleteAll()
        {
            store = new Store();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }

        /// <summary>Drops what is held in memory, so the next read comes from the file.</summary>
        internal static void Reset()
        {
            store = null;
        }
    }
}
