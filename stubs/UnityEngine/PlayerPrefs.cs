// Stand-in for the Unity engine (not on this machine): PlayerPrefs kept in a plain text file, one
// "key<TAB>i|s<TAB>value" a line, so that saved data survives a restart of the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string _path;
        static Dictionary<string, object> values;

        /// <summary>The file the values are kept in (a setting: the host and tests choose it).</summary>
        public static string path
        {
            get { return _path ?? Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt"; }
            set { _path = value; values = null; }
        }

        static Dictionary<string, object> Values()
        {
            if (values != null) return values;
            values = new Dictionary<string, object>();
            if (File.Exists(path))
                foreach (string[] p in File.ReadAllLines(path).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                    values[p[0]] = p[1] == "i" ? int.Parse(p[2]) : (object)Uri.UnescapeDataString(p[2]);
            return values;
        }

        public static void Save()
        {
            File.WriteAllLines(path, Values().Select(kv => kv.Key + "\t" + (kv.Value is int ? "i\t" + kv.Value : "s\t" + Uri.EscapeDataString((string)kv.Value))));
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values().TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { Values()[key] = value; Save(); }
        public static string GetString(string key, string defaultValue = "") { return Values().TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { Values()[key] = value; Save(); }
        public static bool HasKey(string key) { return Values().ContainsKey(key); }
        public static void DeleteAll() { Values().Clear(); Save(); }
    }
}
