// Stand-in for NGUI's scrolling and layout parts (UIScrollView, UIDragScrollView, SpringPanel, UICenterOnChild, UIGrid, UITable).
using System.Collections.Generic;
using UnityEngine;

// Scrolling moves the panel's transform and shifts its clipOffset back by the same amount (the content stays, the view moves).
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public UICenterOnChild centerOnChild;
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;

    bool mInit;
    Vector3 mStartPos;
    Vector2 mStartOffset;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }
    public bool isDragging { get; private set; }

    protected virtual void Awake() { Init(); }

    void Init()
    {
        if (mInit) return;
        mInit = true;
        mStartPos = transform.localPosition;
        mStartOffset = panel != null ? panel.clipOffset : Vector2.zero;
    }

    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null) p.clipOffset -= new Vector2(relative.x, relative.y);
    }

    public void MoveAbsolute(Vector3 absolute)
    {
        MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero));
    }

    // Back to where the view was laid out, with any spring stopped.
    public void ResetPosition()
    {
        // NGUI's UIScrollView places the view from its content bounds and contentPivot; this stub
        // returns to the position and clip offset recorded at the first Init.
        Init();
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
        transform.localPosition = mStartPos;
        UIPanel p = panel;
        if (p != null) p.clipOffset = mStartOffset;
    }

    public void DragStart()
    {
        isDragging = true;
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
        if (onDragStarted != null) onDragStarted();
    }

    // The delta is taken in the panel's units.
    public void Drag(Vector2 delta)
    {
        // The delta moves the view exactly that far. There is no momentum after release and no
        // holding within the content bounds, both of which NGUI's UIScrollView applies.
        switch (movement)
        {
            case Movement.Horizontal: delta.y = 0f; break;
            case Movement.Vertical: delta.x = 0f; break;
            case Movement.Custom: delta = new Vector2(delta.x * customMovement.x, delta.y * customMovement.y); break;
        }
        MoveRelative(new Vector3(delta.x, delta.y, 0f));
    }

    public void DragEnd()
    {
        isDragging = false;
        if (onDragFinished != null) onDragFinished();
        if (centerOnChild != null) centerOnChild.Recenter();
    }

    void OnDragStart() { DragStart(); }
    void OnDrag(Vector2 delta) { Drag(delta); }
    void OnDragEnd() { DragEnd(); }
}

// Put on the items of a scroll view: drags on them move the view.
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    UIScrollView view { get { return scrollView != null ? scrollView : (scrollView = NGUITools.FindInParents<UIScrollView>(gameObject)); } }

    void OnPress(bool pressed) { UICamera.Notify(gameObject, pressed); }
    void OnDragStart() { if (view != null) view.DragStart(); }
    void OnDrag(Vector2 delta) { if (view != null) view.Drag(delta); }
    void OnDragEnd() { if (view != null) view.DragEnd(); }
}

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPanel current;

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    protected virtual void Update()
    {
        Vector3 before = transform.localPosition;
        // Time.deltaTime makes this spring follow Time.timeScale, while NGUI's SpringPanel
        // advances on unscaled real time.
        Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done) after = target;
        transform.localPosition = after;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null) panel.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
        if (!done) return;
        enabled = false;
        current = this;
        if (onFinished != null) onFinished();
        foreach (UICenterOnChild c in GetComponentsInChildren<UICenterOnChild>()) c.SpringFinished();
        current = null;
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

// On the grid of a scroll view: keeps the child nearest the view's centre as centeredObject and springs the view onto it.
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;
    public OnCenterCallback onCenter;

    UIScrollView mScrollView;
    GameObject mCenteredObject;

    public GameObject centeredObject { get { return mCenteredObject; } }

    UIScrollView view
    {
        get
        {
            if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
            if (mScrollView != null) mScrollView.centerOnChild = this;
            return mScrollView;
        }
    }

    protected virtual void OnEnable() { Recenter(); }

    Transform Nearest()
    {
        UIScrollView sv = view;
        if (sv == null) return null;
        UIPanel panel = sv.panel;
        Vector4 clip = panel != null ? panel.finalClipRegion : Vector4.zero;
        Vector3 centre = new Vector3(clip.x, clip.y, 0f);
        Transform best = null;
        float bestDist = float.MaxValue;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeInHierarchy) continue;
            Vector3 p = sv.transform.InverseTransformPoint(t.position);
            p.z = 0f;
            float d = (p - centre).sqrMagnitude;
            if (d < bestDist)
            {
                bestDist = d;
                best = t;
            }
        }
        return best;
    }

    public void Recenter()
    {
        Transform t = Nearest();
        if (t == null) mCenteredObject = null;
        else CenterOn(t);
    }

    public void CenterOn(Transform target)
    {
        UIScrollView sv = view;
        if (sv == null || target == null) return;
        UIPanel panel = sv.panel;
        Vector4 clip = panel != null ? panel.finalClipRegion : Vector4.zero;
        Vector3 offset = sv.transform.InverseTransformPoint(target.position) - new Vector3(clip.x, clip.y, 0f);
        offset.z = 0f;
        mCenteredObject = target.gameObject;
        if (onCenter != null) onCenter(mCenteredObject);
        SpringPanel.Begin(sv.gameObject, sv.transform.localPosition - offset, springStrength);
    }

    public void SpringFinished()
    {
        Transform t = Nearest();
        GameObject go = t != null ? t.gameObject : null;
        if (go != mCenteredObject)
        {
            mCenteredObject = go;
            if (onCenter != null) onCenter(go);
        }
        if (onFinished != null) onFinished();
    }
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
    public delegate void OnReposition();

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    public bool repositionNow = false;
    public OnReposition onReposition;
    public System.Comparison<Transform> onCustomSort;

    protected virtual void Start() { Reposition(); }

    protected virtual void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        switch (sorting)
        {
            case Sorting.Alphabetic: list.Sort((a, b) => string.CompareOrdinal(a.name, b.name)); break;
            case Sorting.Horizontal: list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x)); break;
            case Sorting.Vertical: list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y)); break;
            case Sorting.Custom: if (onCustomSort != null) list.Sort(onCustomSort); break;
        }
        return list;
    }

    // Cells go left to right (or top to bottom) from the grid's origin, maxPerLine to a line, then shifted for the pivot.
    public void Reposition()
    {
        List<Transform> list = GetChildList();
        int x = 0, y = 0, maxX = 0, maxY = 0;
        Vector2[] cells = new Vector2[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            cells[i] = arrangement == Arrangement.Horizontal ? new Vector2(cellWidth * x, -cellHeight * y) : new Vector2(cellWidth * y, -cellHeight * x);
            maxX = Mathf.Max(maxX, arrangement == Arrangement.Horizontal ? x : y);
            maxY = Mathf.Max(maxY, arrangement == Arrangement.Horizontal ? y : x);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                y++;
            }
        }
        int p = (int)pivot;
        float fx = (p % 3) * 0.5f * maxX * cellWidth;
        float fy = -(p / 3) * 0.5f * maxY * cellHeight;
        for (int i = 0; i < list.Count; i++)
            list[i].localPosition = new Vector3(cells[i].x - fx, cells[i].y - fy, list[i].localPosition.z);
        if (onReposition != null) onReposition();
        UICenterOnChild center = GetComponent<UICenterOnChild>();
        if (center != null && center.enabled && gameObject.activeInHierarchy) center.Recenter();
    }
}

// Lays its children out in rows of `columns` cells sized by their widgets, with padding between them.
public class UITable : MonoBehaviour
{
    public int columns = 0;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;
    public bool repositionNow = false;

    protected virtual void Start() { Reposition(); }

    protected virtual void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    public void Reposition()
    {
        // NGUI's UITable sizes each column to its widest cell and measures each child's whole
        // hierarchy. Here each child moves x on by its own UIWidget size plus padding, and a child
        // without a UIWidget takes no space.
        float x = 0f, y = 0f, rowHeight = 0f;
        int col = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (hideInactive && !t.gameObject.activeSelf) continue;
            UIWidget w = t.GetComponent<UIWidget>();
            float width = w != null ? w.width : 0f, height = w != null ? w.height : 0f;
            t.localPosition = new Vector3(x + padding.x, y - padding.y, t.localPosition.z);
            x += width + padding.x * 2f;
            rowHeight = Mathf.Max(rowHeight, height + padding.y * 2f);
            if (columns > 0 && ++col >= columns)
            {
                col = 0;
                x = 0f;
                y -= rowHeight;
                rowHeight = 0f;
            }
        }
    }
}
