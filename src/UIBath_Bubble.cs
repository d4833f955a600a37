/*
 * Runs the bubble stage of the bath flow as a UI window. Showing it registers for LostARTarget and
 * BubbleFinish, asks BathLogic to start the bubbles and shows the navigation bar. The navigation
 * back action matches the back button: hide this window, clear the bubbles, stop the AR camera and
 * tracking, and return to the Bath window. Losing the AR target opens the Scan window, and
 * BubbleFinish moves on to the Flush window.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBath_Bubble : UIBaseWindow
{
    private GameObject btnBack;

    List<string> MessageList = new List<string>(new string[]
    {
        "LostARTarget",
        "BubbleFinish"
    });

    private bool showInit = false;

    /// <summary>
    /// Set from the show data in ResetWindow. When it is false, ShowWindow skips InitBubbleGun, so
    /// the argument passed there is only ever true.
    /// </summary>
    private bool needPlayGunTween = true;

    public override void InitWindowOnAwake()
    {
        base.InitWindowOnAwake();

        InitWindowData();

        btnBack = GameUtility.FindDeepChild(gameObject, "btnBack").gameObject;
        UIEventListener.Get(GameUtility.FindDeepChild(btnBack, "btn").gameObject).onClick = delegate (GameObject go)
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_Bath_Bubble, () =>
            {
                BathLogic.instance.HideBubble();
                ARManager.instance.StopDeviceCamera();
                ARManager.instance.StopTrack();
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Bath, new ShowWindowData(false));
            });
        };
    }

    public override void ShowWindow()
    {
        base.ShowWindow();

        RegisterMessage(this, MessageList);

        BathLogic.instance.InitBubble();

        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData(new object[]
        {
            0,
            (System.Action)(() =>
            {
                UIManager.GetInstance().HideWindow(WindowID.WindowID_Bath_Bubble, ()=>
                {
                    BathLogic.instance.HideBubble();
                    ARManager.instance.StopDeviceCamera();
                    ARManager.instance.StopTrack();
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_Bath, new ShowWindowData(false));
                });
            })
        }));

        if (needPlayGunTween)
        {
            BathLogic.instance.InitBubbleGun(needPlayGunTween);
        }
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        windowID = WindowID.WindowID_Bath_Bubble;

        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.windowType = UIWindowType.Normal;
    }

    public override void HideWindow(System.Action action = null)
    {
        RemoveMessage(this, MessageList);

        // The base hide waits for HideBubbleGun's callback, so the window stays up until the gun
        // is put away. Message listeners are removed at once.
        BathLogic.instance.HideBubbleGun(()=> 
        {
            base.HideWindow(action);
        });
    }

    public override void HideWindowDirectly()
    {
        RemoveMessage(this, MessageList);

        base.HideWindowDirectly();

        // Here the window is hidden first, and the gun is hidden afterwards with no callback.
        BathLogic.instance.HideBubbleGun(null);
    }

    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow();

        // A null winData keeps the previous flag. Otherwise data must be a boxed bool or the cast
        // throws.
        if (winData != null)
        {
            needPlayGunTween = (bool)winData.data;
        }
    }

    public override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        switch (message.Name)
        {
            case "LostARTarget":
                // The Scan window gets two callbacks: one reopens this window with true, and the
                // other stops AR and falls back to the Bath window with the gun hidden.
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Scan, new ShowWindowData(new object[]
                {
                    (System.Action)(()=>
                    {
                        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Bath_Bubble, new ShowWindowData(true));
                    }),
                    (System.Action)(()=>
                    {
                        ARManager.instance.StopDeviceCamera();
                        ARManager.instance.StopTrack();
                        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Bath, new ShowWindowData(false));
                        BathLogic.instance.HideBubbleGun(null);
                    })
                }));
                break;
            case "BubbleFinish":
                // The Flush window is shown only after this window's hide, including the gun hide,
                // has completed.
                UIManager.GetInstance().HideWindow(WindowID.WindowID_Bath_Bubble, ()=> 
                {
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_Bath_Flush, new ShowWindowData(true));
                });
                break;
        }
    }


}
