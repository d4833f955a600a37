/*
 * Owns every window instance, loaded on demand from Resources and cached by id. On each show it
 * decides which other windows to hide and what to push on the back stack. allWindows caches
 * instances, shownWindows keeps opening order, lastData remembers each window's last data for
 * redisplay, and backSequence records which windows each HideOther or NeedBack opening displaced.
 * Windows report hides through OnWindowHidden, and IsShown also prunes ids whose objects were
 * deactivated or destroyed elsewhere.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 窗口管理：放在 UI Root 下（UI 相机也在 UI Root 下），随 UI Root 跨场景保留。
/// 负责窗口的创建、显示模式（HideOther/NeedBack/DoNothing/NoNeedBack）、返回队列、层级和 collider，
/// 以及提示框、加载遮罩、白屏渐变 whiteInOut、能量星 energyStar 和水印 waterMarkMask。
/// </summary>
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// One back step: the window that was opened and the ids it hid, which ReturnWindow shows
    /// again. The list is empty for a NeedBack opening.
    /// </summary>
    private class BackEntry
    {
        public WindowID id;
        public List<WindowID> hidden;
    }

    /// <summary>
    /// Name used to find a window's existing full-screen collider, so ApplyCollider adds at most
    /// one per window.
    /// </summary>
    private const string ColliderName = "WindowCollider";

    public GameObject whiteInOut;
    public GameObject energyStar;
    public GameObject waterMarkMask;
    public GameObject loadingMask;
    public Transform windowRoot;
    /// <summary>
    /// Seconds for each half of the white cover's fade.
    /// </summary>
    public float fadeDuration = 0.3f;

    private static UIManager instance;
    /// <summary>
    /// Actions requested before any manager woke. Awake runs them once, in order, and clears the
    /// list.
    /// </summary>
    private static readonly List<Action> awakeActions = new List<Action>();

    private readonly Dictionary<WindowID, UIBaseWindow> allWindows = new Dictionary<WindowID, UIBaseWindow>();
    private readonly List<WindowID> shownWindows = new List<WindowID>();
    private readonly Dictionary<WindowID, ShowWindowData> lastData = new Dictionary<WindowID, ShowWindowData>();
    private readonly List<BackEntry> backSequence = new List<BackEntry>();
    /// <summary>
    /// Grows by one per opening and feeds ApplyDepth, which takes it modulo 900.
    /// </summary>
    private int depthCounter;
    /// <summary>
    /// The star's position at Awake, restored by ShowStar each time.
    /// </summary>
    private Vector3 starStartPos;

    public static UIManager GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Runs the action now if the manager is awake, else when it wakes.
    /// </summary>
    public static void ExcuteOnAwake(Action action)
    {
        if (instance != null)
        {
            action();
        }
        else
        {
            awakeActions.Add(action);
        }
    }

    void Awake()
    {
        // StartScene loaded again: the kept UI root stays, the new one goes.
        if (instance != null && instance != this)
        {
            // The whole duplicate root goes, not just this component. The return keeps the
            // duplicate from touching shared state before its destruction takes effect.
            Destroy(transform.root.gameObject);
            return;
        }
        instance = this;
        if (windowRoot == null)
        {
            // Without an assigned root, windows go under this object's parent, or under this
            // object if it is at the top.
            windowRoot = transform.parent != null ? transform.parent : transform;
        }
        // The root is marked rather than this object because DontDestroyOnLoad works only on root
        // objects.
        DontDestroyOnLoad(transform.root.gameObject);
        if (energyStar != null)
        {
            starStartPos = energyStar.transform.localPosition;
        }
        // Creates the main-thread runner, so messages that Facade queues from workers have
        // something to drain them.
        Loom.Initialize();
        // The list is copied and cleared first. Because instance is already set, an action that
        // calls ExcuteOnAwake now runs at once instead of changing the list being iterated.
        Action[] pending = awakeActions.ToArray();
        awakeActions.Clear();
        foreach (Action action in pending)
        {
            action();
        }
    }

    #region 窗口

    public void ShowWindow(WindowID id)
    {
        ShowWindow(id, null);
    }

    public void ShowWindow(WindowID id, ShowWindowData data)
    {
        // Showing a window that is already visible is ignored, so its data is not reset and
        // nothing is pushed.
        if (IsShown(id))
        {
            return;
        }
        UIBaseWindow window = GetWindow(id);
        if (window == null)
        {
            return;
        }
        WindowData wd = window.windowData;
        // HideOther and NoNeedBack both hide every shown non-Fixed window. Only HideOther pushes
        // those ids as an entry, and a start window clears the whole back stack instead. NeedBack
        // pushes an entry that hides nothing, and any other mode touches neither.
        if (wd.showMode == UIWindowShowMode.HideOther || wd.showMode == UIWindowShowMode.NoNeedBack)
        {
            List<WindowID> hidden = HideOthers(id);
            if (wd.isStartWindow)
            {
                backSequence.Clear();
            }
            else if (wd.showMode == UIWindowShowMode.HideOther)
            {
                backSequence.Add(new BackEntry { id = id, hidden = hidden });
            }
        }
        else if (wd.showMode == UIWindowShowMode.NeedBack)
        {
            backSequence.Add(new BackEntry { id = id, hidden = new List<WindowID>() });
        }
        Open(id, window, data);
    }

    public void HideWindow(WindowID id)
    {
        HideWindow(id, null);
    }

    /// <summary>
    /// onComplete runs even when the window is not shown.
    /// </summary>
    public void HideWindow(WindowID id, Action onComplete)
    {
        if (!IsShown(id))
        {
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }
        // Removed before the window hides, so OnWindowHidden finds nothing to remove and
        // onComplete already sees the window as not shown.
        shownWindows.Remove(id);
        allWindows[id].HideWindow(onComplete);
    }

    /// <summary>
    /// Hides the window of the last back entry and shows again what it hid, each with the data it
    /// was last shown with; with no entry, hides the top-most PopUp or NeedBack window.
    /// </summary>
    public void ReturnWindow()
    {
        // Entries whose window is no longer shown are discarded until the newest visible one is
        // found. For example, with entries A then B and B already hidden, B is dropped and A is
        // returned from.
        while (backSequence.Count > 0)
        {
            BackEntry entry = backSequence[backSequence.Count - 1];
            backSequence.RemoveAt(backSequence.Count - 1);
            if (!IsShown(entry.id))
            {
                continue;
            }
            // Goes through the window's own hide, which reports back and keeps the lists in step.
            HideWindow(entry.id);
            foreach (WindowID id in entry.hidden)
            {
                UIBaseWindow window;
                // Windows shown again or destroyed since are skipped; the rest reopen in their
                // original order. Open bypasses ShowWindow, so restored windows neither hide
                // others nor push entries.
                if (!IsShown(id) && allWindows.TryGetValue(id, out window) && window != null)
                {
                    ShowWindowData data;
                    lastData.TryGetValue(id, out data);
                    Open(id, window, data);
                }
            }
            return;
        }
        // Walks from the most recently opened window down and hides only the first eligible one;
        // Fixed windows are never closed this way.
        WindowID[] shown = shownWindows.ToArray();
        for (int i = shown.Length - 1; i >= 0; i--)
        {
            if (!IsShown(shown[i]))
            {
                continue;
            }
            WindowData wd = allWindows[shown[i]].windowData;
            if (wd.windowType != UIWindowType.Fixed
                && (wd.windowType == UIWindowType.PopUp || wd.showMode == UIWindowShowMode.NeedBack))
            {
                HideWindow(shown[i]);
                return;
            }
        }
    }

    /// <summary>
    /// Before a scene change: forgets the back sequence and destroys the hidden windows; the
    /// shown ones stay.
    /// </summary>
    public void CleanUp()
    {
        backSequence.Clear();
        // Copying the keys lets entries be removed inside the loop.
        foreach (WindowID id in new List<WindowID>(allWindows.Keys))
        {
            UIBaseWindow window = allWindows[id];
            // Entries whose object is already destroyed compare equal to null and are removed as
            // well.
            if (window != null && IsShown(id))
            {
                continue;
            }
            allWindows.Remove(id);
            lastData.Remove(id);
            if (window != null)
            {
                window.DestroyWindow();
            }
        }
    }

    internal void OnWindowHidden(UIBaseWindow window)
    {
        // Matches by instance rather than by the window's windowID field, so the id the manager
        // stored is the one removed.
        foreach (KeyValuePair<WindowID, UIBaseWindow> kv in allWindows)
        {
            if (kv.Value == window)
            {
                shownWindows.Remove(kv.Key);
                return;
            }
        }
    }

    private bool IsShown(WindowID id)
    {
        if (!shownWindows.Contains(id))
        {
            return false;
        }
        UIBaseWindow window;
        // activeSelf rather than activeInHierarchy, so a window still counts as shown when an
        // ancestor is inactive.
        if (allWindows.TryGetValue(id, out window) && window != null && window.gameObject.activeSelf)
        {
            return true;
        }
        // Deactivated or destroyed behind the manager's back.
        shownWindows.Remove(id);
        return false;
    }

    private UIBaseWindow GetWindow(WindowID id)
    {
        UIBaseWindow window;
        if (allWindows.TryGetValue(id, out window) && window != null)
        {
            return window;
        }
        // Drops a stale entry whose object was destroyed, so a fresh instance is loaded below.
        allWindows.Remove(id);
        string prefabName;
        if (!UIResourceDefine.windowPrefabPath.TryGetValue(id, out prefabName))
        {
            Debug.LogError("UIManager: window " + id + " has no prefab path");
            return null;
        }
        // The path is relative to a Resources folder and carries no file extension.
        string path = UIResourceDefine.UIPrefabPath + prefabName;
        GameObject prefab = Resources.Load(path) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("UIManager: no prefab for window " + id + " at Resources/" + path);
            return null;
        }
        GameObject go = Instantiate(prefab);
        // Drops the "(Clone)" suffix that Instantiate adds.
        go.name = prefab.name;
        // Setting parent keeps the world position, so local position and scale are reset next.
        go.transform.parent = windowRoot;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        window = go.GetComponent<UIBaseWindow>();
        if (window == null)
        {
            Debug.LogError("UIManager: prefab " + path + " of window " + id + " has no UIBaseWindow");
            Destroy(go);
            return null;
        }
        allWindows[id] = window;
        // Runs once per instance, right after caching and before any ResetWindow or ShowWindow.
        window.InitWindowOnAwake();
        return window;
    }

    private List<WindowID> HideOthers(WindowID except)
    {
        List<WindowID> hidden = new List<WindowID>();
        // Iterates a copy because IsShown and the removal below both change shownWindows.
        foreach (WindowID id in shownWindows.ToArray())
        {
            if (id == except || !IsShown(id))
            {
                continue;
            }
            UIBaseWindow window = allWindows[id];
            if (window.windowData.windowType == UIWindowType.Fixed)
            {
                continue;
            }
            hidden.Add(id);
            // Removed before HideWindowDirectly, so its report through OnWindowHidden finds
            // nothing.
            shownWindows.Remove(id);
            window.HideWindowDirectly();
        }
        return hidden;
    }

    private void Open(WindowID id, UIBaseWindow window, ShowWindowData data)
    {
        // Removing then adding moves the id to the end, so shownWindows runs from oldest to newest
        // opening.
        shownWindows.Remove(id);
        shownWindows.Add(id);
        // Recorded even when null, so ReturnWindow reopens with exactly the last data.
        lastData[id] = data;
        // Activated before ResetWindow so setup runs on an active object; activating again in
        // ShowWindow changes nothing.
        window.gameObject.SetActive(true);
        window.ResetWindow(data);
        window.ShowWindow();
        // Depth and collider come after ShowWindow, so every reopening lifts the window above the
        // earlier ones.
        ApplyDepth(window);
        ApplyCollider(window);
    }

    /// <summary>
    /// Later windows above earlier ones, PopUp above Normal, Fixed on top; panels inside a window
    /// keep their order.
    /// </summary>
    private void ApplyDepth(UIBaseWindow window)
    {
        UIPanel[] panels = window.GetComponentsInChildren<UIPanel>(true);
        if (panels.Length == 0)
        {
            return;
        }
        // Bands: Fixed 3, PopUp 2, anything else 1.
        int layer = window.windowData.windowType == UIWindowType.Fixed ? 3 : window.windowData.windowType == UIWindowType.PopUp ? 2 : 1;
        // Moves the first panel to band*1000 plus a counter from 0 to 899, and shifts the rest by
        // the same delta so their gaps stay. For example, a PopUp whose first panel has depth 5 on
        // the 7th opening gets 2000 + 7 - 5 = 2002, so depths 5 and 6 become 2007 and 2008.
        int delta = layer * 1000 + (++depthCounter % 900) - panels[0].depth;
        foreach (UIPanel panel in panels)
        {
            panel.depth += delta;
        }
    }

    /// <summary>
    /// Normal: a transparent full-screen collider behind the window's widgets; WithBg: the same
    /// with a dimmed background.
    /// </summary>
    private void ApplyCollider(UIBaseWindow window)
    {
        UIWindowColliderMode mode = window.windowData.colliderMode;
        // Searched by name among the window's direct children only.
        Transform bg = window.transform.Find(ColliderName);
        if (bg == null)
        {
            if (mode == UIWindowColliderMode.None)
            {
                return;
            }
            GameObject go = new GameObject(ColliderName);
            go.layer = window.gameObject.layer;
            go.transform.parent = window.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            // First sibling puts it before the window's other children, and depth -100 keeps it
            // under their widgets.
            go.transform.SetAsFirstSibling();
            // A 4000 by 4000 box in the window's local scale, so clicks that miss the window's
            // widgets hit it.
            go.AddComponent<BoxCollider>().size = new Vector3(4000f, 4000f, 1f);
            UISprite sprite = go.AddComponent<UISprite>();
            sprite.width = 4000;
            sprite.height = 4000;
            sprite.depth = -100;
            bg = go.transform;
        }
        // Reapplied on every opening, so a window whose mode is now None hides the collider it
        // already has.
        bg.gameObject.SetActive(mode != UIWindowColliderMode.None);
        // Half-transparent black for WithBg and fully transparent otherwise; the collider is
        // active in both cases.
        bg.GetComponent<UISprite>().color = mode == UIWindowColliderMode.WithBg ? new Color(0f, 0f, 0f, 0.5f) : new Color(0f, 0f, 0f, 0f);
    }

    #endregion

    #region 提示框

    public void ShowMessageBox(string text, string buttonText, UIEventListener.VoidDelegate onClick, Vector3 localPos, NGUIText.Alignment align = NGUIText.Alignment.Center)
    {
        // Nothing happens when the box window cannot be created or is not a UIMessageBox.
        UIMessageBox box = OpenMessageBox();
        if (box != null)
        {
            box.SetContent(text, buttonText, onClick, localPos, align);
        }
    }

    /// <summary>
    /// A toast with no button that closes itself after the seconds.
    /// </summary>
    public void ShowMessageBox(string text, float seconds)
    {
        UIMessageBox box = OpenMessageBox();
        if (box != null)
        {
            box.SetToast(text, seconds);
        }
    }

    public void CloseMessageBox(Action onClosed = null)
    {
        // Goes through the manager so the box leaves shownWindows; onClosed runs even when no box
        // is open.
        HideWindow(WindowID.WindowID_MessageBox, onClosed);
    }

    /// <summary>
    /// 版本更新提示：按钮打开 Config.updateUrl。
    /// </summary>
    public void ShowUpdateTip()
    {
        ShowMessageBox("发现新版本，请更新", "更新", go =>
        {
            Application.OpenURL(Config.updateUrl);
            CloseMessageBox();
        }, Vector3.zero);
    }

    private UIMessageBox OpenMessageBox()
    {
        // If the box is already shown, ShowWindow returns early and that box gets the new content.
        ShowWindow(WindowID.WindowID_MessageBox, null);
        UIBaseWindow window;
        allWindows.TryGetValue(WindowID.WindowID_MessageBox, out window);
        return window as UIMessageBox;
    }

    #endregion

    #region 遮罩、渐变、能量星

    public void ShowMask()
    {
        if (loadingMask != null)
        {
            loadingMask.SetActive(true);
        }
    }

    public void HideMask()
    {
        if (loadingMask != null)
        {
            loadingMask.SetActive(false);
        }
    }

    /// <summary>
    /// Fades the cover in, then calls back; the cover stays up (across scene loads) until
    /// HideFadeInOutEff.
    /// </summary>
    public void ShowFadeInOutEff(Action onCovered)
    {
        // Restarting from alpha 0 makes the fade begin transparent, even if an earlier fade
        // stopped midway.
        whiteInOut.SetActive(true);
        UIWidget widget = whiteInOut.GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.alpha = 0f;
        }
        TweenAlpha tween = TweenAlpha.Begin(whiteInOut, fadeDuration, 1f);
        // EventDelegate.Set replaces earlier finish handlers on the reused tween, so only the
        // latest callback runs.
        EventDelegate.Set(tween.onFinished, () =>
        {
            if (onCovered != null)
            {
                onCovered();
            }
        });
    }

    public void HideFadeInOutEff(Action onUncovered)
    {
        // Already uncovered: the callback runs at once, with no tween.
        if (!whiteInOut.activeSelf)
        {
            if (onUncovered != null)
            {
                onUncovered();
            }
            return;
        }
        TweenAlpha tween = TweenAlpha.Begin(whiteInOut, fadeDuration, 0f);
        EventDelegate.Set(tween.onFinished, () =>
        {
            // Deactivated only once alpha reaches 0, so the cover stays visible throughout the
            // fade.
            whiteInOut.SetActive(false);
            if (onUncovered != null)
            {
                onUncovered();
            }
        });
    }

    public void ShowStar()
    {
        // Reset first, so each showing starts from the same place wherever the star was moved
        // before.
        energyStar.transform.localPosition = starStartPos;
        energyStar.SetActive(true);
    }

    public void HideStar()
    {
        energyStar.SetActive(false);
    }

    #endregion
}
