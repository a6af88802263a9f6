// Stand-in for UnityEngine.PlayerPrefs: a real key-value store, kept in the file
// PlayerPrefs.json under Application.persistentDataPath and written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> store;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Reload()
        {
            store = null;
        }

        static Dictionary<string, JsonElement> Store
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return store;
            }
        }

        static void Set(string key, object value)
        {
            Store[key] = JsonSerializer.SerializeToElement(value);
            // Every change is written to disk at once. Unity keeps changes in memory until Save or
            // quit.
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Store));
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            return Store.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }
        public static void SetInt(string key, int value) { Set(key, value); }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            return Store.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }
        public static void SetString(string key, string value) { Set(key, value); }

        public static void DeleteKey(string key)
        {
            if (Store.Remove(key)) Save();
        }
    }
}
