// Stand-in for the Unity engine (not rebuilt): PlayerPrefs kept in a plain text file (game.prefs.txt in the current
// directory, or the file named by PREFS_FILE), one "key<TAB>type<TAB>value" a line; loaded lazily, written on each change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Each Set or DeleteAll rewrites the whole file at once. Unity keeps changes in memory and
    /// writes them to disk on PlayerPrefs.Save or when the application quits.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath => Environment.GetEnvironmentVariable("PREFS_FILE") ?? "game.prefs.txt";
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        var k = Unescape(p[0]);
                        if (p[1] == "i") values[k] = int.Parse(p[2], inv);
                        else if (p[1] == "f") values[k] = float.Parse(p[2], inv);
                        else values[k] = Unescape(p[2]);
                    }
                return values;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
        static void Write()
        {
            var lines = new List<string>();
            foreach (var kv in Values)
                lines.Add(Escape(kv.Key) + "\t" + (kv.Value is int i ? "i\t" + i.ToString(inv) : kv.Value is float f ? "f\t" + f.ToString("R", inv) : "s\t" + Escape((string)kv.Value)));
            File.WriteAllLines(FilePath, lines);
        }
        static T Get<T>(string key, T def) => Values.TryGetValue(key, out var v) && v is T t ? t : def;
        static void Set(string key, object v) { Values[key] = v; Write(); }

        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void DeleteAll() { Values.Clear(); Write(); }
    }
}
