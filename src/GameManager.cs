/*
 * Persistent bootstrap behaviour. On Start it keeps its object across scene loads, sets up game
 * data, frame rate and XML config, queues the start window, checks the published app version and
 * starts analytics. It also loads scenes asynchronously behind a UI mask and then runs an optional
 * callback. On app pause or refocus it sends APP_PAUSE or APP_FOCUS through the Facade, stamping
 * offline time on pause and checking it on focus.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;
using System.Collections;
using Umeng;

/// <summary>
/// 游戏管理类
/// 负责2个角色的初始化
/// 1. 游戏应⽤角色初始化
/// 2. 应⽤角⾊初始化
/// 3. 游戏界⾯初始化
/// </summary>
public class GameManager : MonoBehaviour
{
    #region instance fields
    /// <summary>
    /// Assigned in Awake; if several instances awake, the last one to do so is the one stored.
    /// </summary>
    public static GameManager Instance;
    /// <summary>
    /// Holds the latest scene load operation, which _LoadGameScene polls until it is done.
    /// </summary>
    AsyncOperation op = null;
    #endregion

    #region unity callback
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Init();
    }
    #endregion

    #region 初始化方法
    void Init()
    {
        DontDestroyOnLoad(this.gameObject);
        GameData.Init();
        // -1 is Unity's SleepTimeout.NeverSleep, so the screen does not dim while the game runs.
        Screen.sleepTimeout = -1;
        Application.targetFrameRate = GameDefine.GameFrameRate;
        ConfigData.instance.XMLLoad();

        // The start window is shown from a callback handed to UIManager, not called directly here.
        UIManager.ExcuteOnAwake(() =>
        {
            //加载启动界面
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Start);
        });

        CheckVersionUpdate();
        //---友盟
        Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "YingYongBao");
    }
    #endregion

    #region 加载游戏场景
    public void LoadGameScene(string strSceneName, System.Action callBack = null, bool needSave = false, bool needCheckBle = true)
    {
        // UI is cleared and a mask shown before loading begins; the coroutine hides the mask once
        // the load completes.
        UIManager.GetInstance().CleanUp();
        UIManager.GetInstance().ShowMask();
        StartCoroutine(_LoadGameScene(strSceneName, callBack, needSave, needCheckBle));
    }

    IEnumerator _LoadGameScene(string strSceneName, System.Action callBack, bool needSave, bool needCheckBle)
    {
        op = SceneManager.LoadSceneAsync(strSceneName);
        while (!op.isDone)
        {
            yield return null;
        }
        UIManager.GetInstance().HideMask();
        if (needSave)
        {
            // With needSave, the callback goes through Loom's async call and is queued back onto
            // the main thread instead of being invoked directly.
            Loom.RunAsync(() =>
            {
                Loom.QueueOnMainThread(() =>
                {
                    if (callBack != null)
                    {
                        callBack();
                    }
                });
            });
        }
        else
        {
            if (callBack != null)
            {
                callBack();
            }
        }
    }
    #endregion

    #region app状态处理

    private void OnApplicationPause(bool pause)
    {
        // Only the switch into pause is handled here; resuming is handled in OnApplicationFocus.
        if (!pause) return;
        if (GameData.isPetConnect) GA.ProfileSignOff();
        Facade.Instance.SendMessageCommand(NotiConst.APP_PAUSE);
        // The offline timestamp is set only when a current player exists.
        if (GameData.curPlayer != null)
            GameData.curPlayer.OfflineTime = System.DateTime.Now;
    }
    private void OnApplicationFocus(bool focus)
    {
        if (!focus) return;
        if (GameData.isPetConnect) GA.ProfileSignIn(GameData.curPlayer.mPet.petUid);
        Facade.Instance.SendMessageCommand(NotiConst.APP_FOCUS);
        EnergyDecreaseUtility.instance.CheckOfflineTime();
    }
    #endregion

    #region 检测当前游戏版本信息
    public void CheckVersionUpdate()
    {
        // Default URL; iOS replaces it, and the Android branch assigns the same value as this
        // default.
        string url = "http://mapp.qzone.qq.com/cgi-bin/mapp/mapp_info?type=appinfo&appid=YOUR_QZONE_APP_ID&packageName=&platform=touch&network_type=unknown&resolution=1920x1080";
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            url = "http://itunes.apple.com/cn/lookup?id=YOUR_APP_STORE_ID";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            url = "http://mapp.qzone.qq.com/cgi-bin/mapp/mapp_info?type=appinfo&appid=YOUR_QZONE_APP_ID&packageName=&platform=touch&network_type=unknown&resolution=1920x1080";
        }

        HttpHelper.Request(url, MethodTypeInfo.GET, null, (obj) =>
        {
            // A null, empty or "error" response skips the check, so no update tip appears.
            if (obj != null && obj.ToString() != string.Empty && obj.ToString() != "error")
            {
                string objstring = obj.ToString();
                JSONNode jn = JSON.Parse(objstring);
                string version = string.Empty;
                // iOS takes the first store result's version, falling back to Config.version when
                // resultCount is 0 or less; Android reads app[0].versionName for ZH_CN, or the
                // top-level version for EN_US with Config.version as fallback. Any other platform
                // or language passes an empty string.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    if (jn["resultCount"].AsInt <= 0)
                    {
                        version = Config.version;
                    }
                    else
                    {
                        version = jn["results"][0]["version"].Value;
                    }
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    if (ConfigData.LANGUAGE == Language.ZH_CN)
                    {
                        version = jn["app"][0]["versionName"].Value;
                    }
                    else if (ConfigData.LANGUAGE == Language.EN_US)
                    {
                        if (jn["version"] != null)
                        {
                            version = jn["version"].Value;

                        }
                        else
                        {
                            version = Config.version;
                        }
                    }
                }
                // GameData does the comparison, and its integer code decides whether the tip is
                // shown.
                ShowVersionResult(GameData.CheckIsNeedUpdateVersion(version));
            }
        }, ResponseTypeInfo.TEXT);
    }


    /// <summary>
    /// Any result other than 1 or 2 shows nothing.
    /// </summary>
    void ShowVersionResult(int result)
    {
        //1:检测到需要更新的版本 2:强制更新版本
        if (result == 1 || result == 2)
        {
            UIManager.GetInstance().ShowUpdateTip();
        }
    }

    #endregion

    void OnDestroy()
    {
        Debug.Log("on gamemanager destory socket");

        Debug.Log("~GameManager was destroyed");
    }
}
