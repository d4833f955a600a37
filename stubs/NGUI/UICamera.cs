// Stand-in for NGUI's UICamera: which camera handles NGUI events, where the last touch was, whether a touch is on the UI.
// The player sets currentCamera and lastTouchPosition as it touches; the NGUI receivers of OnPress keep hoveredObject.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static List<UICamera> list = new List<UICamera>();
    public static UICamera current;
    public static Vector2 lastTouchPosition = Vector2.zero;
    // The NGUI object held down right now.
    public static GameObject hoveredObject;

    static Camera mCurrentCamera;

    // Layers whose objects this camera sends events to (-1: all).
    public int eventReceiverMask = -1;

    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    public static bool isOverUI { get { return hoveredObject != null && hoveredObject.activeInHierarchy; } }

    public static Camera currentCamera
    {
        get
        {
            if (mCurrentCamera != null) return mCurrentCamera;
            foreach (UICamera c in list)
                if (c != null && c.cachedCamera != null) return c.cachedCamera;
            return null;
        }
        set { mCurrentCamera = value; }
    }

    protected virtual void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
        if (current == null) current = this;
    }

    protected virtual void OnDisable()
    {
        list.Remove(this);
        if (current == this) current = list.Count > 0 ? list[0] : null;
    }

    public static void Notify(GameObject go, bool pressed)
    {
        if (pressed) hoveredObject = go;
        else if (hoveredObject == go) hoveredObject = null;
    }
}
