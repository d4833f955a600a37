// Stand-in for UnityEngine's Camera (a pinhole camera on the 1920x1080 screen, no rendering), CameraClearFlags,
// Gizmos and GUI (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;

        // First enabled camera tagged MainCamera, else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in Enabled())
                {
                    if (c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                    if (first == null)
                    {
                        first = c;
                    }
                }
                // The fallback to the first enabled camera without the tag is this stub's own.
                // Unity's Camera.main gives null when no enabled camera is tagged MainCamera.
                return first;
            }
        }

        internal static List<Camera> Enabled()
        {
            List<Camera> list = new List<Camera>();
            foreach (GameObject go in new List<GameObject>(Engine.AllGameObjects))
            {
                if (go == null || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Camera c in go.GetComponents<Camera>())
                {
                    if (c != null && c.enabled)
                    {
                        list.Add(c);
                    }
                }
            }
            return list;
        }

        public int pixelWidth
        {
            // This is always the whole screen, because this Camera has no viewport rect or target
            // texture. In Unity, pixelWidth and pixelHeight are the size of the camera's rect in
            // pixels.
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        public float aspect
        {
            get { return (float)pixelWidth / pixelHeight; }
        }

        // Half the view's width and height at distance 1 (perspective) or in world units (orthographic).
        Vector2 HalfExtent
        {
            get
            {
                float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                return new Vector2(h * aspect, h);
            }
        }

        // Screen (x, y, distance along the view) to the camera's own axes.
        Vector3 ScreenToView(Vector3 p)
        {
            Vector2 half = HalfExtent;
            float nx = p.x / pixelWidth * 2f - 1f, ny = p.y / pixelHeight * 2f - 1f;
            float k = orthographic ? 1f : p.z;
            return new Vector3(nx * half.x * k, ny * half.y * k, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + transform.rotation * ScreenToView(position);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtent;
            float k = orthographic ? 1f : v.z;
            float nx = v.x / (half.x * k), ny = v.y / (half.y * k);
            return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, v.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 onNear = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            if (orthographic)
            {
                return new Ray(onNear, transform.rotation * Vector3.forward);
            }
            return new Ray(onNear, onNear - transform.position);
        }

        internal bool Sees(GameObject go)
        {
            return (cullingMask & (1 << go.layer)) != 0;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    public static class GUI
    {
        // No immediate-mode GUI is shown (OnGUI is not called), so no button is ever clicked.
        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }
}
