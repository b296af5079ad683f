// Stand-in for UnityEngine.PlayerPrefs (Unity is not on this machine): int, float and string values kept apart,
// persisted as one JSON file (playerprefs.json) under Application.persistentDataPath, written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.json";

        /// <summary>
        /// Lets calls come from any thread, one at a time, whereas Unity allows PlayerPrefs calls
        /// only on the main thread.
        /// </summary>
        static readonly object gate = new object();
        static Dictionary<string, object> values;
        static string loadedFrom;

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static bool HasKey(string key)
        {
            lock (gate) return Current().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                if (Current().Remove(key)) Write();
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                Current();
                Write();
            }
        }

        /// <summary>Stand-in only: drops the in-memory copy, so the next access reads the file again.</summary>
        internal static void Reload()
        {
            lock (gate)
            {
                values = null;
                loadedFrom = null;
            }
        }

        // A value stored under another type reads as the default, as in Unity.
        static T Get<T>(string key, T defaultValue)
        {
            lock (gate) return Current().TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }

        static void Set(string key, object value)
        {
            lock (gate)
            {
                Current()[key] = value;
                // Every change is written to disk at once, unlike Unity, which keeps changes in
                // memory until Save or application quit.
                Write();
            }
        }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        // The values of the file under the current persistentDataPath, read on first use and when the path changes.
        static Dictionary<string, object> Current()
        {
            string path = FilePath;
            if (values != null && path == loadedFrom) return values;
            values = Read(path);
            loadedFrom = path;
            return values;
        }

        // File form: {"int":{"key":1},"float":{"key":0.5},"string":{"key":"text"}}.
        static Dictionary<string, object> Read(string path)
        {
            var result = new Dictionary<string, object>();
            if (!File.Exists(path)) return result;
            try
            {
                var root = JObject.Parse(File.ReadAllText(path));
                foreach (var p in Section(root, "int")) result[p.Name] = (int)p.Value;
                foreach (var p in Section(root, "float")) result[p.Name] = (float)p.Value;
                foreach (var p in Section(root, "string")) result[p.Name] = (string)p.Value ?? "";
            }
            catch (Exception ex) when (ex is JsonException || ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                Debug.LogWarning("PlayerPrefs: unreadable " + path + ", starting empty (" + ex.Message + ")");
                result.Clear();
            }
            return result;
        }

        static IEnumerable<JProperty> Section(JObject root, string name)
        {
            return root[name] is JObject section ? section.Properties() : new JProperty[0];
        }

        static void Write()
        {
            var root = new JObject { ["int"] = new JObject(), ["float"] = new JObject(), ["string"] = new JObject() };
            foreach (var pair in values)
            {
                string section = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                ((JObject)root[section])[pair.Key] = JToken.FromObject(pair.Value);
            }
            string path = loadedFrom;
            string temp = path + ".tmp";
            File.WriteAllText(temp, root.ToString(Formatting.Indented));
            File.Move(temp, path, true);
        }
    }
}
