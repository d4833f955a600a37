using UnityEngine;

/// <summary>
/// 可以置灰的 UISprite：SetGray 记住原来的颜色并染成灰色，SetNormal 恢复。
/// </summary>
public class UISprite_shader : UISprite
{
    private bool mGray;
    private Color mNormalColor = Color.white;

    public bool isGray
    {
        get { return mGray; }
    }

    public void SetGray()
    {
        if (!mGray)
        {
            mNormalColor = color;
            mGray = true;
        }
        color = new Color(0.4f, 0.4f, 0.4f, mNormalColor.a);
    }

    public void SetNormal()
    {
        if (mGray)
        {
            mGray = false;
            color = mNormalColor;
        }
    }
}
