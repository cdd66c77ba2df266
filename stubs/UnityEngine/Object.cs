// Stand-in for the engine: objects (fake null, Destroy, Instantiate), components, behaviours, game objects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        internal string m_Name = "";
        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && m_Destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.s_Destroys.Add((obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) { DestroyNow(obj); }

        internal static void DestroyNow(Object o)
        {
            if (IsNull(o)) return;
            if (o is GameObject g)
            {
                // An asset is left as it is without any message here, while Unity reports an error
                // when asked to destroy an asset.
                if (g.m_Asset) return;
                foreach (Transform child in g.m_Transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                if (g.m_Transform.m_Parent != null) g.m_Transform.m_Parent.m_Children.Remove(g.m_Transform);
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
                Engine.s_Objects.Remove(g);
            }
            else if (o is Component c && !(c is Transform) && !c.m_GameObject.m_Asset)
            {
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject g = obj as GameObject ?? (obj as Component)?.gameObject;
            if (g != null) g.m_Keep = true;
        }

        public static Object Instantiate(Object original) { return Instantiate(original, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, t => { t.position = position; t.rotation = rotation; });
        }
        static Object Instantiate(Object original, Action<Transform> place)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var made = new List<GameObject>();
            GameObject copy = Clone(src, null, map, made);
            copy.m_Name = src.m_Name + "(Clone)";
            // The copy is a root where its original was, whatever the original's parent.
            Transform from = src.m_Transform;
            copy.m_Transform.localPosition = from.position;
            copy.m_Transform.localRotation = from.rotation;
            copy.m_Transform.localScale = from.lossyScale;
            if (place != null) place(copy.m_Transform);
            // MemberwiseClone copies every field of each component, private and non-serialized
            // ones too, and only MonoBehaviour fields are remapped here; Unity's Instantiate
            // carries over only serialized fields.
            foreach (GameObject g in made)
                foreach (Component c in g.m_Components)
                    if (c is MonoBehaviour) Remap(c, map);
            // Only each object's own active flag is checked here, so a clone under an inactive
            // parent still gets Awake; Unity calls Awake only on objects active in the hierarchy.
            foreach (GameObject g in made)
                if (g.m_Active) g.OnActivated();
            return map[original];
        }

        static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
        {
            GameObject g = (GameObject)src.MemberwiseClone();
            g.m_Asset = false; g.m_Keep = false; g.m_Destroyed = false;
            g.m_Components = new List<Component>();
            Engine.s_Objects.Add(g);
            map[src] = g; made.Add(g);
            foreach (Component c in src.m_Components)
            {
                Component k = (Component)c.MemberwiseClone();
                k.m_GameObject = g; k.m_Id = Component.s_NextId++;
                k.OnCloned();
                g.m_Components.Add(k);
                map[c] = k;
                if (k is Transform t) g.m_Transform = t;
            }
            g.m_Transform.m_Parent = parent;
            if (parent != null) parent.m_Children.Add(g.m_Transform);
            foreach (Transform child in src.m_Transform.m_Children) Clone(child.gameObject, g.m_Transform, map, made);
            return g;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                              System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    f.SetValue(c, CopyValue(f.GetValue(c), map));
        }

        // Collections are copied so that a copy shares none with its original; references into the copied tree are remapped.
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
            if (v is Array a)
            {
                Array c = (Array)a.Clone();
                for (int i = 0; i < c.Length; i++) c.SetValue(CopyValue(c.GetValue(i), map), i);
                return c;
            }
            if (v != null && v.GetType().IsGenericType)
            {
                if (v is IList l)
                {
                    IList c = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l) c.Add(CopyValue(e, map));
                    return c;
                }
                if (v is IDictionary) return Activator.CreateInstance(v.GetType(), v);
            }
            return v;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject g in Engine.s_Objects.ToArray())
            {
                if (!g.m_Active) continue;
                if (type.IsInstanceOfType(g)) found.Add(g);
                else foreach (Component c in g.m_Components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        internal static long s_NextId;
        internal GameObject m_GameObject;
        internal long m_Id;
        internal virtual void OnCloned() { }

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public Camera camera { get { return m_GameObject.camera; } }
        public Renderer renderer { get { return m_GameObject.renderer; } }
        public Animation animation { get { return m_GameObject.animation; } }
        public Collider collider { get { return m_GameObject.collider; } }
        public AudioSource audio { get { return m_GameObject.audio; } }
        public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() where T : Component { return m_GameObject.GetComponents<T>(); }
        public void SendMessage(string methodName, object value = null) { m_GameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub: changing it calls no OnEnable or OnDisable, as Unity's
        /// enabled property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started;
        internal int m_UpdatedFrame = -1;
        internal override void OnCloned() { m_Awoken = false; m_Started = false; }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_Active = true, m_Asset, m_Keep;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            m_Name = name;
            m_Asset = Resources.s_MakingAsset;
            if (!m_Asset) Engine.s_Objects.Add(this);
            m_Transform = (Transform)AddComponent(typeof(Transform));
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public bool active
        {
            get { return m_Active; }
            set
            {
                bool wake = value && !m_Active;
                m_Active = value;
                if (wake && !m_Asset) OnActivated();
            }
        }

        internal void OnActivated()
        {
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour b && !b.m_Awoken) { b.m_Awoken = true; Engine.Message(b, "Awake"); }
            Animation anim = animation;
            if (anim != null && anim.playAutomatically) anim.Play();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            c.m_Id = Component.s_NextId++;
            m_Components.Add(c);
            if (c is MonoBehaviour b && m_Active && !m_Asset) { b.m_Awoken = true; Engine.Message(b, "Awake"); }
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() where T : Component
        {
            var found = new List<T>();
            foreach (Component c in m_Components) if (c is T t) found.Add(t);
            return found.ToArray();
        }

        /// <summary>
        /// Nothing is reported when no behaviour has the method; Unity's default SendMessage
        /// options log an error for a message without a receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!m_Active) return;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour b && !b.m_Destroyed)
                    if (value == null || !Engine.Message(b, methodName, value)) Engine.Message(b, methodName);
        }

        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject g in Engine.s_Objects)
            {
                if (!g.m_Active || g.m_Name != path[0]) continue;
                if (path.Length == 1) return g;
                Transform t = g.m_Transform.Find(path[1]);
                if (t != null && t.gameObject.m_Active) return t.gameObject;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // An undefined tag simply gives null here; Unity throws for a tag that is not defined.
            foreach (GameObject g in Engine.s_Objects) if (g.m_Active && g.tag == tag) return g;
            return null;
        }
    }
}
