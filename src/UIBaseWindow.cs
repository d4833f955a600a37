/*
 * Gives every window a shared lifecycle and links to the message controller and the window
 * manager. Hiding by either route deactivates the object and then tells UIManager. This keeps the
 * manager's shown list right even when a window hides itself. RegisterMessage and RemoveMessage
 * only forward to FController for whatever view is passed in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 所有窗口的基类。UIManager 在实例化后调用一次 InitWindowOnAwake，每次打开时先 ResetWindow(data)
/// 再 ShowWindow。ShowWindow 激活窗口，触发 OnStart，然后播放进场动画 showPlay。
/// showPlay: unless filled otherwise, one group holding every UIPlayTween on the window's root
/// object, so a layout marks its entry tweens by the UIPlayTween's tweenGroup (tweens of other
/// groups, such as a quit tween, are not played).
/// </summary>
public class UIBaseWindow : MonoBehaviour, IView
{
    public delegate void VoidDelegate();

    [Serializable]
    public class TweenPlayItem
    {
        public UIPlayTween mPlayTween;
    }

    [Serializable]
    public class ShowPlayGroup
    {
        /// <summary>
        /// Starts empty rather than null, so a group can be iterated without a null check.
        /// </summary>
        public TweenPlayItem[] tweenPlayGroup = new TweenPlayItem[0];
    }

    /// <summary>
    /// Subclasses set the id; UICure_Collect does so in InitWindowData.
    /// </summary>
    public WindowID windowID = WindowID.WindowID_Invaild;
    public WindowData windowData = new WindowData();
    public ShowPlayGroup[] showPlay;

    public event Action OnStart;

    public UIBaseWindow()
    {
    }

    /// <summary>
    /// Recreates windowData if serialization left it null, so subclasses can set its fields right
    /// after calling base.
    /// </summary>
    public virtual void InitWindowData()
    {
        if (windowData == null)
        {
            windowData = new WindowData();
        }
    }

    public virtual void InitWindowOnAwake()
    {
        if (windowData == null)
        {
            windowData = new WindowData();
        }
        FillShowPlay();
    }

    public virtual void ResetWindow(ShowWindowData winData = null)
    {
    }

    public virtual void ShowWindow()
    {
        gameObject.SetActive(true);
        // OnStart fires on every show, after activation and before the tweens, so its handlers see
        // an active object.
        if (OnStart != null)
        {
            OnStart();
        }
        // Filled again here in case an override of InitWindowOnAwake skipped base. Once filled, it
        // returns at once.
        FillShowPlay();
        foreach (ShowPlayGroup group in showPlay)
        {
            foreach (TweenPlayItem item in group.tweenPlayGroup)
            {
                if (item != null && item.mPlayTween != null)
                {
                    // Play(true) runs each tween forward; empty slots and missing tweens are
                    // skipped.
                    item.mPlayTween.Play(true);
                }
            }
        }
    }

    /// <summary>
    /// Works on an inactive object too: the action runs at once.
    /// </summary>
    public virtual void HideWindow(Action action = null)
    {
        // Deactivates at once with no exit animation. The action runs synchronously after
        // UIManager has been told.
        gameObject.SetActive(false);
        TellHidden();
        if (action != null)
        {
            action();
        }
    }

    public virtual void HideWindowDirectly()
    {
        gameObject.SetActive(false);
        TellHidden();
    }

    protected virtual void BeforeDestroyWindow()
    {
    }

    public virtual void OnMessage(IMessage message)
    {
    }

    public void RegisterMessage(IView view, List<string> names)
    {
        FController.Instance.RegisterViewCommand(view, names.ToArray());
    }

    public void RegisterMessage(IView view, params string[] names)
    {
        FController.Instance.RegisterViewCommand(view, names);
    }

    public void RemoveMessage(IView view, List<string> names)
    {
        FController.Instance.RemoveViewCommand(view, names.ToArray());
    }

    public void RemoveMessage(IView view, params string[] names)
    {
        FController.Instance.RemoveViewCommand(view, names);
    }

    internal void DestroyWindow()
    {
        BeforeDestroyWindow();
        // BeforeDestroyWindow runs while the object still exists; Destroy itself takes effect at
        // the end of the frame.
        Destroy(gameObject);
    }

    private void TellHidden()
    {
        // GetInstance is null until a UIManager has woken, so a window hidden before that only
        // deactivates.
        UIManager manager = UIManager.GetInstance();
        if (manager != null)
        {
            manager.OnWindowHidden(this);
        }
    }

    private void FillShowPlay()
    {
        // An empty array counts as unfilled, so a window with no tweens searches its components
        // again on every show.
        if (showPlay != null && showPlay.Length > 0)
        {
            return;
        }
        UIPlayTween[] plays = GetComponents<UIPlayTween>();
        if (plays.Length == 0)
        {
            showPlay = new ShowPlayGroup[0];
            return;
        }
        ShowPlayGroup group = new ShowPlayGroup();
        group.tweenPlayGroup = new TweenPlayItem[plays.Length];
        for (int i = 0; i < plays.Length; i++)
        {
            group.tweenPlayGroup[i] = new TweenPlayItem { mPlayTween = plays[i] };
        }
        showPlay = new ShowPlayGroup[] { group };
    }
}
