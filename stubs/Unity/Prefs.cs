// Stand-in for the Unity engine: PlayerPrefs kept in a JSON file whose path the setting UNITY_PREFS_FILE gives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store _store;
        static string _path;

        /// <summary>The file named by UNITY_PREFS_FILE, or player.prefs in the working folder.</summary>
        static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PREFS_FILE");
                return string.IsNullOrEmpty(path) ? "player.prefs" : path;
            }
        }

        static Store Data
        {
            get
            {
                // Changing UNITY_PREFS_FILE reloads from the new file and drops values not yet
                // saved. Unity also writes prefs when the application quits, which this stub never
                // does.
                if (_store == null || _path != FilePath)
                {
                    _path = FilePath;
                    _store = File.Exists(_path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(_path)) : new Store();
                }
                return _store;
            }
        }

        public static bool HasKey(string key)
        {
            return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Data.ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Data.strings.Remove(key);
            Data.ints[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Data.strings.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Data.ints.Remove(key);
            Data.strings[key] = value;
        }

        /// <summary>Writes the values set so far to the file.</summary>
        public static void Save()
        {
            Store data = Data;
            File.WriteAllText(_path, JsonSerializer.Serialize(data));
        }
    }
}
