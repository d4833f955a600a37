/*
 * Runs one training session. ResetWindow takes the record type, and ShowWindow clears the three
 * checkmarks, shows the prompt with the training's name and sends a BLE command with the 55250203
 * prefix for that type. Each RecordingTrainSucc message ticks one mark. On the third success the
 * window unsubscribes, sends the 55250200 command, records the training as finished and saves. It
 * then plays a reward effect and reloads the main scene when that effect's fade ends. The back
 * button also returns and sends the 55250200 command.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITrain_Progress : UIBaseWindow
{
    GameObject btnBack;
    InternalMsgManager.RecordType type = InternalMsgManager.RecordType.SING;
    GameObject gou1;
    GameObject gou2;
    GameObject gou3;
    /// <summary>
    /// This is the only message the window handles. It is registered on show and removed on hide or
    /// on completion.
    /// </summary>
    List<string> messageList = new List<string>()
    {
        "RecordingTrainSucc"
    };
    int testCnt = 0;
    GameObject recover;
    bool showInit = false;

    private void Update()
    {
    }

    public override void InitWindowOnAwake()
    {
        base.InitWindowOnAwake();

        InitWindowData();
        btnBack = GameUtility.FindDeepChild(gameObject, "BtnBack").gameObject;
        gou1 = GameUtility.FindDeepChild(gameObject, "Content/radio1/gou").gameObject;
        gou2 = GameUtility.FindDeepChild(gameObject, "Content/radio2/gou").gameObject;
        gou3 = GameUtility.FindDeepChild(gameObject, "Content/radio3/gou").gameObject;
        recover = GameUtility.FindDeepChild(gameObject, "WordEffPan").gameObject;
        UIEventListener.Get(btnBack).onClick =
            ((go) =>
            {
                UIManager.GetInstance().ReturnWindow();
                // The back button sends the 55250200 command with the training's command byte, padded
                // with zeros to 40 hex characters.
                PlatformTools.StartSendBLECommand("55250200" + string.Format("{0:X2}", GetBleCmdByType(type)).PadRight(32, '0'));
            });
    }

    public override void InitWindowData()
    {
        base.InitWindowData();

        windowID = WindowID.WindowID_Train_Progress;
        windowData.windowType = UIWindowType.PopUp;
        windowData.showMode = UIWindowShowMode.NeedBack;
        windowData.colliderMode = UIWindowColliderMode.WithBg;
    }

    public override void ShowWindow()
    {
        base.ShowWindow();

        testCnt = 0;
        RegisterMessage(this, messageList);

        gou1.SetActive(false);
        gou2.SetActive(false);
        gou3.SetActive(false);

        recover.SetActive(false);

        // The prompt names the training through TrainingTypeNames, indexed by the type's int
        // value.
        GameUtility.FindDeepChild<UILabel>(gameObject, "Di/LabelBg/Label").text = "请抱起你的小恰比，对着它说'" + GameDefine.TrainingTypeNames[(int)type] + "'";

        int cmd = GetBleCmdByType(type);

        // The byte is formatted the same way for both prefixes. For example, cmd 2 becomes "02",
        // padded to 32 characters, 40 with the prefix.
        PlatformTools.StartSendBLECommand("55250203" + string.Format("{0:X2}", cmd).PadRight(32, '0'));
    }

    /// <summary>
    /// Maps HELLO to 1, SING to 0 and SLEEP to 2. Any other type falls through to 0, the same byte
    /// as SING.
    /// </summary>
    int GetBleCmdByType(InternalMsgManager.RecordType type)
    {
        int cmd = 0;
        switch (type)
        {
            case InternalMsgManager.RecordType.HELLO:
                cmd = 1;
                break;
            case InternalMsgManager.RecordType.SING:
                cmd = 0;
                break;
            case InternalMsgManager.RecordType.SLEEP:
                cmd = 2;
                break;
        }
        return cmd;
    }

    public override void HideWindow(System.Action action = null)
    {
        RemoveMessage(this, messageList);

        base.HideWindow(action);
    }

    public override void HideWindowDirectly()
    {
        RemoveMessage(this, messageList);

        base.HideWindowDirectly();
    }

    public override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        switch (message.Name)
        {
            case "RecordingTrainSucc":
                int curCount = (int)message.Body;
                UpdateProgress(curCount);
                break;
            default:

                break;
        }
    }

    void UpdateProgress(int cnt)
    {
        SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_RECORD_SUCC);

        // Counts here are 0-based: 0, 1, and 2 or more tick marks one to three. The success sound
        // plays for every message handled.
        if (cnt == 0)
        {
            gou1.SetActive(true);
        }
        else if (cnt == 1)
        {
            gou2.SetActive(true);
        }
        else if (cnt >= 2)
        {
            gou3.SetActive(true);

            // Unsubscribing first stops later successes from running the completion steps again.
            RemoveMessage(this, messageList);

            int cmd = GetBleCmdByType(type);

            PlatformTools.StartSendBLECommand("55250200" + string.Format("{0:X2}", cmd).PadRight(32, '0'));

            // The training's level value is recorded as finished before the save.
            GameData.curPlayer.finishedTrainings.Add(GameDefine.TrainingLevels[(int)type]);

            // Everything after the save runs in its callback: the reward sound and the word
            // effect, then, when the alpha tween ends, hiding the effect, sending the study event
            // and loading the main scene.
            GameData.Save(false, () =>
           {
               SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_GAIN_ITEM);
               //播放文字特效
               recover.gameObject.SetActive(true);
               //延迟动画播放完毕
               recover.GetComponentInChildren<TweenAlpha>().SetOnFinished(new EventDelegate(() =>
               {
                   recover.gameObject.SetActive(false);
                   PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_Study);
                   GameManager.Instance.LoadGameScene("MainScene", () =>
                   {
                       UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
                   });

               }));
               // Both tweens are reset before playing so the effect replays from its start each
               // time. The OnFinished handler is attached just above, so it is in place before the
               // alpha tween can end.
               recover.GetComponentInChildren<TweenScale>().ResetToBeginning();
               recover.GetComponentInChildren<TweenScale>().PlayForward();
               recover.GetComponentInChildren<TweenAlpha>().ResetToBeginning();
               recover.GetComponentInChildren<TweenAlpha>().PlayForward();
           });



        }
    }
    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow(winData);

        btnBack.transform.localPosition -= new Vector3(0, btnBack.transform.localPosition.y - (1280f / GameDefine.ratio * 0.5f + btnBack.GetComponent<UISprite>().height * 0.5f));
        if (!showInit)
        {
            OnStart += delegate
           {
               TweenPosition tween = btnBack.GetComponent<TweenPosition>();
               tween.from = btnBack.transform.localPosition;
               tween.to = tween.from + new Vector3(0, -117);
           };
            showInit = true;
        }

        if (winData.data != null)
        {
            // Here the data is the boxed type alone, not an array, as both UITrain_Info paths send
            // it.
            type = (InternalMsgManager.RecordType)(int)winData.data;
        }
    }
}
