// Stand-in for NGUI's UIPlayTween: plays the tweens of one tween group on a target object and reports when all have finished.
using System.Collections.Generic;
using UnityEngine;
using AnimationOrTween;

public class UIPlayTween : MonoBehaviour
{
    public static UIPlayTween current;

    public GameObject tweenTarget;
    public int tweenGroup = 0;
    public Trigger trigger = Trigger.OnClick;
    public Direction playDirection = Direction.Forward;
    public bool resetOnPlay = false;
    public bool resetIfDisabled = false;
    public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
    public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
    public bool includeChildren = false;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    int mActive;
    GameObject mTarget;

    /// <summary>
    /// Only OnClick and the OnPress triggers are handled here. NGUI's UIPlayTween also plays on
    /// triggers such as hover, select, activate and double-click, which never fire in this stub.
    /// </summary>
    protected virtual void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick) Play(true);
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!enabled) return;
        if (trigger == Trigger.OnPress || (trigger == Trigger.OnPressTrue && isPressed) || (trigger == Trigger.OnPressFalse && !isPressed))
            Play(trigger != Trigger.OnPress || isPressed);
    }

    public void Play() { Play(true); }

    public void Play(bool forward)
    {
        mActive = 0;
        mTarget = tweenTarget != null ? tweenTarget : gameObject;
        if (!NGUITools.GetActive(mTarget))
        {
            if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) return;
            NGUITools.SetActive(mTarget, true);
        }
        if (playDirection == Direction.Reverse) forward = !forward;
        UITweener[] tweens = includeChildren ? mTarget.GetComponentsInChildren<UITweener>(true) : mTarget.GetComponents<UITweener>();
        foreach (UITweener tw in tweens)
        {
            if (tw.tweenGroup != tweenGroup || !tw.gameObject.activeInHierarchy) continue;
            ++mActive;
            if (playDirection == Direction.Toggle) tw.Toggle();
            else
            {
                if (resetOnPlay || (resetIfDisabled && !tw.enabled))
                {
                    tw.Play(forward);
                    tw.ResetToBeginning();
                }
                tw.Play(forward);
            }
            EventDelegate.Add(tw.onFinished, OnTweenFinished, true);
        }
        if (mActive == 0) Finished(forward);
    }

    void OnTweenFinished()
    {
        if (--mActive == 0) Finished(UITweener.current == null || UITweener.current.direction == Direction.Forward);
    }

    void Finished(bool forward)
    {
        UIPlayTween before = current;
        current = this;
        EventDelegate.Execute(onFinished);
        current = before;
        if (mTarget != null && ((forward && disableWhenFinished == DisableCondition.DisableAfterForward) ||
            (!forward && disableWhenFinished == DisableCondition.DisableAfterReverse)))
            NGUITools.SetActive(mTarget, false);
    }
}
