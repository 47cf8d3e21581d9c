// Stand-in for UnityEngine (Unity engine): PlayerPrefs kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public partial class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
        }

        static readonly object _lock = new object();
        static Store _store;
        static string _path;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                var path = FilePath;
                if (_store != null && path == _path) return _store;
                _path = path;
                return _store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
            }
        }

        static T Get<T>(Dictionary<string, T> d, string key, T defaultValue) => d.TryGetValue(key, out var v) ? v : defaultValue;

        static void Set<T>(Dictionary<string, T> d, string key, T value)
        {
            Data.strings.Remove(key); Data.ints.Remove(key); Data.floats.Remove(key);
            d[key] = value;
            // Each set writes the file at once. Unity keeps changes in memory until Save is called
            // or the application quits.
            Save();
        }

        public static string GetString(string key, string defaultValue = "") { lock (_lock) return Get(Data.strings, key, defaultValue); }
        public static int GetInt(string key, int defaultValue = 0) { lock (_lock) return Get(Data.ints, key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { lock (_lock) return Get(Data.floats, key, defaultValue); }
        public static void SetString(string key, string value) { lock (_lock) Set(Data.strings, key, value); }
        public static void SetInt(string key, int value) { lock (_lock) Set(Data.ints, key, value); }
        public static void SetFloat(string key, float value) { lock (_lock) Set(Data.floats, key, value); }

        public static bool HasKey(string key)
        {
            lock (_lock) return Data.strings.ContainsKey(key) || Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (_lock)
            {
                // A deletion is also written to the file at once, where Unity waits for Save or
                // quit.
                if (Data.strings.Remove(key) | Data.ints.Remove(key) | Data.floats.Remove(key)) Save();
            }
        }

        public static void DeleteAll()
        {
            lock (_lock) { _store = new Store(); _path = FilePath; Save(); }
        }

        public static void Save()
        {
            lock (_lock) File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }

        // Stand-in only: forget the in-memory copy; the next call re-reads the file.
        public static void Reload()
        {
            lock (_lock) _store = null;
        }
    }
}
