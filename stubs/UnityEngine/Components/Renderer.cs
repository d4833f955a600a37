// Stand-in for UnityEngine's Renderer, MeshRenderer, MeshFilter and StaticBatchingUtility: state only, nothing is drawn (engine stand-in, see DESIGN.md).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool isEnabled = true;
        private Material[] mats = new Material[0];
        [NonSerialized] private Material[] instances = new Material[0];
        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);

        public bool enabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set
            {
                Material[] m = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1];
                m[0] = value;
                mats = m;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])mats.Clone(); }
            set { mats = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // As in Unity, reading material(s) gives this renderer its own copies of the shared materials.
        public Material material
        {
            get { return mats.Length > 0 ? Instance(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < mats.Length; i++) Instance(i);
                return (Material[])mats.Clone();
            }
            set { sharedMaterials = value; }
        }

        private Material Instance(int i)
        {
            if (instances == null || instances.Length != mats.Length) Array.Resize(ref instances, mats.Length);
            Material m = mats[i];
            if (m != null && !ReferenceEquals(m, instances[i]))
            {
                Material copy = new Material(m);
                copy.name = m.name + " (Instance)";
                Material[] a = (Material[])mats.Clone();
                a[i] = copy;
                mats = a;
                instances[i] = copy;
            }
            return mats[i];
        }

        // Seen when enabled, active, and its position falls inside the view of a camera that draws its layer.
        public bool isVisible
        {
            get
            {
                if (!isEnabled || gameObject == null || !gameObject.activeInHierarchy) return false;
                foreach (Camera cam in Camera.Enabled())
                {
                    if (!cam.Sees(gameObject)) continue;
                    // Only the transform's position point is tested against the screen and clip
                    // planes. Unity decides visibility from the renderer's bounds as rendering
                    // happens, and shadow casting counts too.
                    Vector3 p = cam.WorldToScreenPoint(transform.position);
                    if (p.z >= cam.nearClipPlane && p.z <= cam.farClipPlane && p.x >= 0f && p.x <= Screen.width && p.y >= 0f && p.y <= Screen.height)
                        return true;
                }
                return false;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        private Mesh shared;
        [NonSerialized] private Mesh instance;

        public Mesh sharedMesh
        {
            get { return shared; }
            set { shared = value; }
        }

        // As in Unity, reading mesh gives this filter its own copy (a new empty mesh when there is none).
        public Mesh mesh
        {
            get
            {
                if (shared == null || !ReferenceEquals(shared, instance))
                {
                    instance = shared == null ? new Mesh() : Instantiate(shared);
                    if (shared != null) instance.name = shared.name + " Instance";
                    shared = instance;
                }
                return shared;
            }
            set { shared = value; }
        }
    }

    public class Mesh : Object
    {
        private Vector3[] verts = new Vector3[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])verts.Clone(); }
            set { verts = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        /// <summary>
        /// This body is empty, so normals are never computed. Unity recomputes them from the mesh's
        /// triangles and vertices.
        /// </summary>
        public void RecalculateNormals()
        {
        }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// This body is empty, so nothing is batched. Unity combines the static meshes under the
        /// root into batches.
        /// </summary>
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }
}
