// Stand-in for the engine: box colliders, raycasts through layer masks, layer names.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        /// <summary>
        /// Only BoxCollider overrides this, so any other collider never hits here, unlike Unity's
        /// colliders of every shape.
        /// </summary>
        internal virtual bool Hit(Ray ray, out float distance) { distance = 0; return false; }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one, center;

        // Slab test in the box's local space; the ray parameter is the same in both spaces.
        internal override bool Hit(Ray ray, out float distance)
        {
            distance = 0;
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            float tMin = 0, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float lo = center[i] - Math.Abs(size[i]) / 2, hi = center[i] + Math.Abs(size[i]) / 2;
                if (float.IsNaN(o[i]) || float.IsInfinity(o[i])) return false;
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo || o[i] > hi) return false;
                    continue;
                }
                float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tMin = Math.Max(tMin, t1); tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            // A ray that starts inside the box does not hit it.
            if (Inside(o)) return false;
            distance = tMin;
            return true;
        }
        bool Inside(Vector3 p)
        {
            for (int i = 0; i < 3; i++) if (Math.Abs(p[i] - center[i]) >= Math.Abs(size[i]) / 2) return false;
            return true;
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 min = Vector3.one * float.PositiveInfinity, max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 c = transform.TransformPoint(center + Vector3.Scale(size / 2, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
                    min = new Vector3(Math.Min(min.x, c.x), Math.Min(min.y, c.y), Math.Min(min.z, c.z));
                    max = new Vector3(Math.Max(max.x, c.x), Math.Max(max.y, c.y), Math.Max(max.z, c.z));
                }
                return new Bounds((min + max) / 2, max - min);
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
        {
            return Raycast(new Ray(origin, direction), out hit, distance, DefaultRaycastLayers);
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
        {
            hit = default(RaycastHit);
            float best = distance;
            foreach (GameObject g in Engine.s_Objects)
            {
                // Only the object's own active flag is tested, so a collider under an inactive
                // parent can still be hit, while Unity ignores objects not active in the
                // hierarchy.
                if (!g.m_Active || (layerMask & (1 << g.layer)) == 0) continue;
                foreach (Component c in g.m_Components)
                    if (c is Collider col && col.enabled && col.Hit(ray, out float d) && d <= best)
                    {
                        best = d;
                        hit = new RaycastHit { collider = col, distance = d, point = ray.GetPoint(d) };
                    }
            }
            return hit.collider != null;
        }
    }

    public struct LayerMask
    {
        static Dictionary<string, int> s_Layers;

        static Dictionary<string, int> Layers()
        {
            if (s_Layers != null) return s_Layers;
            s_Layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 } };
            string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Layers.txt");
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] parts = line.Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 2) s_Layers[parts[1].Trim()] = int.Parse(parts[0]);
                }
            return s_Layers;
        }

        public static int NameToLayer(string layerName) { return Layers().TryGetValue(layerName, out int i) ? i : -1; }
    }
}
