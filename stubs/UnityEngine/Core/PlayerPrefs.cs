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

        public static void DeleteKey(string key)
        {
            Data.strings.Remove(key);
        }

        /// <summary>
        /// Nothing reaches the file except through this call, since SetString and DeleteKey change
        /// only the copy in memory; Unity also writes preferences by itself when the application
        /// quits.
        /// </summary>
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
