// Stand-in for Unity's PlayerPrefs. Not the real Unity: keys are kept in PlayerPrefs.json in the data folder,
// written on every change and on Save, and read again by Host.Start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        static readonly object s_Lock = new object();
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>(); // int, float or string
        static bool s_Loaded;

        static string file => Path.Combine(Application.dataFolder, "PlayerPrefs.json");

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static bool HasKey(string key) { lock (s_Lock) { EnsureLoaded(); return s_Values.ContainsKey(key); } }
        public static void DeleteKey(string key) { lock (s_Lock) { EnsureLoaded(); if (s_Values.Remove(key)) Write(); } }
        public static void DeleteAll() { lock (s_Lock) { s_Values.Clear(); s_Loaded = true; Write(); } }
        public static void Save() { lock (s_Lock) { EnsureLoaded(); Write(); } }

        static void Set(string key, object value) { lock (s_Lock) { EnsureLoaded(); s_Values[key] = value; Write(); } }
        static T Get<T>(string key, T defaultValue)
        {
            lock (s_Lock) { EnsureLoaded(); return s_Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }
        }

        internal static void Reload() { lock (s_Lock) { s_Loaded = false; EnsureLoaded(); } }

        static void EnsureLoaded()
        {
            if (s_Loaded) return;
            s_Loaded = true;
            s_Values.Clear();
            if (!File.Exists(file)) return;
            try
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(file));
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    var v = p.Value.GetProperty("v");
                    switch (p.Value.GetProperty("t").GetString())
                    {
                        case "int": s_Values[p.Name] = v.GetInt32(); break;
                        case "float": s_Values[p.Name] = v.GetSingle(); break;
                        default: s_Values[p.Name] = v.GetString(); break;
                    }
                }
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs file " + file + " could not be read: " + e.Message); }
        }

        static void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using var stream = File.Create(file);
            using var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true });
            w.WriteStartObject();
            foreach (var kv in s_Values)
            {
                w.WriteStartObject(kv.Key);
                switch (kv.Value)
                {
                    case int i: w.WriteString("t", "int"); w.WriteNumber("v", i); break;
                    case float f: w.WriteString("t", "float"); w.WriteNumber("v", float.IsFinite(f) ? f : 0f); break;
                    default: w.WriteString("t", "string"); w.WriteString("v", (string)kv.Value); break;
                }
                w.WriteEndObject();
            }
            w.WriteEndObject();
        }
    }
}
