/*
 * Shows one training's details and starts it. ResetWindow reads the type and state passed from a
 * list entry, and ShowWindow resets the buttons and shows the pet's level. The start button opens
 * the progress window directly for state 0. For state 1 it first runs a two-step confirm dialog,
 * which reuses one box and rewires its left, right and close buttons at each step. A
 * RecordingTrainSucc path ticks three radio marks and, at the third count, records the training as
 * finished, saves and reloads the main scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UITrain_Info : UIBaseWindow
{
    /// <summary>
    /// Mirrors TrainItem: 0 means unlocked and 1 means finished. Any other value makes the start
    /// button do nothing.
    /// </summary>
    int state = 0;
    GameObject btnBack;
    GameObject btnStart;
    GameObject btnRight;
    GameObject btnLeft;
    GameObject confirmBox;
    GameObject btnClose;
    GameObject radioBtnContent;
    GameObject gou1;
    GameObject gou2;
    GameObject gou3;
    /// <summary>
    /// The window data overwrites this on every reset that carries data.
    /// </summary>
    InternalMsgManager.RecordType type = InternalMsgManager.RecordType.SLEEP;
    /// <summary>
    /// Both listen helpers register and remove exactly this list.
    /// </summary>
    List<string> messageList = new List<string>();
    UILabel boxText;
    UILabel level;
    GameObject micObj;
    bool showInit = false;

    public override void InitWindowOnAwake()
    {
        base.InitWindowOnAwake();

        InitWindowData();
        btnBack = GameUtility.FindDeepChild(gameObject, "BtnBack").gameObject;
        confirmBox = GameUtility.FindDeepChild(gameObject, "ConfirmBox").gameObject;
        btnLeft = GameUtility.FindDeepChild(gameObject, "ConfirmBox/content/btnLeft").gameObject;
        btnRight = GameUtility.FindDeepChild(gameObject, "ConfirmBox/content/btnRight").gameObject;
        btnClose = GameUtility.FindDeepChild(gameObject, "ConfirmBox/content/btnClose").gameObject;
        boxText = GameUtility.FindDeepChild<UILabel>(gameObject, "ConfirmBox/content/Label");
        btnStart = GameUtility.FindDeepChild(gameObject, "BtnStart").gameObject;
        radioBtnContent = GameUtility.FindDeepChild(gameObject, "Content").gameObject;
        gou1 = GameUtility.FindDeepChild(gameObject, "Content/radio1/gou").gameObject;
        gou2 = GameUtility.FindDeepChild(gameObject, "Content/radio2/gou").gameObject;
        gou3 = GameUtility.FindDeepChild(gameObject, "Content/radio3/gou").gameObject;
        micObj = GameUtility.FindDeepChild(gameObject, "BgContent/MicObj").gameObject;
        level = GameUtility.FindDeepChild<UILabel>(gameObject, "BgContent/LevelBg/Label");

        UIEventListener.Get(btnBack).onClick =
            ((go) =>
            {
                UIManager.GetInstance().ReturnWindow();
            });
        UIEventListener.Get(btnStart).onClick = OnStartClick;
    }

    void OnStartClick(GameObject o)
    {
        // For an unlocked training, the type alone is passed as data, which
        // UITrain_Progress.ResetWindow casts back through int.
        if (state == 0)
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Train_Progress, new ShowWindowData(type));
        }
        else if (state == 1)
        {
            // The first question puts No on the left and Yes on the right. Handlers are reassigned
            // on every click because ConfirmAgain swaps them.
            boxText.text = "训练已完成是否还要继续训练?";
            confirmBox.gameObject.SetActive(true);
            btnLeft.GetComponentInChildren<UILabel>().text = "否";
            btnRight.GetComponentInChildren<UILabel>().text = "是";
            UIEventListener.Get(btnLeft).onClick = OnConfirmCancel;
            UIEventListener.Get(btnClose).onClick = OnConfirmCancel;
            UIEventListener.Get(btnRight).onClick = OnConfirmAgain;

            FadeInOutUtility.FadeIn(confirmBox);
        }
    }

    //开始监听
    void StartTrainListen()
    {
        RegisterMessage(this, messageList);
        // All three marks are cleared when the radio block appears, so messages tick them from
        // empty.
        radioBtnContent.SetActive(true);
        gou1.SetActive(false);
        gou2.SetActive(false);
        gou3.SetActive(false);
    }

    //停止监听
    void StopTrainListen()
    {
        RemoveMessage(this, messageList);
        radioBtnContent.SetActive(false);
    }

    void OnConfirmCancel(GameObject go)
    {
        // The box is deactivated only in the fade-out callback, so the fade stays visible.
        FadeInOutUtility.FadeOut(confirmBox, delegate
        {
            confirmBox.SetActive(false);
        });
    }

    void OnConfirmAgain(GameObject go)
    {
        FadeInOutUtility.FadeOut(confirmBox, delegate
           {
               // The second question starts only after the first box has faded out. The
               // coroutine's one-frame yield lets this callback return before the same box is
               // refilled and faded in again.
               StartCoroutine(ConfirmAgain());
           });
    }

    IEnumerator ConfirmAgain()
    {
        yield return null;

        boxText.text = "开始新训练会清空之前的训练内容，是否继续?";
        // The second question swaps sides, with No on the right and Yes on the left, so both
        // labels and both handlers are rewritten. btnClose keeps OnConfirmCancel from the first
        // step.
        btnRight.GetComponentInChildren<UILabel>().text = "否";
        btnLeft.GetComponentInChildren<UILabel>().text = "是";
        UIEventListener.Get(btnRight).onClick = OnConfirmCancel;
        UIEventListener.Get(btnLeft).onClick = (o) =>
        {
            FadeInOutUtility.FadeOut(confirmBox, delegate
                 {
                     // Yes fades the box and then opens the progress window, starting the training
                     // over.
                     UIManager.GetInstance().ShowWindow(WindowID.WindowID_Train_Progress, new ShowWindowData(type));
                 });
        };
        FadeInOutUtility.FadeIn(confirmBox);
    }



    public override void InitWindowData()
    {
        base.InitWindowData();

        windowID = WindowID.WindowID_Train_Info;
        windowData.windowType = UIWindowType.Normal;
        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.colliderMode = UIWindowColliderMode.WithBg;
    }

    public override void ShowWindow()
    {
        base.ShowWindow();


        btnStart.SetActive(true);

        confirmBox.SetActive(false);
        radioBtnContent.SetActive(false);

        // The microphone graphic is shown only for the SING training.
        micObj.SetActive(type == InternalMsgManager.RecordType.SING ? true : false);

        // The level shown uses the pet's current charType, whereas TrainItem passes -1.
        level.text = "LV:" + GameData.curPlayer.mPet.GetLvByType(GameData.curPlayer.mPet.charType);
    }

    public override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        switch (message.Name)
        {
            case "RecordingTrainSucc":
                // The message body is unboxed as int, so a body of any other type throws.
                int curCount = (int)message.Body;
                UpdateProgress(curCount);
                break;
            default:

                break;
        }
    }

    void UpdateProgress(int cnt)
    {
        // Counts here run 1 to 3. 1 and 2 tick the first two marks; 3 or more ticks the third and
        // may complete the training. Zero or negative counts change nothing.
        if (cnt == 1)
        {
            gou1.SetActive(true);
        }
        else if (cnt == 2)
        {
            gou2.SetActive(true);
        }
        else if (cnt >= 3)
        {
            gou3.SetActive(true);

            // The Contains check keeps the finished list free of duplicates, and the save and
            // scene reload happen only the first time.
            if (!GameData.curPlayer.finishedTrainings.Contains(GameDefine.TrainingLevels[(int)type]))
            {
                GameData.curPlayer.finishedTrainings.Add(GameDefine.TrainingLevels[(int)type]);

                // The main scene loads only from the save callback, so the record is written
                // before the main window opens.
                GameData.Save(false, () =>
               {
                   GameManager.Instance.LoadGameScene("MainScene", () =>
                  {
                      UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
                  });
               });
            }
        }
    }

    public override void HideWindow(System.Action action = null)
    {
        // Both hide paths unsubscribe before the base hide, so no training messages reach a hidden
        // window.
        StopTrainListen();
        base.HideWindow(action);
    }

    public override void HideWindowDirectly()
    {
        StopTrainListen();
        base.HideWindowDirectly();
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

        // The data is expected to be object[] {type, state}. The type slot is unboxed as int and
        // then cast to the enum, matching how TrainItem sends it.
        if (winData.data != null)
        {
            object[] data = (object[])winData.data;

            type = (InternalMsgManager.RecordType)(int)data[0];
            state = (int)data[1];
        }
    }
}
