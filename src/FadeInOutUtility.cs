/*
 * Static helpers that pop a GameObject in or out with NGUI tweens: a 0.1-second scale between 0.9
 * and full size runs together with an alpha tween, and an optional callback fires when the scale
 * tween finishes.
 */
using System;
using UnityEngine;

public class FadeInOutUtility
{
	public static void FadeIn(GameObject go, Action callBack = null)
	{
		if (!go.activeSelf)
		{
			go.SetActive(true);
		}
		// Alpha is zeroed on the panel first, else on a widget, adding a widget when neither
		// exists so the alpha tween has something to fade.
		UIPanel panel = go.GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.alpha = 0f;
		}
		else
		{
			UIWidget widget = go.GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.alpha = 0f;
			}
			else
			{
				UIWidget newWidget = go.AddComponent<UIWidget>();
				newWidget.alpha = 0f;
			}
		}
		go.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
		TweenScale tweenScale = TweenScale.Begin(go, 0.1f, Vector3.one);
		TweenAlpha.Begin(go, 0.1f, 1f);

		// Handlers already on the scale tween are cleared before the optional callback is
		// attached.
		tweenScale.onFinished.Clear();
		// The middle key at 1.618 makes the scale curve overshoot halfway through, giving a small
		// bounce before settling at full size.
		Keyframe[] keys = new Keyframe[3]
		{
			new Keyframe(0f, 0f),
			new Keyframe(0.5f, 1.618f),
			new Keyframe(1f, 1f)
		};
		tweenScale.animationCurve.keys = keys;

		if (callBack != null)
		{
			tweenScale.SetOnFinished(delegate () {
				callBack();
			});
		}
	}

	public static void FadeOut(GameObject go, Action callBack = null)
	{
		TweenScale tweenScale = TweenScale.Begin(go, 0.1f, new Vector3(0.9f, 0.9f, 1f));
		TweenAlpha.Begin(go, 0.1f, 0f);

		tweenScale.onFinished.Clear();
		Keyframe[] keys = new Keyframe[2]
		{
			new Keyframe(0f, 0f),
			new Keyframe(1f, 1f)
		};
		tweenScale.animationCurve.keys = keys;

		if (callBack != null)
		{
			tweenScale.SetOnFinished(delegate ()
			{
				callBack();
			});
		}
	}
}
