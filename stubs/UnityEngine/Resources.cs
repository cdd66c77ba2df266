// Stand-in for the engine: Resources.Load of the placeholder assets (prefab text files, text assets, blank art and sounds).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; private set; }
        internal TextAsset(string name, string text) { m_Name = name; this.text = text; }
    }

    public static class Resources
    {
        internal static bool s_MakingAsset;
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static readonly Regex s_Attribute = new Regex(@"(?<=\s)(?:(pos|rot|scale|layer|tag|renderer|materials|collider|camera|animation|script)=|inactive(?=\s|$))");

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.Name;
            if (!s_Cache.TryGetValue(key, out Object asset)) s_Cache[key] = asset = Make(path, type);
            return asset;
        }

        static Object Make(string path, Type type)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path), dir = Path.GetDirectoryName(file), stem = Path.GetFileName(file);
            // A prefab is built here from a text description, not read from Unity's serialized
            // asset format.
            if (type.IsAssignableFrom(typeof(GameObject)) && File.Exists(file + ".prefab")) return LoadPrefab(file + ".prefab");
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir))
            {
                string ext = Path.GetExtension(f).ToLowerInvariant();
                if (Path.GetFileNameWithoutExtension(f) != stem || ext == ".prefab") continue;
                Object asset;
                if (type == typeof(TextAsset) || type == typeof(Object) && (ext == ".txt" || ext == ".bytes")) asset = new TextAsset(stem, File.ReadAllText(f));
                else if (type == typeof(AudioClip) || type == typeof(Object) && (ext == ".wav" || ext == ".mp3" || ext == ".ogg")) asset = new AudioClip(stem);
                else asset = new Texture2D(stem);
                if (type.IsInstanceOfType(asset)) return asset;
            }
            return null;
        }

        // The prefab line format: name [key=value ...] [inactive], children indented two spaces under their parent.
        static GameObject LoadPrefab(string file)
        {
            s_MakingAsset = true;
            try
            {
                var open = new List<GameObject>();
                foreach (string raw in File.ReadAllLines(file))
                {
                    string body = raw.Trim();
                    if (body.Length == 0 || body.StartsWith("//")) continue;
                    int depth = Math.Min((raw.Length - raw.TrimStart(' ').Length) / 2, open.Count);
                    if (depth == 0 && open.Count > 0) break;
                    GameObject g = ParseObject(body);
                    open.RemoveRange(depth, open.Count - depth);
                    if (depth > 0)
                    {
                        g.m_Transform.m_Parent = open[depth - 1].m_Transform;
                        open[depth - 1].m_Transform.m_Children.Add(g.m_Transform);
                    }
                    open.Add(g);
                }
                return open.Count > 0 ? open[0] : null;
            }
            finally { s_MakingAsset = false; }
        }

        static GameObject ParseObject(string line)
        {
            MatchCollection found = s_Attribute.Matches(line);
            GameObject g = new GameObject(found.Count > 0 ? line.Substring(0, found[0].Index).Trim() : line);
            var values = new Dictionary<string, string>();
            for (int i = 0; i < found.Count; i++)
            {
                Match m = found[i];
                int start = m.Index + m.Length, end = i + 1 < found.Count ? found[i + 1].Index : line.Length;
                values[m.Groups[1].Success ? m.Groups[1].Value : "inactive"] = line.Substring(start, end - start).Trim();
            }
            string v;
            Transform t = g.m_Transform;
            if (values.TryGetValue("pos", out v)) t.localPosition = Vec(v);
            if (values.TryGetValue("rot", out v)) t.localRotation = Quaternion.Euler(Vec(v));
            if (values.TryGetValue("scale", out v)) t.localScale = Vec(v);
            if (values.TryGetValue("layer", out v)) g.layer = int.TryParse(v, out int n) ? n : LayerMask.NameToLayer(v);
            if (values.TryGetValue("tag", out v)) g.tag = v;
            if (values.ContainsKey("inactive")) g.m_Active = false;
            if (values.TryGetValue("renderer", out v))
                g.AddComponent<Renderer>().SetPlaceholder(Vec(v), values.TryGetValue("materials", out string count) ? int.Parse(count) : 1);
            if (values.TryGetValue("collider", out v)) g.AddComponent<BoxCollider>().size = Vec(v);
            if (values.TryGetValue("camera", out v))
            {
                Camera cam = g.AddComponent<Camera>();
                string[] kind = v.Split(':');
                if (kind[0] == "ortho") { cam.orthographic = true; cam.orthographicSize = Num(kind[1]); }
                else cam.fieldOfView = Num(kind[1]);
            }
            if (values.TryGetValue("animation", out v))
            {
                Animation anim = g.AddComponent<Animation>();
                foreach (string clip in v.Split(','))
                {
                    int colon = clip.LastIndexOf(':');
                    anim.AddClip(clip.Substring(0, colon).Trim(), Num(clip.Substring(colon + 1)));
                }
            }
            if (values.TryGetValue("script", out v))
                foreach (string name in v.Split(','))
                {
                    Type type = FindType(name.Trim());
                    if (type != null) g.AddComponent(type);
                    else Debug.LogWarning("The referenced script (" + name.Trim() + ") on this Behaviour is missing!");
                }
            return g;
        }

        static Type FindType(string name)
        {
            if (!s_Types.TryGetValue(name, out Type type))
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    if ((type = assembly.GetType(name)) != null) { s_Types[name] = type; break; }
            }
            return type;
        }

        static float Num(string s) { return float.Parse(s.Trim(), CultureInfo.InvariantCulture); }
        static Vector3 Vec(string s)
        {
            string[] p = s.Split(',');
            return new Vector3(Num(p[0]), Num(p[1]), Num(p[2]));
        }
    }
}
