// Stand-in for NGUI's widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UILabel): state only, no drawing.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;
    [SerializeField] protected Pivot mPivot = Pivot.Center;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { Color c = mColor; c.a = Mathf.Clamp01(value); mColor = c; } }
    public int width { get { return mWidth; } set { mWidth = Mathf.Max(0, value); } }
    public int height { get { return mHeight; } set { mHeight = Mathf.Max(0, value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

    // Alpha as seen on screen: this widget's alpha times the alpha of every panel above it.
    public float finalAlpha
    {
        get
        {
            float a = alpha;
            // Only panel alphas multiply in here, starting from this object and going upward; in
            // NGUI the nearest parent widget's or panel's final alpha is used, so the alpha of
            // parent widgets counts too.
            for (Transform t = transform; t != null; t = t.parent)
            {
                UIPanel p = t.GetComponent<UIPanel>();
                if (p != null) a *= p.alpha;
            }
            return a;
        }
    }

    /// <summary>
    /// Does nothing here; NGUI's version snaps the widget's position and size to whole pixels.
    /// </summary>
    public virtual void MakePixelPerfect() { }
}

public class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }

    [SerializeField] protected Type mType = Type.Simple;
    [SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
    [SerializeField] protected float mFillAmount = 1f;
    [SerializeField] protected bool mInvert = false;

    public Type type { get { return mType; } set { mType = value; } }
    public FillDirection fillDirection { get { return mFillDirection; } set { mFillDirection = value; } }
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
    public bool invert { get { return mInvert; } set { mInvert = value; } }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] protected string mSpriteName = "";

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] protected Texture mTexture;

    public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    [SerializeField] protected string mText = "";
    [SerializeField] protected int mFontSize = 16;
    [SerializeField] protected NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
    [SerializeField] protected Overflow mOverflow = Overflow.ShrinkContent;

    public string text { get { return mText; } set { mText = value ?? ""; } }
    public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
    public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }
    public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; } }
}
