// Stand-in for the engine: PlayerPrefs, a key store kept in a plain text file (one key a line).
using System.Collections.Generic;
using System.Globalization;
using System.IO;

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
                if (p[1] == "int") s_Values[p[0]] = int.Parse(p[2], CultureInfo.InvariantCulture);
                else s_Values[p[0]] = float.Parse(p[2], CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Until Open has set a path, Save writes nothing and values last only for the run; Unity
        /// keeps them in a per-platform store.
        /// </summary>
        public static void Save()
        {
            if (s_Path == null) return;
            var lines = new List<string>();
            foreach (var kv in s_Values)
            {
                lines.Add(kv.Key + "\t" + (kv.Value is int ? "int" : "float") + "\t" + System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(s_Path, lines);
        }

        public static void SetInt(string key, int value) { s_Values[key] = value; }
        public static void SetFloat(string key, float value) { s_Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { return s_Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
    }
}
