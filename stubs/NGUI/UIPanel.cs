// Stand-in for NGUI's UIPanel and UIRoot: panel alpha, depth and clipping state, no drawing.
using UnityEngine;

public class UIPanel : UIRect
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

    [SerializeField] protected float mAlpha = 1f;
    [SerializeField] protected int mDepth = 0;
    [SerializeField] protected Clipping mClipping = Clipping.None;
    [SerializeField] protected Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] protected Vector2 mClipOffset = Vector2.zero;
    [SerializeField] protected Vector2 mClipSoftness = new Vector2(4f, 4f);

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Clipping clipping { get { return mClipping; } set { mClipping = value; } }
    // x, y: centre of the clip area in the panel's space; z, w: its size.
    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
    public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }
    public Vector4 finalClipRegion
    {
        // Unlike NGUI, which centres an unclipped panel's region on zero at the view's size, this
        // stub always adds the clip offset to baseClipRegion.
        get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
    }
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

    public Scaling scalingStyle = Scaling.Constrained;
    public int manualWidth = 720;
    public int manualHeight = 1280;
    public bool fitWidth = true;
    public bool fitHeight = false;

    /// <summary>
    /// This stub always returns manualHeight; NGUI derives it from the screen and scalingStyle.
    /// </summary>
    public int activeHeight { get { return manualHeight; } }
}
