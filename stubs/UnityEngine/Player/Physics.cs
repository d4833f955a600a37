// Stand-in for UnityEngine's Physics (raycasts only), Ray, RaycastHit, LayerMask and the colliders (engine stand-in, see DESIGN.md).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 dir;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            dir = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get { return dir; }
            set { dir = value.normalized; }
        }

        public Vector3 GetPoint(float distance)
        {
            return origin + dir * distance;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public struct LayerMask
    {
        // The project's layers (Unity's built-in ones, then the game's own from 8 on); layouts use these numbers.
        static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Feed", "Unbuy", "Goods", "GoodsPlate", "Plate", "Elfin", "Bar", "Gun", "Pet", "Guo"
        };

        int mask;

        public int value
        {
            get { return mask; }
            set { mask = value; }
        }

        public static implicit operator int(LayerMask m)
        {
            return m.mask;
        }

        public static implicit operator LayerMask(int i)
        {
            return new LayerMask { mask = i };
        }

        /// <summary>
        /// Names come from the fixed table above, not from the project's Tags and Layers settings
        /// as in Unity.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>
        /// No overload takes Unity's QueryTriggerInteraction, and Cast never reads isTrigger.
        /// Trigger colliders are therefore always hit, as with Unity's default Queries Hit Triggers
        /// setting.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Cast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(ray, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        // The nearest enabled collider of an active object on a layer of the mask; a ray starting inside a collider
        // does not hit it (as in Unity).
        static bool Cast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            float best = maxDistance;
            if (ray.direction.sqrMagnitude < 0.5f)
            {
                return false;
            }
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                RaycastHit h;
                if (c.Intersect(ray, out h) && h.distance <= best)
                {
                    best = h.distance;
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }

        internal static IEnumerable<Collider> Colliders()
        {
            foreach (GameObject go in new List<GameObject>(Engine.AllGameObjects))
            {
                if (go == null || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c != null && c.enabled)
                    {
                        yield return c;
                    }
                }
            }
        }

        // World point or direction into the local space of t (position, rotation and scale of every level).
        internal static Vector3 ToLocal(Transform t, Vector3 v, bool point)
        {
            if (t.parent != null)
            {
                v = ToLocal(t.parent, v, point);
            }
            if (point)
            {
                v = v - t.localPosition;
            }
            v = Quaternion.Inverse(t.localRotation) * v;
            Vector3 s = t.localScale;
            return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
        }

        internal static Vector3 ToWorld(Transform t, Vector3 v, bool point)
        {
            for (; t != null; t = t.parent)
            {
                v = t.localRotation * Vector3.Scale(t.localScale, v);
                if (point)
                {
                    v = v + t.localPosition;
                }
            }
            return v;
        }

        internal static Vector3 LossyScale(Transform t)
        {
            Vector3 s = Vector3.one;
            for (; t != null; t = t.parent)
            {
                s = Vector3.Scale(s, t.localScale);
            }
            return s;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The collider's middle in world space (where the player puts a finger to touch it).
        internal virtual Vector3 WorldCenter
        {
            get { return transform.position; }
        }

        /// <summary>
        /// A Collider subclass that does not override this is never hit by a raycast. Here only
        /// BoxCollider, SphereCollider and MeshCollider override it.
        /// </summary>
        internal virtual bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            return false;
        }

        // Ray against an axis-aligned box of the collider's local space.
        internal bool IntersectLocalBox(Ray ray, Vector3 center, Vector3 size, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 s = Physics.LossyScale(transform);
            if (s.x == 0f || s.y == 0f || s.z == 0f)
            {
                return false;
            }
            Vector3 o = Physics.ToLocal(transform, ray.origin, true);
            Vector3 d = Physics.ToLocal(transform, ray.direction, false);
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int axis = 0;
            float sign = 1f;
            for (int i = 0; i < 3; i++)
            {
                float half = Mathf.Abs(size[i]) * 0.5f;
                float min = center[i] - half, max = center[i] + half;
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min || o[i] > max)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min - o[i]) / d[i], t2 = (max - o[i]) / d[i];
                float near = Mathf.Min(t1, t2), far = Mathf.Max(t1, t2);
                if (near > tEnter)
                {
                    tEnter = near;
                    axis = i;
                    sign = d[i] > 0 ? -1f : 1f;
                }
                tExit = Mathf.Min(tExit, far);
            }
            if (tEnter < 0f || tEnter > tExit)
            {
                return false;
            }
            Vector3 n = Vector3.zero;
            n[axis] = sign;
            n = new Vector3(n.x / s.x, n.y / s.y, n.z / s.z);
            hit.distance = tEnter;
            hit.point = ray.GetPoint(tEnter);
            hit.normal = Physics.ToWorld(transform, n, false).normalized;
            hit.collider = this;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 WorldCenter
        {
            get { return Physics.ToWorld(transform, center, true); }
        }

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            return IntersectLocalBox(ray, center, size, out hit);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override Vector3 WorldCenter
        {
            get { return Physics.ToWorld(transform, center, true); }
        }

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 s = Physics.LossyScale(transform);
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            Vector3 c = WorldCenter;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float q = oc.sqrMagnitude - r * r;
            float disc = b * b - q;
            if (r <= 0f || q < 0f || disc < 0f)
            {
                return false;
            }
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f)
            {
                return false;
            }
            hit.distance = t;
            hit.point = ray.GetPoint(t);
            hit.normal = (hit.point - c).normalized;
            hit.collider = this;
            return true;
        }
    }

    // No mesh data exists here: a mesh collider is the unit box of its object (scale the object in the layout).
    public class MeshCollider : Collider
    {
        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            return IntersectLocalBox(ray, Vector3.zero, Vector3.one, out hit);
        }
    }
}
