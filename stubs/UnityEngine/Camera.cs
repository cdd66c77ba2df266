// Stand-in for the engine: cameras (orthographic and perspective projections), renderers, materials, textures.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        float m_Aspect = -1;
        public float fieldOfView = 60, orthographicSize = 5, nearClipPlane = 0.3f, farClipPlane = 1000, depth;
        public bool orthographic;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
        public float aspect { get { return m_Aspect > 0 ? m_Aspect : Screen.width / (float)Screen.height; } set { m_Aspect = value; } }

        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.s_Objects)
                    if (g.m_Active && g.tag == "MainCamera")
                        foreach (Component c in g.m_Components) if (c is Camera cam && cam.enabled) return cam;
                return null;
            }
        }

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; orthographicSize = other.orthographicSize; orthographic = other.orthographic;
            nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; depth = other.depth;
            cullingMask = other.cullingMask; clearFlags = other.clearFlags;
            m_Aspect = other.m_Aspect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        // Half width and half height of the view at the given distance along forward.
        Vector2 HalfView(float distance)
        {
            float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * distance;
            return new Vector2(h * aspect, h);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector2 half = HalfView(p.z);
            Vector3 local = new Vector3((p.x / Screen.width * 2 - 1) * half.x, (p.y / Screen.height * 2 - 1) * half.y, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 half = HalfView(local.z);
            return new Vector3((local.x / half.x + 1) / 2 * Screen.width, (local.y / half.y + 1) / 2 * Screen.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            if (orthographic) return new Ray(near, transform.forward);
            return new Ray(near, near - transform.position);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int lightmapIndex = -1;
        internal Vector3 m_Size = Vector3.one;
        Material[] m_Materials = { new Material() };

        internal void SetPlaceholder(Vector3 size, int materials)
        {
            m_Size = size;
            m_Materials = new Material[materials];
            for (int i = 0; i < materials; i++) m_Materials[i] = new Material();
        }
        internal override void OnCloned() { m_Materials = Array.ConvertAll(m_Materials, m => new Material(m)); }

        public Material[] materials { get { return m_Materials; } set { m_Materials = value; } }
        /// <summary>
        /// This returns the stored material without making the per-renderer copy that Unity's
        /// material makes on first access; here a clone copies its materials when it is cloned
        /// instead.
        /// </summary>
        public Material material { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { m_Materials[0] = value; } }

        public Bounds bounds
        {
            get
            {
                // Bounds here are a placeholder box of m_Size around the object's position, not
                // taken from a mesh as in Unity.
                Vector3 s = Vector3.Scale(m_Size, transform.lossyScale);
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class Material : Object
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        public Texture mainTexture;
        public Material() { m_Name = "Default-Material"; }
        public Material(Material source)
        {
            m_Name = source.m_Name; mainTexture = source.mainTexture;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
        }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Color GetColor(string propertyName) { return m_Colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
        public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
    }

    public class Texture : Object { }
    public class Texture2D : Texture
    {
        internal Texture2D(string name) { m_Name = name; }
    }
}
