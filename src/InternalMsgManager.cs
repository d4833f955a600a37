/*
 * Links the app to the pet device over Bluetooth. GetBleStatus takes status strings, tracks
 * adapter power and connection state, and starts scans; hex packets that begin with "nfcstatus" go
 * on to DoBleCmdRec. DoBleCmdRec reads each packet's type from its second byte and turns the reply
 * into field updates, Facade commands or message boxes. Events sent through
 * PlatformTools.WellevelEventSend are recorded in evtType, so a later type "01" reply is matched
 * against the last event sent. For events in waitPetDoneEvtList, timeout or busy replies start the
 * ContinueSenBleCmd resend loop. The first instance to wake is kept across scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class InternalMsgManager : MonoBehaviour
{
    /// <summary>
    /// GetBleStatus compares these integer values after the "blestatus" prefix. PoweredOff is 4, so
    /// its string is "blestatus4", and PoweredOn gives "blestatus5". The values follow
    /// CoreBluetooth's CBCentralManagerState order.
    /// </summary>
    public enum BleStatus
    {
        CBCentralManagerStateUnkown = 0,
        CBCentralManagerStateResetting,
        CBCentralManagerStateUnsupported,
        CBCentralManagerStateUnauthorized,
        CBCentralManagerStatePoweredOff,
        CBCentralManagerStatePoweredOn,
    }

    public enum BleConnectState
    {
        NONE = 0,
        CONNECTED,
        DISCONNECTED,
    }

    public enum OTAStatus
    {
        NONE = 0,
        FW_DATA,
        FW_CRC,
    }

    public enum RecordType
    {
        HELLO = 0,
        SING,
        SLEEP,
        KEEP,
    }

    /// <summary>
    /// WellevelEventSend sends each value as one byte, so values must stay below 256 to keep the
    /// command layout.
    /// </summary>
    public enum _WellevelEvent
    {
        Evt_Head = 1,
        Evt_Body = 2,
        Evt_Hand = 3,
        Evt_Mouth = 4,
        Evt_Tail = 5,
        Evt_Shake = 6,
        Evt_Invert = 7,
        Evt_Roll = 8,
        Evt_Talk = 9,
        Evt_Music = 10,
        Evt_Along = 11,
        Evt_FeedLike = 12,
        Evt_FeedBest = 13,
        Evt_FeedNormal = 14,
        Evt_FeedUnLike = 15,
        Evt_FeedDisgust = 16,
        Evt_TreatNormal = 17,
        Evt_TreatBest = 18,
        Evt_TreatGood = 19,
        Evt_ShowerDisgust = 20,
        Evt_ShowerUnLike = 21,
        Evt_ShowerNormal = 22,
        Evt_ShowerLike = 23,
        Evt_ShowerBest = 24,
        Evt_GoPiPi = 25,
        Evt_GetToy = 26,
        Evt_Brood = 27,
        Evt_Wakeup = 40,
        Evt_Idle = 41,
        Evt_Sleep = 42,
        Evt_Change = 43,
        Evt_ChangeEnd = 44,
        Evt_EndShake = 45,
        Evt_Maze = 46,
        Evt_Study = 47,
        Evt_Kek = 48,
        Evt_Happy = 49,
        Evt_VeryHappy = 50,
        Evt_Sad = 51,
        Evt_VerySad = 52,
        Evt_Feed = 53,
        Evt_Sick = 54,
        Evt_TreatWorst = 55,
        Evt_TreatBad = 56,
        Evt_ShowerShoot = 57,
        Evt_AssGas = 58,
        Evt_Pat = 59,
        Evt_PiPiLike = 60,
        Evt_PiPiFavor = 61,
        Evt_BubbleShoot = 71,
        Evt_CureShoot = 72,
    }

    /// <summary>
    /// Values are the sensor byte at characters 6–7 of a type "22" packet; UpdateSensorState reacts
    /// only to TOUCH_BODY.
    /// </summary>
    public enum _SensorType
    {
        ACCMETER = 0x01,		//重力感应
		TOUCH_HEAD = 0x02,          //触摸屏-头部
		TOUCH_BODY = 0x03,          //触摸屏-身体
		TOUCH_RHAND = 0x04,         //触摸屏-右手
		TOUCH_LHAND = 0x05,         //触摸屏-左手
		VOICE = 0x06,            //声音传感器-音频数据
		MOUTH = 0x07,            //嘴部传感器
		TAIL = 0x08,             //尾巴传感器
	}

    /// <summary>
    /// Static, so it outlives scene reloads: only the first InternalMsgManager to wake sets it and
    /// claims instance and DontDestroyOnLoad.
    /// </summary>
    private static bool isFirstTime;

    public static InternalMsgManager instance = null;

    private string _account = string.Empty;
    private string _nickname = string.Empty;
    private string _figureurl = string.Empty;

    public UILabel msg;

    /// <summary>
    /// Last event sent by WellevelEventSend. Type "01" replies and the resends in ContinueSenBleCmd
    /// both use it, so a new send changes what a pending retry resends.
    /// </summary>
    public _WellevelEvent evtType;

    [HideInInspector]
    public bool IsFoodEatFinish;

    /// <summary>
    /// Events whose timeout (01) or busy (02) result starts the resend loop; for any other event
    /// those results are ignored.
    /// </summary>
    private List<_WellevelEvent> waitPetDoneEvtList = new List<_WellevelEvent>()
    {
        _WellevelEvent.Evt_FeedLike,
        _WellevelEvent.Evt_FeedBest,
        _WellevelEvent.Evt_FeedNormal,
        _WellevelEvent.Evt_FeedUnLike,
        _WellevelEvent.Evt_FeedDisgust,
        _WellevelEvent.Evt_TreatNormal,
        _WellevelEvent.Evt_TreatGood,
        _WellevelEvent.Evt_TreatBad,
        _WellevelEvent.Evt_TreatBest,
        _WellevelEvent.Evt_TreatWorst,
        _WellevelEvent.Evt_ShowerBest,
        _WellevelEvent.Evt_ShowerDisgust,
        _WellevelEvent.Evt_ShowerLike,
        _WellevelEvent.Evt_ShowerNormal,
        _WellevelEvent.Evt_ShowerUnLike,
        _WellevelEvent.Evt_PiPiFavor,
        _WellevelEvent.Evt_PiPiLike,
        _WellevelEvent.Evt_AssGas,
        _WellevelEvent.Evt_Feed,
        _WellevelEvent.Evt_Sick,

    };

    [HideInInspector]
    public OTAStatus ota_status = OTAStatus.NONE;
    [HideInInspector]
    public BleStatus bleCurrentStatus = BleStatus.CBCentralManagerStatePoweredOff;
    [HideInInspector]
    public BleConnectState ble_connect_state = BleConnectState.DISCONNECTED;

    private string tempMess = string.Empty;
    private int ret = 1;
    /// <summary>
    /// Counts resend passes in ContinueSenBleCmd; set to 0 when a retry run starts and when one
    /// ends.
    /// </summary>
    private float callbackTime;
    /// <summary>
    /// True while a resend loop is active; it stops a second loop from starting and is cleared by a
    /// success reply.
    /// </summary>
    private bool isWaitingForBack;

    public bool otaBreak;
    public int mLastBreakPos;
    public bool waitForConfirm;
    public bool isLastPkg;
    public bool otaSendSucc;
    public bool bleInitSucc;
    public bool isDizuoReady;
    void Awake()
    {
        // Later copies, such as ones loaded again with their scene, skip both steps, so instance
        // keeps pointing at the first object.
        if (!isFirstTime)
        {
            isFirstTime = true;
            DontDestroyOnLoad(this.gameObject);

            instance = this;
        }
    }

    void GetBleStatus(string status)
    {
        // Packets are "nfcstatus" followed by hex text. Characters 9–40 are sliced only to decide
        // logging: packets whose type byte is "37" are not logged, while every other status is.
        // Substring throws if fewer than 32 characters follow the prefix.
        if (status.StartsWith("nfcstatus"))
        {
            tempMess = string.Empty;
            tempMess = status.Substring(9, 32);

            if (tempMess.Substring(2,2) != "37")
            {
                Debug.Log("blestatus" + status);
            }
        }
        else
        {
            Debug.Log("blestatus" + status);
        }

        // "true" is ignored until ConfigData reports its config read, which leaves the connection
        // state unchanged.
        if (status == "true")
        {
            if (!ConfigData.instance.isConfReadOK)
            {
                return;
            }

            ble_connect_state = BleConnectState.CONNECTED;

            // Loom queues the first command back onto the main thread 1.5 s after the connection
            // is marked.
            Loom.RunAsync(() =>
            {
                Loom.QueueOnMainThread(() =>
                {
                    PlatformTools.StartSendBLECommand("55040000000000000000000000000000");
                }, 1.5f);
            });
            Debug.Log("true  comp");
        }
        else if (status == "false")
        {
            //进入连接小鸭状态 但又不成功
            if (ble_connect_state == BleConnectState.CONNECTED)
            {
                // A "false" only acts after a connection was marked. The state is reset inside the
                // StartScene load callback, which also stops AR if it was initialised, drops the
                // current player, clears UI and sound, and shows the save window.
                GameManager.Instance.LoadGameScene("StartScene", () =>
                {
                    ble_connect_state = BleConnectState.DISCONNECTED;
                    bleInitSucc = false;
                    if (ARManager.instance.isInit)
                    {
                        ARManager.instance.StopDeviceCamera();
                        ARManager.instance.StopTrack();
                    }
                    GameData.curPlayer = null;
                    UIManager.GetInstance().CleanUp();
                    SoundManager.instance.StopAllSound();
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_Save);
                    Facade.Instance.SendMessageCommand("Disconnect");
                }, false, false);
            }
        }
        else if (status == ("blestatus" + (int)BleStatus.CBCentralManagerStatePoweredOff))
        {
            // Matches "blestatus4" (PoweredOff as an int).
            bleCurrentStatus = BleStatus.CBCentralManagerStatePoweredOff;
        }
        else if (status == ("blestatus" + (int)BleStatus.CBCentralManagerStatePoweredOn))
        {
            // On "blestatus5", announce connecting, start scanning, and arm the 12 s no-pet check.
            bleCurrentStatus = BleStatus.CBCentralManagerStatePoweredOn;
            Facade.Instance.SendMessageCommand("Connecting");

            PlatformTools.StartBLEScan();

            CheckConnectDelay();
        }
        else if (status.StartsWith("nfcstatus"))
        {
            string tempMess = string.Empty;
            // Passes the 40 hex characters after the 9-character prefix to DoBleCmdRec; a shorter
            // payload makes Substring throw.
            tempMess = status.Substring(9, 40);
            DoBleCmdRec(tempMess);
        }
        else if(status == "initBleOn")
        {
            // "initBleOn" does the same as PoweredOn, but sends "TurnOnPet" instead of
            // "Connecting".
            bleCurrentStatus = BleStatus.CBCentralManagerStatePoweredOn;
            Facade.Instance.SendMessageCommand("TurnOnPet");

            PlatformTools.StartBLEScan();

            CheckConnectDelay();
        }
        else if(status == "initBleOff")
        {
            bleCurrentStatus = BleStatus.CBCentralManagerStatePoweredOff;
            Facade.Instance.SendMessageCommand("SetBleOn");
        }
    }

    /// <summary>
    /// Resends evtType once a second while waiting. callbackTime goes 1 to 4 with a send each time,
    /// and the fifth pass exceeds 4 and breaks, so there are at most four resends. A success reply
    /// stops the coroutine by name before the tail runs; otherwise the tail logs a timeout and
    /// reloads MainScene with the main window.
    /// </summary>
    IEnumerator ContinueSenBleCmd()
    {
        while (ret != 0 && isWaitingForBack == true)
        {
            callbackTime++;
            if (callbackTime > 4)
            {
                break;
            }

            PlatformTools.WellevelEventSend(evtType);
            yield return new WaitForSeconds(1f);
        }
        callbackTime = 0;
        isWaitingForBack = false;
        Debug.Log("执行动作超时");

        GameManager.Instance.LoadGameScene("MainScene", () =>
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData());
        }, false, true);
    }

    void DoContinuSenBleCmd()
    {

    }

    /// <summary>
    /// The message is hex text with two characters per byte: characters 2–3 hold the type and
    /// payload fields start at character 6. Each HexNumber parse throws FormatException on non-hex
    /// characters. Unknown types and "08" do nothing.
    /// </summary>
    public void DoBleCmdRec(string message)
    {
        string type = message.Substring(2, 2);
        switch (type)
        {
            //55 01 01 00 00 00 00 00 00 00 00 00 00 00 00 00
            //表示结果 00 执行成功 01 执行超时 02 当前小鸭正在忙碌中
            case "01":
                // Following the packet in the comment above, characters 6–7 are "00", so result is
                // 0.
                int result = int.Parse(message.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
                if (result == 0)
                {
                    isWaitingForBack = false;
                    // StopCoroutine by string only finds coroutines started by string, which is
                    // why both StartCoroutine calls below use the name.
                    base.StopCoroutine ("ContinueSenBleCmd");
                    // Only Evt_Feed and Evt_AssGas have follow-up on success. For Evt_AssGas, the
                    // Toilet drops only if a "cesuo" object exists in the scene.
                    switch (evtType)
                    {
                        case _WellevelEvent.Evt_Feed:
                            IsFoodEatFinish = true;
                            break;
                        case _WellevelEvent.Evt_AssGas:
                            if(GameObject.Find("cesuo") != null)
                            {
                                GameObject.Find("cesuo").GetComponent<Toilet>().DropShit();
                            }
                            break;
                        default:
                            break;
                    }
                }
                else if (result == 1 )
                {
                    if (waitPetDoneEvtList.Contains(evtType))
                    {
                        // Starts the resend loop only if none is running, so repeated timeout
                        // replies don't reset callbackTime or the retry count.
                        if(!isWaitingForBack)
                        {
                            isWaitingForBack = true;
                            callbackTime = 0;
                            base.StopCoroutine("ContinueSenBleCmd");
                            base.StartCoroutine("ContinueSenBleCmd");
                        }
                        Debug.Log("excute timeout");
                    }
                }
                else if (result == 2)
                {
                    if (waitPetDoneEvtList.Contains(evtType))
                    {
                        // A busy reply is handled the same way as a timeout.
                        if (!isWaitingForBack)
                        {
                            isWaitingForBack = true;
                            callbackTime = 0;
                            base.StopCoroutine("ContinueSenBleCmd");
                            base.StartCoroutine("ContinueSenBleCmd");
                        }
                        Debug.Log("Pet is busing now");
                    }
                }
                break;
            case "02":
                // Character id is at characters 8–9; characters 10–21 then give six one-byte
                // values, in order.
                int charId = int.Parse(message.Substring(8, 2), System.Globalization.NumberStyles.HexNumber);
                int[] arr = new int[6];
                for (int i = 0; i < 6; i++)
                {
                    string tempS = message.Substring(10 + i * 2, 2);
                    arr[i] = int.Parse(tempS, System.Globalization.NumberStyles.HexNumber);
                }

                Facade.Instance.SendMessageCommand("ReceiveCharInfo", new object[] { charId, arr });
                break;
            case "04":
                // The UID is kept as eight hex characters (characters 6–13) rather than parsed;
                // the character id follows at 14–15.
                string uid = message.Substring(6, 8);
                int uidCharId = int.Parse (message.Substring (14, 2), System.Globalization.NumberStyles.HexNumber);
                Facade.Instance.SendMessageCommand("ReceiveUid", new object[] { uid, uidCharId });
                break;
            case "05":
                // Ignored while no player is loaded. charType is stored before ChangeLv, so both
                // use the new type.
                if(GameData.curPlayer != null)
                {
                    int charType = int.Parse(message.Substring(8, 2), System.Globalization.NumberStyles.HexNumber);
                    int charLevel = int.Parse(message.Substring(10, 2), System.Globalization.NumberStyles.HexNumber);
                    GameData.curPlayer.mPet.charType = charType;
                    GameData.curPlayer.mPet.ChangeLv(charType, charLevel);
                    Facade.Instance.SendMessageCommand("PetCharLevelUp");
                }
                break;
            case "06":
                if (GameData.curPlayer != null)
                {
                    int level = int.Parse(message.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
                    // A level-only update keeps the pet's current charType.
                    GameData.curPlayer.mPet.ChangeLv(GameData.curPlayer.mPet.charType, level);
                    Facade.Instance.SendMessageCommand("PetCharLevelUp");
                }
                break;
            case "08":
                break;
            case "09":
                // Eight hex digits are parsed into an int, so values from 80000000 upward come out
                // negative; for example, FFFFFFFF gives -1.
                int ver = int.Parse (message.Substring (6, 8), System.Globalization.NumberStyles.HexNumber);
                Facade.Instance.SendMessageCommand("version", ver);
                break;
            case "30":
                bleInitSucc = true;

                break;
            case "31":
                // Zero only clears waitForConfirm. A non-zero position also stores it in
                // mLastBreakPos, sets otaBreak and returns ota_status to FW_DATA.
                int bkPos = int.Parse (message.Substring (6, 8), System.Globalization.NumberStyles.HexNumber);
                if(bkPos == 0)
                {
                    waitForConfirm = false;
                }
                else
                {
                    waitForConfirm = false;
                    mLastBreakPos = bkPos;
                    otaBreak = true;
                    ota_status = OTAStatus.FW_DATA;
                }
                break;
            case "32":
                int status = int.Parse (message.Substring (6, 2), System.Globalization.NumberStyles.HexNumber);
                // Status 0 ends the update and sends "StopOta". Codes 1, 2, 3 and any other value
                // each open a message box whose OK button only closes it, leaving ota_status
                // unchanged.
                if(status == 0)
                {
                    otaSendSucc = true;
                    ota_status = OTAStatus.NONE;

                    Facade.Instance.SendMessageCommand ("StopOta");
                }
                else if(status == 1)
                {
                    UIManager.GetInstance().ShowMessageBox("长度错误", "OK", (a) =>
                    {
                        UIManager.GetInstance().CloseMessageBox(null);
                    }, Vector3.zero, NGUIText.Alignment.Center);

                }
                else if(status == 2)
                {
                    UIManager.GetInstance().ShowMessageBox("CRC32校验错误", "OK", (a) =>
                    {
                        UIManager.GetInstance().CloseMessageBox(null);
                    }, Vector3.zero, NGUIText.Alignment.Center);
                }
                else if(status == 3)
                {
                    UIManager.GetInstance().ShowMessageBox("写入错误", "OK", (a) =>
                    {
                        UIManager.GetInstance().CloseMessageBox(null);
                    }, Vector3.zero, NGUIText.Alignment.Center);
                }
                else
                {
                    UIManager.GetInstance().ShowMessageBox("其他错误", "OK", (a) =>
                    {
                        UIManager.GetInstance().CloseMessageBox(null);
                    }, Vector3.zero, NGUIText.Alignment.Center);
                }
                break;
            case "22"://触发感应
                // Sensor byte at characters 6–7, then two parameter bytes. A byte outside
                // _SensorType still casts, and UpdateSensorState then ignores it.
                _SensorType sensorType = (_SensorType)(int.Parse(message.Substring(6, 2), System.Globalization.NumberStyles.HexNumber));
                int param1 = int.Parse(message.Substring(8, 2), System.Globalization.NumberStyles.HexNumber);
                int param2 = int.Parse(message.Substring(10, 2), System.Globalization.NumberStyles.HexNumber);
                UpdateSensorState(sensorType, param1, param2);
                break;
            case "25":
                int recordResult = int.Parse(message.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
                int recordId = int.Parse(message.Substring(8, 2), System.Globalization.NumberStyles.HexNumber);

                // Result 0 does nothing; result 1 needs id ≥ 1 and result 2 needs id ≥ 0; anything
                // else is ignored.
                if(recordResult == 0)
                {

                }
                else if (recordResult == 1 && recordId >= 1)
                {
                    UIManager.GetInstance().ShowMessageBox("取名成功", 2);

					Facade.Instance.SendMessageCommand("RecordingSucc");
                }
				else if (recordResult == 2 && recordId >= 0) 
				{
					Facade.Instance.SendMessageCommand("RecordingTrainSucc", recordId);
				}
                break;
            case "37":
                int dizuo = int.Parse(message.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
                // 0 sets isDizuoReady and sends "DizuoReady"; 1 clears it and sends "DizuoFail";
                // any other value changes nothing.
                if(dizuo == 0)
                {
                    isDizuoReady = true;
                    Facade.Instance.SendMessageCommand("DizuoReady");
                }
                else if(dizuo == 1)
                {
                    isDizuoReady = false;
                    Facade.Instance.SendMessageCommand("DizuoFail");
                }
                break;
            default:
                break;
        }
    }

    void UpdateSensorState(_SensorType type, int param1, int param2)
    {
        // param1 1 sends "TouchBody" and 0 sends "TouchBodyLeave". Other param1 values, param2 and
        // other sensor types are ignored.
        switch (type)
        {
            case _SensorType.TOUCH_BODY:
                if(param1 == 1)
                {
                    Debug.Log("Body Touch");
                    Facade.Instance.SendMessageCommand("TouchBody");
                }
                else if(param1 == 0)
                {
                    Debug.Log("Body leave");
                    Facade.Instance.SendMessageCommand("TouchBodyLeave");
                }
                break;
        }
    }

    public void CheckSlaveConnect()
    {
        
    }

    public void DoBleCmdSend(string message)
    {
        // StartSendBLECommand pads the command to 40 characters before it goes out.
        PlatformTools.StartSendBLECommand(message);
    }

    public void CheckConnectDelay()
    {
        // Each call starts its own 12 s timer. When it fires, scanning stops and "NoPetFound" is
        // sent only if still not connected while power is on; if power went off meanwhile, nothing
        // happens.
        base.StartCoroutine(GameUtility.DelayToInvokeDo(() =>
        {
            if (InternalMsgManager.instance.ble_connect_state != BleConnectState.CONNECTED && bleCurrentStatus == BleStatus.CBCentralManagerStatePoweredOn)
            {
                PlatformTools.StopBLEScan();
                Facade.Instance.SendMessageCommand("NoPetFound");
            }
        }, 12f));
    }
}
