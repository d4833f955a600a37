/*
 * Records the pet's name after setup. Showing the window opens the navigation bar with a cancel
 * action, fills in the pet's name and head icon, and sends the 552501 BLE command with argument 1.
 * A RecordingSucc message swaps to the success icon, sends the command with 0 and schedules
 * CreateData 1.5 seconds later. CreateData records the data, reloads it on a worker thread, then
 * back on the main thread hides the waiting window and, if the load is normal, loads the main
 * scene. Either hide path sends the 0 command and cancels a pending CreateData.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIVoice : UIBaseWindow, IView
{
    UILabel name;
    List<string> MessageList = new List<string>()
    {
        "RecordingSucc"
    };
    int iconId = 1;
    string petUid = string.Empty;
    int curCharType;
    /// <summary>
    /// Six per-type levels taken from the window data; ResetWindow replaces the array on each
    /// reset.
    /// </summary>
    int[] levelArray = new int[6];
    UITexture headIcon;//头部头像
    UILabel lblName;
    GameObject voiceSuc;
    GameObject voiceNormal;

    public override void ShowWindow()
    {
        base.ShowWindow();

        RegisterMessage(this, MessageList);

        // The navigation data is 2, a cancel action and the prompt text. Cancel sends the 0
        // command, sets curPlayer to null and opens the save window.
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData(new object[] { 2, (System.Action)(/*撤销数据*/ () =>
             {
                 // The command is "552501" plus two hex digits padded to 26 characters, 32
                 // characters in all. Only arguments 0 and 1 are sent from this class.
                 PlatformTools.StartSendBLECommand("552501" + string.Format("{0:X2}", 0).PadRight(26, '0'));
                 GameData.curPlayer = null;
                 UIManager.GetInstance().ShowWindow(WindowID.WindowID_Save, new ShowWindowData(null));

             }), "请呼叫你的小精灵的名字" }));

        // Requires GameData.curPlayer to be set before the window is shown.
        lblName.text = GameData.curPlayer.mPet.name;
        // iconId is 0 after a reset without data, so that case loads TX_0. Resources.Load returns
        // null when nothing has that path.
        headIcon.mainTexture = Resources.Load("Texture/HeadIcon/TX_" + iconId, typeof(Texture)) as Texture;

        voiceNormal.SetActive(true);
        voiceSuc.SetActive(false);
        PlatformTools.StartSendBLECommand("552501" + string.Format("{0:X2}", 1).PadRight(26, '0'));
    }

    void DelayTest()
    {
        GameData.curPlayer = null;
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Save, new ShowWindowData(null));
    }

    public override void OnMessage(IMessage message)
    {
        switch (message.Name)
        {
            case "RecordingSucc":
                voiceNormal.SetActive(false);
                voiceSuc.SetActive(true);
                PlatformTools.StartSendBLECommand("552501" + string.Format("{0:X2}", 0).PadRight(26, '0'));
                // Invoke by name requires CreateData to keep this name. The 1.5 s delay keeps the
                // success icon on screen, and CancelInvoke in either hide path drops the call if
                // the window closes first.
                Invoke("CreateData", 1.5f);
                break;
            default:

                break;
        }
    }

    public override void HideWindow(System.Action action = null)
    {
        RemoveMessage(this, MessageList);
        base.HideWindow(action);
        PlatformTools.StartSendBLECommand("552501" + string.Format("{0:X2}", 0).PadRight(26, '0'));
        CancelInvoke();
    }

    public override void HideWindowDirectly()
    {
        RemoveMessage(this, MessageList);
        base.HideWindowDirectly();
        PlatformTools.StartSendBLECommand("552501" + string.Format("{0:X2}", 0).PadRight(26, '0'));
        CancelInvoke();
    }

    public override void InitWindowData()
    {
        base.InitWindowData();

        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.windowType = UIWindowType.Normal;
        windowID = WindowID.WindowID_Voice;
        windowData.colliderMode = UIWindowColliderMode.WithBg;
    }

    public override void InitWindowOnAwake()
    {
        InitWindowData();
        base.InitWindowOnAwake();

        headIcon = GameUtility.FindDeepChild<UITexture>(gameObject, "fbg/BG1/BG2/headBg/Head");
        lblName = GameUtility.FindDeepChild<UILabel>(gameObject, "fbg/BG1/BG2/headBg/name/Label");
        voiceSuc = GameUtility.FindDeepChild(gameObject,"fbg/BG1/BG2/voiceIcon_suc").gameObject;
        voiceNormal = GameUtility.FindDeepChild(gameObject, "fbg/BG1/BG2/voiceIcon_normal").gameObject;
    }

    public void CreateData()
    {
        Debug.Log("CreateData");

        GameData.RecordData(delegate
            {

                // GameData.Load runs on a worker thread through Loom.RunAsync, and all UI and
                // scene calls are queued back to the main thread, where Unity objects must be
                // used.
                Loom.RunAsync(() =>
                {

                    GameData.Load();

                    Loom.QueueOnMainThread(() =>
                    {
                        UIManager.GetInstance().HideWindow(WindowID.WindowID_Waiting);
                        // Only Normal continues. Missing or broken data just logs, with the
                        // waiting window hidden and this window left open.
                        if (GameData.dataState == GameData.DataState.NotExist)
                        {
                            Debug.Log("存档数据丢失！");
                        }
                        else if (GameData.dataState == GameData.DataState.Broken)
                        {
                            Debug.Log("存档文件损坏！");
                        }
                        else if (GameData.dataState == GameData.DataState.Normal)
                        {
                            Debug.Log("存档读取成功！");
                            // The profile sign-in happens only when the loaded pet has a non-empty
                            // uid.
                            if (GameData.curPlayer.mPet.petUid != string.Empty)
                            {



                                Umeng.GA.ProfileSignIn(GameData.curPlayer.mPet.petUid);
                            }
                            GameManager.Instance.LoadGameScene("MainScene", () =>
                            {
                                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
                                // The offline energy check runs only after the main scene has
                                // loaded.
                                EnergyDecreaseUtility.instance.CheckOfflineTime();
                            });
                        }
                    });
                });
            });
    }

    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow(winData);

        // Fields return to defaults first, so a reset without data keeps no values from a previous
        // show.
        iconId = 0;
        petUid = string.Empty;
        curCharType = 0;
        levelArray = new int[6];

        if (winData != null)
        {
            // The expected layout is {int icon id, string uid, int char type, int[] levels}. Any
            // other layout throws on the casts.
            object[] data = (object[])winData.data;

            if (data != null)
            {
                iconId = (int)data[0];
                petUid = (string)data[1];
                curCharType = (int)data[2];
                levelArray = (int[])data[3];
            }
        }

    }

}
