/*
 * Runs the AR scan screen: it shows scan animations while the device camera and target tracking
 * run, and it reacts to scan messages. ShowWindow registers for the three messages, starts the
 * looping scan sound and starts AR. "ScanComplete" plays an alpha tween whose finish starts a
 * scale tween, and the scale tween's finish calls the onScanComplete callback given in
 * ResetWindow. "LostARTarget" puts the visuals back to their scanning state, and "Disconnect"
 * stops the camera and tracking. Both hide paths remove the registration and stop the scan sound.
 */
using UnityEngine;

public class UIScan : UIBaseWindow
{
    private TweenRotation[] trs = new TweenRotation[3];
    private int finishCnt;
    private bool targetFound;
    private TweenScale circleTs;
    private TweenAlpha circleTa;
    private TweenPosition lineTween;
    private System.Action onScanComplete;
    private System.Action onReturn;
    private GameObject mask;

    public override void ShowWindow()
    {
        base.ShowWindow();

        // Called with no data, so the callbacks from an earlier ResetWindow(winData) are kept.
        ResetWindow();
        RegisterMessage(this, "ScanComplete", "LostARTarget", "Disconnect");
        UIManager.GetInstance().HideWindow(WindowID.WindowID_Navigation);
        // The navigation window is hidden and shown again so that it gets this screen's data: 0
        // and the onReturn callback.
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData(new object[] { 0, onReturn }));
        ResetTween();
        SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_AR_SCAN, true);

        ARManager.instance.InitAR();

        ARManager.instance.StartDeviceCamera();
        ARManager.instance.StartTrack();
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        this.windowData.showMode = UIWindowShowMode.HideOther;
        this.windowData.windowType = UIWindowType.Normal;
        this.windowData.colliderMode = UIWindowColliderMode.Normal;
        this.windowID = WindowID.WindowID_Scan;
    }

    public override void InitWindowOnAwake()
    {
        InitWindowData();

        base.InitWindowOnAwake();

        mask = GameUtility.FindDeepChild(this.gameObject, "mask").gameObject;
        // Tapping the mask asks the camera for a one-off auto focus.
        UIEventListener.Get(mask).onClick = (GameObject a) => 
        {
            Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
        };

        lineTween = GameUtility.FindDeepChild<TweenPosition>(this.gameObject, "Container/ScanContainer/Line");

        for (int i = 0; i < 3; ++i)
        {
            trs[i] = GameUtility.FindDeepChild<TweenRotation>(this.gameObject, "Container/" + (i + 1).ToString());
        }

        // 连接扫描结果  
        circleTs = GameUtility.FindDeepChild<TweenScale>(this.gameObject, "Container");
        circleTa = GameUtility.FindDeepChild<TweenAlpha>(this.gameObject, "Container");
        // Set once at awake: when the scale tween finishes, the scan-complete callback runs if one
        // was supplied.
        circleTs.SetOnFinished(new EventDelegate(() =>
            {
                if (onScanComplete != null)
                    onScanComplete();
            }));
    }

    public override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        switch (message.Name)
        {
            case "ScanComplete":
                {
                    PlayTS();
                }
                break;
            case "LostARTarget":
                {
                    ResetTween();
                }
                break;
            case "Disconnect":
                {
                    ARManager.instance.StopDeviceCamera();
                    ARManager.instance.StopTrack();
                }
                break;
        }
    }

    private void PlayTS()
    {
        lineTween.enabled = false;
        circleTs.enabled = false;
        // SetOnFinished replaces the alpha tween's finish delegates, so the scale tween starts
        // only after the fade ends, and its own finish then reaches onScanComplete.
        circleTa.SetOnFinished(new EventDelegate.Callback(circleTs.PlayForward));
        circleTs.ResetToBeginning();
        circleTa.ResetToBeginning();
        circleTa.PlayForward();


        SoundManager.instance.StopSound(SoundManager.SoundType.SOUND_AR_SCAN);
        SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_AR_SCAN_SUCCESS);
    }

    /// <summary>
    /// Called when one of the three rotation tweens finishes. While no target is found, it moves
    /// that tween on by 120 degrees and plays it again; with a target, the third finish triggers
    /// the success animation.
    /// </summary>
    public void OnTrFinished(TweenRotation tr)
    {
        if (targetFound)
        {
            if (++finishCnt == 3)
            {
                finishCnt = 0;
                targetFound = false;

                // 扫描成功
                circleTs.enabled = false;
                circleTa.SetOnFinished(new EventDelegate.Callback(circleTs.PlayForward));
                circleTs.ResetToBeginning();
                circleTa.ResetToBeginning();
                circleTa.PlayForward();


                SoundManager.instance.StopSound(SoundManager.SoundType.SOUND_AR_SCAN);
                SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_AR_SCAN_SUCCESS);
            }
        }
        else
        {
            // 未扫描到时
            if (tr.from.z > tr.to.z)
            {
                // For a tween turning down, to=0 and from=120 give to=(0-120+360)%360=240 and
                // from=360, so each step stays within one turn.
                tr.to.z = (tr.to.z - 120f + 360f) % 360f;
                tr.from.z = tr.to.z + 120f;
            }
            else
            {
                // For a tween turning up, from=240 and to=360 give from=(240+120)%360=0 and
                // to=120.
                tr.from.z = (tr.from.z + 120f) % 360f;
                tr.to.z = tr.from.z + 120f;
            }
            tr.ResetToBeginning();
            tr.PlayForward();
        }
    }

    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow();

        if (winData != null)
        {
            // The data must be an object array holding onScanComplete at index 0 and onReturn at
            // index 1; a null winData leaves both callbacks unchanged.
            object[] datas = (object[])winData.data;
            onScanComplete = (System.Action)datas[0];
            onReturn = (System.Action)datas[1];
        }
    }

    private void ResetTween()
    {
        // Restores the scanning look: the line tween runs, and the circle is reset to scale 1 and
        // alpha 1 with both of its tweens stopped.
        finishCnt = 0;
        targetFound = false;
        lineTween.enabled = true;
        circleTa.transform.localScale = Vector3.one;
        circleTa.GetComponent<UIWidget>().alpha = 1f;
        circleTa.enabled = false;
        circleTs.enabled = false;
    }

    public override void HideWindow(System.Action action = null)
    {
        // Registration is removed before hiding, so no scan message reaches the window while it is
        // hidden.
        RemoveMessage(this, "ScanComplete", "LostARTarget", "Disconnect");
        base.HideWindow(action);
        SoundManager.instance.StopSound(SoundManager.SoundType.SOUND_AR_SCAN);
    }

    public override void HideWindowDirectly()
    {
        RemoveMessage(this, "ScanComplete", "LostARTarget", "Disconnect");
        base.HideWindowDirectly();
        SoundManager.instance.StopSound(SoundManager.SoundType.SOUND_AR_SCAN);
    }
}
