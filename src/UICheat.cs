/*
 * A pop-up window with a code input field and a confirm button, shown without hiding other
 * windows.
 */
using UnityEngine;

public class UICheat : UIBaseWindow
{
    private UIInput codeInput;
    private GameObject btnConfirm;
    public override void InitWindowData()
    {
        base.InitWindowData();
        windowData.colliderMode = UIWindowColliderMode.WithBg;
        windowData.showMode = UIWindowShowMode.DoNothing;
        windowData.windowType = UIWindowType.PopUp;
        windowID = WindowID.WindowID_Cheat;
    }
    public override void InitWindowOnAwake()
    {
        InitWindowData();
        base.InitWindowOnAwake();
        codeInput = GameUtility.FindDeepChild<UIInput>(gameObject, "bg/input");
        btnConfirm = GameUtility.FindDeepChild(gameObject, "bg/btnok").gameObject;
        // The click handler and the Return key in Update both route to CheckInputCode. Its
        // optional GameObject parameter lets it serve as the click delegate.
        UIEventListener.Get(btnConfirm).onClick = CheckInputCode;
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Return))
        {
            CheckInputCode();
        }
    }

    public override void ShowWindow()
    {
        base.ShowWindow();
        // Focuses the input field as soon as the window shows.
        codeInput.isSelected = true;
    }

    private void CheckInputCode(GameObject go = null)
    {
    }
}
