// Stand-in for the Unity engine (UnityEngine): PlayerPrefs. Values live in memory, are read on
// first use from PlayerPrefs.txt in Application.persistentDataPath and written there by Save,
// one "type<TAB>key<TAB>value" line each (invariant culture; keys and values hold no line breaks).
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine;

public static class PlayerPrefs {
    static readonly object gate = new object();
    static Dictionary<string, object> values; // int, float or string

    static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

    public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
    public static int GetInt(string key) => Get(key, 0);
    public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
    public static void SetInt(string key, int value) => Set(key, value);
    public static float GetFloat(string key) => Get(key, 0f);
    public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
    public static void SetFloat(string key, float value) => Set(key, value);
    public static string GetString(string key) => Get(key, "");
    public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
    public static void SetString(string key, string value) => Set(key, value);
    public static void DeleteKey(string key) { lock (gate) Values.Remove(key); }
    public static void DeleteAll() { lock (gate) Values.Clear(); }

    public static void Save() {
        lock (gate) {
            var lines = new List<string>();
            foreach (KeyValuePair<string, object> p in Values) {
                string type = p.Value is int ? "int" : p.Value is float ? "float" : "string";
                lines.Add(string.Format(CultureInfo.InvariantCulture, "{0}\t{1}\t{2}", type, p.Key, p.Value));
            }
            File.WriteAllLines(FilePath, lines);
        }
    }

    // A value stored with another type counts as missing, as in Unity.
    static T Get<T>(string key, T defaultValue) {
        lock (gate) return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
    }

    static void Set(string key, object value) { lock (gate) Values[key] = value; }

    static Dictionary<string, object> Values { // callers hold the lock
        get {
            if (values != null) return values;
            values = new();
            if (!File.Exists(FilePath)) return values;
            CultureInfo inv = CultureInfo.InvariantCulture;
            foreach (string line in File.ReadAllLines(FilePath)) {
                string[] p = line.Split('\t', 3);
                if (p.Length < 3) continue;
                if (p[0] == "int" && int.TryParse(p[2], NumberStyles.Integer, inv, out int i)) values[p[1]] = i;
                else if (p[0] == "float" && float.TryParse(p[2], NumberStyles.Float, inv, out float f)) values[p[1]] = f;
                else if (p[0] == "string") values[p[1]] = p[2];
            }
            return values;
        }
    }
}
