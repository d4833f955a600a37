/*
 * Static wrappers for native Bluetooth and shop features. On iOS each call goes to a __Internal
 * plugin function, and on Android to a method called by name on the current Unity activity. On
 * other platforms the Bluetooth calls do nothing. Commands are hex strings padded to 40
 * characters. WellevelEventSend builds one from an event and records that event on
 * InternalMsgManager.instance so replies can be matched.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class PlatformTools
{
    [DllImport("__Internal")]
    private static extern void _StartBLEScan();
    [DllImport("__Internal")]
    private static extern void _StopBLEScan();
    [DllImport("__Internal")]
    private static extern void _StartSendBLECommand(string cmd);
    [DllImport("__Internal")]
    private static extern void _DisconnectBle();
    [DllImport("__Internal")]
    private static extern void _OpenShop(string type, string url);

    public static void StartBLEScan()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _StartBLEScan();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject _bjo1 = jc.GetStatic<AndroidJavaObject>("currentActivity");
            _bjo1.Call("StartBleScan");

            Debug.Log("call scanLeDevice method unity");
        }
    }

    public static void StopBLEScan()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _StopBLEScan();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject _bjo1 = jc.GetStatic<AndroidJavaObject>("currentActivity");
            _bjo1.Call("StopBleScan");

            Debug.Log("CallStopBleScan");
        }
    }

    public static void StartSendBLECommand(string cmd)
    {
        // Shorter commands get '0' appended up to 40 characters, and longer ones go unchanged; for
        // example, "5504" becomes "5504" plus 36 zeros.
        if (cmd.Length < 40)
        {
            for (int i = cmd.Length; i < 40; i++)
            {
                cmd += '0';
            }
        }
        Debug.Log("unity send msg" + cmd);
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _StartSendBLECommand(cmd);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject _bjo1 = jc.GetStatic<AndroidJavaObject>("currentActivity");
            _bjo1.Call("SendBleCommand", cmd);
        }
    }

    public static void WellevelEventSend(InternalMsgManager._WellevelEvent evtType)
    {
        // Requires instance to exist. Storing evtType before sending lets the type "01" reply
        // refer to this event.
        InternalMsgManager.instance.evtType = evtType;

        // The event value is written as two upper-case hex digits padded to 26 characters, giving
        // 32 in total, which is then padded to 40. Evt_BubbleShoot (71) gives "55010147" followed
        // by zeros.
        StartSendBLECommand("550101" + string.Format("{0:X2}", (int)evtType).PadRight(26, '0'));
    }

    public static void DisconnectBle()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _DisconnectBle();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject _bjo1 = jc.GetStatic<AndroidJavaObject>("currentActivity");
            _bjo1.Call("DisconnectBle");
        }
    }

    public static void OpenShop(string type, string url)
    {

    }

    public static void ShopJump(string itemId, string url)
    {
        // Android calls with no platform check. When the activity's TryAccessShopItem returns
        // false, the URL is opened instead.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject _bjo1 = jc.GetStatic<AndroidJavaObject>("currentActivity");

        bool openFlag = _bjo1.Call<bool>("TryAccessShopItem", itemId);

        if (!openFlag)
        {
            Application.OpenURL(url);
        }
    }
}
