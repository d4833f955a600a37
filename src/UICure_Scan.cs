/*
 * Runs a timed scan of the pet and then routes to either a healthy notice or the sickness info
 * window. ShowWindow starts the AR camera and tracking, resets the scan visuals and starts
 * SpNumChange. SpNumChange animates random numbers until a "ScanComplete" message sets
 * wellevelFound or five seconds pass, then hands off to WaitForScan. WaitForScan waits half a
 * second and rolls a sickness if the pet has none. The message list is registered in ShowWindow
 * and removed in both hide paths, so OnMessage only reacts while the window is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 检测界面
/// </summary>
public class UICure_Scan : UIBaseWindow
{
    GameObject btnSick;
    GameObject btnBack;

    GameObject petHealthyTip;

    UISlider probar; // 进度条
    GameObject dot;  // 进度条上的点

    GameObject btnCheck;

    UILabel ck_1;
    UILabel ck_2;
    UILabel ck_3;
    UILabel ck_4;
    UILabel ck_5;

    TweenAlpha piece_1;
    TweenAlpha piece_2;
    TweenAlpha piece_3;
    TweenAlpha piece_4;
    TweenAlpha piece_5;

    /// <summary>
    /// Filled from the TweenAlpha components under ButtonImg. SpNumChange picks an index from 0 to
    /// 4, so this array needs at least five entries.
    /// </summary>
    TweenAlpha[] tweens;
    /// <summary>
    /// Labels under Num. While scanning, each one is rewritten with a random percentage every
    /// frame.
    /// </summary>
    UILabel[] cks;

    UISpriteAnimation spAni;
    UILabel lblSpNum;
    TweenPosition scanTween;

    /// <summary>
    /// Message names that are registered in ShowWindow, removed on hide and handled in OnMessage.
    /// </summary>
    List<string> messageList = new List<string>()
    {
        "ScanComplete","LostARTarget","Disconnect",
    };
    bool isChecking;
    /// <summary>
    /// Cleared at the start of SpNumChange and set by a "ScanComplete" message. Setting it ends the
    /// scan loop before its five-second limit.
    /// </summary>
    bool wellevelFound;

    public override void InitWindowOnAwake()
    {
        // InitWindowData runs first, so windowID and the show settings are already in place when
        // base.InitWindowOnAwake runs.
        InitWindowData();
        base.InitWindowOnAwake();

        btnSick = GameUtility.FindDeepChild(gameObject, "BtnSick").gameObject;
        btnBack = GameUtility.FindDeepChild(gameObject, "BtnBack").gameObject;
        petHealthyTip = GameUtility.FindDeepChild(gameObject, "PetHealthy").gameObject;

        probar = GameUtility.FindDeepChild<UISlider>(gameObject, "Scanner/proBar");
        dot = GameUtility.FindDeepChild(gameObject, "Scanner/hongdian").gameObject;

        btnCheck = GameUtility.FindDeepChild(gameObject, "Container/CheckObj/ButtonCheck").gameObject;
        tweens = GameUtility.FindDeepChild(gameObject, "Container/CheckObj/ButtonImg").gameObject.GetComponentsInChildren<TweenAlpha>();
        cks = GameUtility.FindDeepChild(gameObject, "Container/CheckObj/Num").gameObject.GetComponentsInChildren<UILabel>();
        spAni = GameUtility.FindDeepChild<UISpriteAnimation>(gameObject, "Container/ScanAnimation");
        lblSpNum = GameUtility.FindDeepChild<UILabel>(gameObject, "Container/ScanAnimation/Label");
        scanTween = GameUtility.FindDeepChild<TweenPosition>(gameObject, "Container/MaskPan/Line");

        UIEventListener.Get(btnSick).onClick = (go) =>
        {
        };

        // Stops the AR camera and tracking before returning to the main window and calling
        // DoEnergyDecrease for the cure function.
        UIEventListener.Get(btnBack).onClick = (go) =>
        {
            ARManager.instance.StopDeviceCamera();
            ARManager.instance.StopTrack();

            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
            EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
        };

        UIEventListener.Get(btnCheck).onClick = (go) =>
        {
        };
    }

    /// <summary>
    /// Plays the scan effect for at most about five seconds. Every frame each percentage label gets
    /// a random value from 0 to 99, and roughly every 0.8 s the sprite label gets a random value
    /// from 0 to 149.
    /// </summary>
    IEnumerator SpNumChange()
    {
        wellevelFound = false;

        float time = 0;
        float stepTime = 0;

        spAni.Play();
        scanTween.enabled = true;

        // The integer Random.Range excludes its upper bound, so changeIndex is 0 to 4 and exactly
        // one piece fades during the scan.
        int changeIndex = Random.Range(0, 5);
        TweenAlpha tween = tweens[changeIndex];
        tween.enabled = true;

        while (!wellevelFound)
        {
            // The time limit lets the flow continue to WaitForScan even if no ScanComplete message
            // ever arrives.
            if (time > 5)
            {
                break;
            }
            if (stepTime > 0.8f)
            {
                stepTime = 0;
                lblSpNum.text = Random.Range(0, 150).ToString();
            }

            for (int i = 0; i < cks.Length; i++)
            {
                cks[i].text = Random.Range(0, 100) + "%";
            }

            stepTime += Time.deltaTime;
            time += Time.deltaTime;

            yield return 0;
        }

        spAni.Pause();
        scanTween.enabled = false;
        tween.enabled = false;
        // The tween is stopped mid-fade, so the sprite alpha is set to 1 to leave the chosen piece
        // fully visible.
        tween.transform.GetComponent<UISprite>().alpha = 1;

        isChecking = false;

        Debug.Log("恰比得了XXXX病");

        // WaitForScan is stopped and started by name, so a second hand-off replaces any earlier
        // one instead of running two at once.
        base.StopCoroutine("WaitForScan");
        base.StartCoroutine("WaitForScan");
        yield return 0;
    }
    /// <summary>
    /// Resets the progress bar and waits 0.5 s. It then decides the pet's sickness and opens the
    /// matching view.
    /// </summary>
    IEnumerator WaitForScan()
    {
        float time = 0.5f;

        probar.value = 0;

        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        if (GameData.curPlayer.mPet.sickID == 0)
        {
            // The roll covers 0 to Count inclusive because the integer upper bound is excluded.
            // For example, three configured sicknesses give 0, 1, 2 or 3, and 0 takes the healthy
            // branch below. A stored non-zero sickID is kept.
            GameData.curPlayer.mPet.sickID = Random.Range(0, ConfigData.instance.sicknessConfig.Count+1);
        }

        if (GameData.curPlayer.mPet.sickID == 0)
        {
            Debug.Log("pet is healthy !!!!");
            petHealthyTip.gameObject.SetActive(true);
            // When the scale tween ends, the tip is hidden and MainScene is loaded. The main
            // window is shown from the load callback.
            petHealthyTip.GetComponent<TweenScale>().SetOnFinished(new EventDelegate(() =>
            {
                petHealthyTip.gameObject.SetActive(false);
                GameManager.Instance.LoadGameScene("MainScene", () =>
                {
                    // 返回上一层
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
                    EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
                }, false, true);
            }));
            // Resetting before PlayForward replays the tip animation from its start on every
            // healthy result.
            petHealthyTip.GetComponent<TweenScale>().ResetToBeginning();
            petHealthyTip.GetComponent<TweenScale>().PlayForward();
        }
        else
        {
            // The sick path sends the sickness event and opens the sickness info window, which
            // reads sickID itself.
            PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_Sick);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Cure_SicknessInf, new ShowWindowData(null));
        }
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.windowType = UIWindowType.Normal;
        windowID = WindowID.WindowID_Cure_Scan;
    }

    public override void ShowWindow()
    {
        base.ShowWindow();
        RegisterMessage(this, messageList);

        // Navigation is hidden and shown again so it picks up this window's data: an argument 0
        // and an action that loads MainScene and returns to the main window.
        UIManager.GetInstance().HideWindow(WindowID.WindowID_Navigation);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData(new object[] { 0, (System.Action)(() =>
        {
            GameManager.Instance.LoadGameScene("MainScene", () =>
            {
                // 返回上一层
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
                EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
            }, false, true);
        }) }));

        // Sets up AR, then starts the camera, then starts tracking.
        ARManager.instance.InitAR();
        ARManager.instance.StartDeviceCamera();
        ARManager.instance.StartTrack();

        UIManager.GetInstance().waterMarkMask.SetActive(false);

        // Clears the effects left over from an earlier showing: no piece fading and every label at
        // "0%".
        for (int i = 0; i < tweens.Length; i++)
        {
            tweens[i].enabled = false;
        }
        for (int i = 0; i < cks.Length; i++)
        {
            cks[i].text = "0%";
        }

        spAni.Pause();
        scanTween.enabled = false;

        // StopAllCoroutines ends any scan or WaitForScan from an earlier showing, so each showing
        // begins with one new SpNumChange.
        StopAllCoroutines();
        isChecking = false;
        if (!isChecking)
        {
            StopCoroutine("SpNumChnge");
            StartCoroutine("SpNumChange");
            isChecking = true;
        }
    }

    public override void HideWindow(System.Action action = null)
    {
        base.HideWindow(action);
        // Hides the healthy tip so it does not reappear if the window is shown again
        // mid-animation.
        petHealthyTip.SetActive(false);
        RemoveMessage(this, messageList);
    }

    public override void HideWindowDirectly()
    {
        base.HideWindowDirectly();
        petHealthyTip.SetActive(false);
        RemoveMessage(this, messageList);
    }

    /// <summary>
    /// "LostARTarget" is ignored here. "ScanComplete" ends the scan loop. "Disconnect" only stops
    /// the camera and tracking, and leaves the scan coroutine to finish on its time limit.
    /// </summary>
    public override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        switch (message.Name)
        {
            case "LostARTarget":
                break;
            case "ScanComplete":
                wellevelFound = true;
                break;
            case "Disconnect":
                ARManager.instance.StopDeviceCamera();
                ARManager.instance.StopTrack();
                break;

        }
    }
}
