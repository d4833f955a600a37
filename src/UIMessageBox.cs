using System.Collections;
using UnityEngine;

/// <summary>
/// 提示框（UIMessageBox 预设）：文字加一个按钮，点击时把按钮交给调用者的回调；
/// 或者没有按钮的提示，几秒后自己关闭。Fixed, so opening other windows does not hide it.
/// </summary>
public class UIMessageBox : UIBaseWindow
{
    private UILabel content;
    private GameObject btnOk;
    private UILabel btnLabel;
    private UIEventListener.VoidDelegate onClick;

    public override void InitWindowData()
    {
        base.InitWindowData();
        windowData.windowType = UIWindowType.Fixed;
        windowData.showMode = UIWindowShowMode.DoNothing;
        windowData.colliderMode = UIWindowColliderMode.WithBg;
        windowID = WindowID.WindowID_MessageBox;
    }

    public override void InitWindowOnAwake()
    {
        InitWindowData();
        base.InitWindowOnAwake();
        content = GameUtility.FindDeepChild<UILabel>(gameObject, "content");
        btnOk = GameUtility.FindDeepChild(gameObject, "btnOk").gameObject;
        btnLabel = GameUtility.FindDeepChild<UILabel>(btnOk, "Label");
        UIEventListener.Get(btnOk).onClick = delegate (GameObject go)
        {
            if (onClick != null)
            {
                onClick(go);
            }
        };
    }

    public void SetContent(string text, string buttonText, UIEventListener.VoidDelegate handler, Vector3 localPos, NGUIText.Alignment align)
    {
        StopAllCoroutines();
        content.text = text;
        content.alignment = align;
        btnOk.SetActive(true);
        btnLabel.text = buttonText;
        onClick = handler;
        transform.localPosition = localPos;
    }

    public void SetToast(string text, float seconds)
    {
        StopAllCoroutines();
        content.text = text;
        content.alignment = NGUIText.Alignment.Center;
        btnOk.SetActive(false);
        onClick = null;
        transform.localPosition = Vector3.zero;
        StartCoroutine(CloseLater(seconds));
    }

    private IEnumerator CloseLater(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        UIManager.GetInstance().CloseMessageBox();
    }
}
