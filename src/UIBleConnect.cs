/*
 * Runs the Bluetooth pairing screen that links a physical pet to the save data. ShowWindow clears
 * the received flags and starts both a BLE scan and the CheckForBle coroutine. ReceiveUid and
 * ReceiveCharInfo fill in the pet's uid, type and levels, and once both have arrived the coroutine
 * sends Connect. The Connect case either opens pet naming when there is no current player, or
 * checks the uid against the saved pet, then saves and loads the main scene. The other messages
 * only switch the connection icons and the tip text.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIBleConnect : UIBaseWindow, IView
{

    private GameObject bleConnectObj;

    private GameObject bleDisconnectObj;

    private UILabel tipLabel;

    private List<string> MessageList = new List<string>(new string[]
    {
        "Connecting",
        "Connect",
        "Disconnect",
        "NoPetFound",
        "SetBleOn",
        "TurnOnPet",
		"WrongPet",
        "ReceiveCharInfo",
        "ReceiveUid"
    });

    /// <summary>
    /// Both flags are cleared on every show and set by their message cases. CheckForBle waits for
    /// both.
    /// </summary>
    private bool isUidRceived = false;
    private bool isCharInfoReceived = false;

    private string wellevelUid = string.Empty;
    private int colorIcon = 1;
    private int charType = 0;
    /// <summary>
    /// Replaced by ReceiveCharInfo. The Connect case reads its first six entries, so a shorter
    /// array would throw.
    /// </summary>
    private int[] levelArray = new int[6];

    public override void InitWindowOnAwake()
    {
        base.InitWindowOnAwake();
        InitWindowData();
        bleConnectObj = GameUtility.FindDeepChild(gameObject, "BleIcon_connect").gameObject;
        bleDisconnectObj = GameUtility.FindDeepChild(gameObject, "BleIcon_disconnect").gameObject;

        tipLabel = GameUtility.FindDeepChild<UILabel>(gameObject, "TipLabel");
    }

    public override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        switch (message.Name)
        {
            case "Connect":
                tipLabel.text = "连接成功";
                bleConnectObj.SetActive(true);
                bleDisconnectObj.SetActive(false);
                // With no current player, the pet data goes to the naming window instead of being
                // saved here.
                if (GameData.curPlayer == null)
                {
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_NamePet, new ShowWindowData(new object[]
                    {
                        GameData.headIconId,
                        wellevelUid,
                        charType,
                        levelArray
                    }));
                }
                else
                {
                    Debug.Log("petUid is" + GameData.curPlayer.mPet.petUid);
                    Debug.Log("wellevelId is " + wellevelUid);
                    // An empty saved uid accepts any pet. A non-empty one must match the received
                    // uid, or WrongPet is sent and nothing is saved.
                    if (GameData.curPlayer.mPet.petUid != string.Empty)
                    {
                        if (GameData.curPlayer.mPet.petUid != wellevelUid)
                        {
                            Facade.Instance.SendMessageCommand("WrongPet");
                        }
                        else
                        {
                            // Icon, uid and type are rewritten even when the uid already matches,
                            // and then the six levels are copied slot by slot.
                            GameData.curPlayer.mPet.iconID = GameData.headIconId;
                            GameData.curPlayer.mPet.petUid = wellevelUid;
                            GameData.curPlayer.mPet.charType = charType;

                            for (int i = 0; i < 6; i++)
                            {
                                GameData.curPlayer.mPet.ChangeLv(i, levelArray[i]);
                            }

                            // The analytics sign-in, the connected flag and the scene load all
                            // wait for the save callback.
                            GameData.Save(false, () =>
                            {
                                Umeng.GA.ProfileSignIn(GameData.curPlayer.mPet.petUid);
                                GameData.isPetConnect = true;
                                GameManager.Instance.LoadGameScene("MainScene", () =>
                                {
                                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData());
                                });
                            });
                        }
                    }
                    else
                    {
                        GameData.curPlayer.mPet.iconID = GameData.headIconId;
                        GameData.curPlayer.mPet.petUid = wellevelUid;
                        GameData.curPlayer.mPet.charType = charType;

                        for (int i = 0; i < 6; i++)
                        {
                            GameData.curPlayer.mPet.ChangeLv(i, levelArray[i]);
                        }

                        Debug.Log("BLECONNECT SAVE");
                        GameData.Save(false, () =>
                        {
                            Umeng.GA.ProfileSignIn(GameData.curPlayer.mPet.petUid);
                            GameData.isPetConnect = true;
                            Debug.Log("Save callback");
                            GameManager.Instance.LoadGameScene("MainScene", () =>
                            {
                                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
                            });
                        });
                    }

                }

                break;
            case "Disconnect":
                bleConnectObj.SetActive(false);
                bleDisconnectObj.SetActive(true);
                tipLabel.text = "连接失败,请检查你的蓝牙功能有没有开启";
                // The timed analytics event and the sign-off run only once per connection, because
                // the flag is cleared here and set only after a successful save.
                if (GameData.isPetConnect)
                {
                    Umeng.Analytics.EventEnd("collet_elfin_time");
                    Umeng.GA.ProfileSignOff();
                    GameData.isPetConnect = false;
                }
                break;
            case "Connecting":
                tipLabel.text = "正在连接";
                break;
            case "SetBleOn":
                tipLabel.text = "请打开你设备的蓝牙";
                break;
            case "TurnOnPet":
                tipLabel.text = "请打开宠物电源";
                break;
            case "NoPetFound":
                tipLabel.text = "没有发现宠物";
                break;
            case "ReceiveUid":
                // The body is {string uid, int colour icon}. After storing them, a fixed BLE
                // command string is sent to the device.
                System.Object[] body = (System.Object[])message.Body;
                wellevelUid = (string)body[0];
                colorIcon = (int)body[1];
                isUidRceived = true;

                PlatformTools.StartSendBLECommand("55020000000000000000000000000000");
                break;
            case "ReceiveCharInfo":
                // The body is {int character type, int[] levels}.
                System.Object[] charInfo = (System.Object[])message.Body;
                charType = (int)charInfo[0];
                levelArray = (int[])charInfo[1];
                isCharInfoReceived = true;
                break;
            case "WrongPet":
                tipLabel.text = "请连接与存档相对应的宠物";
                break;
        }
    }

    /// <summary>
    /// Polls once per frame until both the uid and the character info have arrived, then posts
    /// Connect, which this window handles itself.
    /// </summary>
    System.Collections.IEnumerator CheckForBle()
    {
        while (!(isCharInfoReceived && isUidRceived))
        {
            yield return null;
        }
        Facade.Instance.SendMessageCommand("Connect");
    }

    public override void InitWindowData()
    {
        base.InitWindowData();

        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.windowType = UIWindowType.Normal;
        windowID = WindowID.WindowID_BleConnect;
        windowData.colliderMode = UIWindowColliderMode.WithBg;
    }

    public override void ShowWindow()
    {
        base.ShowWindow();
        RegisterMessage(this, MessageList);
        // Shows navigation mode 2 with a title. Its back action drops the current player, opens
        // the Save window, stops scanning and disconnects.
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData(new object[]
        {
        2,
        (System.Action)(() =>
        {
            GameData.curPlayer = null;
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Save, new ShowWindowData());
            PlatformTools.StopBLEScan();
            PlatformTools.DisconnectBle();
        }),
        "蓝牙连接"
        }));

        isUidRceived = false;
        isCharInfoReceived = false;

        bleDisconnectObj.SetActive(true);
        bleConnectObj.SetActive(false);
        // TurnOnPet is posted as a message, so this window's own handler sets the first tip.
        Facade.Instance.SendMessageCommand("TurnOnPet");
        // Stopping by name before starting keeps a single CheckForBle running when the window is
        // shown again. The string form works because the coroutine is also started by name.
        StopCoroutine("CheckForBle");
        StartCoroutine("CheckForBle");
        PlatformTools.StartBLEScan();
        InternalMsgManager.instance.CheckConnectDelay();
    }

    public override void HideWindow(System.Action action = null)
    {
        // Listeners are removed before the base hide in both hide paths.
        RemoveMessage(this, MessageList);
        base.HideWindow(action);
    }

    public override void HideWindowDirectly()
    {
        RemoveMessage(this, MessageList);
        base.HideWindowDirectly();
    }
}
