// Stand-in for the engine: the host loop (frames, scene loads, input, messages) that the player and the tests drive.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
        internal static string s_PendingLoad;
        internal static AsyncOperation s_PendingOp;
        static Action<string> s_SceneContent;
        static readonly List<(int finger, TouchPhase phase, Vector2 position)> s_TouchQueue = new List<(int, TouchPhase, Vector2)>();
        static readonly SortedDictionary<int, Touch> s_Fingers = new SortedDictionary<int, Touch>();
        static readonly List<KeyCode> s_KeyQueue = new List<KeyCode>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static bool QuitRequested { get; internal set; }
        public static List<string> Printed { get; } = new List<string>();

        public static void Start(string firstScene, Action<string> sceneContent, int width = 960, int height = 640, string prefsPath = null)
        {
            foreach (GameObject g in s_Objects.ToArray()) Object.DestroyNow(g);
            s_Destroys.Clear();
            s_PendingLoad = null; s_PendingOp = null;
            s_TouchQueue.Clear(); s_Fingers.Clear(); s_KeyQueue.Clear();
            Input.s_Touches = new Touch[0]; Input.s_Keys.Clear();
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0; Time.timeScale = 1; Time.frameCount = 0;
            Printed.Clear();
            QuitRequested = false;
            Application.loadedLevelName = "";
            Resources.s_Cache.Clear();
            Screen.width = width; Screen.height = height;
            PlayerPrefs.Open(prefsPath);
            s_SceneContent = sceneContent;
            LoadScene(firstScene);
        }

        public static void Frame(float deltaTime = 1f / 60f)
        {
            TakeInput(deltaTime);
            Time.frameCount++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += deltaTime;

            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour b in behaviours)
                if (Runs(b) && !b.m_Started) { b.m_Started = true; Message(b, "Start"); }
            foreach (MonoBehaviour b in behaviours)
                if (Runs(b) && b.m_Started) Message(b, "Update");

            foreach (GameObject g in s_Objects.ToArray())
                if (g.m_Active)
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c is Animation a && a.enabled) a.Advance(Time.deltaTime);
                        if (c is AudioSource s) s.Advance(Time.deltaTime);
                    }

            foreach (var d in s_Destroys.ToArray())
                if (d.time <= Time.time) { s_Destroys.Remove(d); Object.DestroyNow(d.obj); }
            if (s_PendingLoad != null)
            {
                string name = s_PendingLoad;
                AsyncOperation op = s_PendingOp;
                s_PendingLoad = null; s_PendingOp = null;
                LoadScene(name);
                if (op != null) { op.isDone = true; op.progress = 1; }
            }
        }

        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds * 60); i > 0; i--) Frame();
        }

        public static void Touch(int fingerId, TouchPhase phase, Vector2 position) { s_TouchQueue.Add((fingerId, phase, position)); }
        public static void Key(KeyCode key) { s_KeyQueue.Add(key); }
        public static void Resize(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }
        public static void Focus(bool focused) { Broadcast("OnApplicationFocus", focused); }
        public static void Quit()
        {
            foreach (MonoBehaviour b in Behaviours()) Message(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        static void Broadcast(string message, bool value)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (!Message(b, message, value)) Message(b, message);
        }

        static bool Runs(MonoBehaviour b) { return !b.m_Destroyed && b.enabled && b.m_GameObject.m_Active; }

        // The behaviours of active objects, in creation order.
        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject g in s_Objects)
                if (g.m_Active)
                    foreach (Component c in g.m_Components) if (c is MonoBehaviour b) list.Add(b);
            list.Sort((a, b) => a.m_Id.CompareTo(b.m_Id));
            return list;
        }

        // One frame takes at most one queued event per finger; fingers down without an event stay Stationary.
        static void TakeInput(float dt)
        {
            var touches = new SortedDictionary<int, Touch>();
            for (int i = 0; i < s_TouchQueue.Count; i++)
            {
                var e = s_TouchQueue[i];
                if (touches.ContainsKey(e.finger)) continue;
                s_TouchQueue.RemoveAt(i--);
                Vector2 last = s_Fingers.TryGetValue(e.finger, out Touch old) && e.phase != TouchPhase.Began ? old.position : e.position;
                touches[e.finger] = new Touch { fingerId = e.finger, phase = e.phase, position = e.position, deltaPosition = e.position - last, deltaTime = dt };
            }
            foreach (var f in s_Fingers)
                if (!touches.ContainsKey(f.Key))
                    touches[f.Key] = new Touch { fingerId = f.Key, phase = TouchPhase.Stationary, position = f.Value.position, deltaTime = dt };
            foreach (Touch t in touches.Values)
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) s_Fingers.Remove(t.fingerId);
                else s_Fingers[t.fingerId] = t;
            Input.s_Touches = new List<Touch>(touches.Values).ToArray();
            Input.s_Keys = new HashSet<KeyCode>(s_KeyQueue);
            s_KeyQueue.Clear();
        }

        static void LoadScene(string name)
        {
            foreach (GameObject g in s_Objects.ToArray())
                if (g.m_Transform.m_Parent == null && !g.m_Keep) Object.DestroyNow(g);
            Application.loadedLevelName = name;
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 1, -10);
            if (s_SceneContent != null) s_SceneContent(name);
        }

        // Calls the behaviour's method of that name and argument count (any visibility, declared on its class or a base).
        internal static bool Message(MonoBehaviour b, string name, params object[] args)
        {
            var key = (b.GetType(), name, args.Length);
            if (!s_Methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length == args.Length) { method = m; break; }
                s_Methods[key] = method;
            }
            if (method == null) return false;
            try { method.Invoke(b, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            return true;
        }

        // As the engine does, an exception in a script is logged and the frame goes on.
        internal static void LogException(Exception e)
        {
            Console.Error.WriteLine(e);
            Printed.Add("exception: " + e.GetType().Name + ": " + e.Message);
        }

        internal static void Print(string line)
        {
            Console.WriteLine(line);
            Printed.Add(line);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32, Home = 278, Menu = 319 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public float deltaTime;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static Touch[] s_Touches = new Touch[0];
        internal static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

    public static class Screen
    {
        public static int width { get; internal set; } = 960;
        public static int height { get; internal set; } = 640;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, Unknown
    }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        /// <summary>
        /// This stub always reports English, whereas Unity returns the language of the device the
        /// player runs on.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        // The load happens at the end of the frame.
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            // In this stub the load happens at the end of the frame that calls Frame next: the
            // returned operation stays at progress 0 and isDone false until then, and then jumps
            // straight to progress 1 and isDone true. Unity instead loads in the background across
            // several frames, with progress rising in between.
            Engine.s_PendingLoad = levelName;
            return Engine.s_PendingOp = new AsyncOperation();
        }
        public static void LoadLevel(string levelName) { Engine.s_PendingLoad = levelName; }
        /// <summary>
        /// This stub only records the request in Engine.QuitRequested and calls no
        /// OnApplicationQuit, unlike a Unity player, which shuts the application down.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }
        /// <summary>
        /// This stub prints "url: " plus the address to the console and to Engine.Printed, unlike
        /// Unity, which opens the address in the browser.
        /// </summary>
        public static void OpenURL(string url) { Engine.Print("url: " + url); }
    }

    public static class QualitySettings { public static int vSyncCount = 1; }
    public static class RenderSettings { public static bool fog; }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// Both DrawRay overloads have empty bodies and the colour is never read, unlike Unity,
        /// which draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print(message == null ? "Null" : message.ToString()); }
        /// <summary>
        /// This stub records a warning as a plain Log line, with no marker to tell it apart, unlike
        /// Unity, which logs it at warning level.
        /// </summary>
        public static void LogWarning(object message) { Log(message); }
    }
}
