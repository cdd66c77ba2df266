// Stand-in for the engine: PlayerPrefs, a key store kept in a plain text file (one key a line).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string s_Path;
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        internal static void Open(string path)
        {
            s_Path = path;
            s_Values.Clear();
            if (path == null || !File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Unescape(p[0]), value = Unescape(p[2]);
                if (p[1] == "int") s_Values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                else if (p[1] == "float") s_Values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                else s_Values[key] = value;
            }
        }

        public static void Save()
        {
            if (s_Path == null) return;
            var lines = new List<string>();
            foreach (var kv in s_Values)
            {
                string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                lines.Add(Escape(kv.Key) + "\t" + type + "\t" + Escape(System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
            }
            File.WriteAllLines(s_Path, lines);
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t"); }
        static string Unescape(string s) { return Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value); }

        public static void SetInt(string key, int value) { s_Values[key] = value; }
        public static void SetFloat(string key, float value) { s_Values[key] = value; }
        public static void SetString(string key, string value) { s_Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { return s_Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return s_Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { s_Values.Remove(key); }
        public static void DeleteAll() { s_Values.Clear(); }
    }
}
