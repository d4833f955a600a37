/*
 * Shows the pet's current sickness and sends the player to the matching cure. ResetWindow looks up
 * the sickness item from the pet's sickID, fills the name and description and places the back
 * button. ShowWindow then registers for "LostARTarget" and starts a five-second CountDown. Either
 * a tap on the collider or the end of the countdown calls EnterDetailCureMethod, which loads the
 * scene for the item's cureNeedType. isSickEnter is set once a load has been requested, which
 * keeps a second trigger from loading again. Losing the AR target opens the scan window, with
 * callbacks to come back here or go to the main scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 查看病情界面。
/// </summary>
public class UICure_SicknessInf : UIBaseWindow
{
    private GameObject collider;
    private GameObject btnBack;
    /// <summary>
    /// Cleared in ShowWindow and ResetWindow, and set right after a cure scene load is requested.
    /// Both the countdown and EnterDetailCureMethod check it.
    /// </summary>
    private bool isSickEnter = false;
    /// <summary>
    /// One dictionary is reused for the analytics parameters and cleared before each event, so
    /// entries from an earlier cure do not carry over.
    /// </summary>
    Dictionary<string, string> dict = new Dictionary<string, string>();
    private UILabel lblName;
    private UILabel lblDesc;
    List<string> messageList = new List<string>() { "LostARTarget" };

    /// <summary>
    /// Set in ResetWindow from the pet's sickID. EnterDetailCureMethod reads it, so it must be
    /// assigned before a tap or the countdown ends.
    /// </summary>
    private ConfigData.SicknessItem sickItem;

    /// <summary>
    /// Guards the OnStart subscription so the tween setup handler is added only once, not on every
    /// reset.
    /// </summary>
    bool showInit;

    public override void InitWindowOnAwake()
    {
        InitWindowData();
        base.InitWindowOnAwake();
        collider = GameUtility.FindDeepChild(gameObject, "collider").gameObject;
        lblName = GameUtility.FindDeepChild<UILabel>(gameObject, "InfBg/lvdi/huangdi/nameBg/name");
        lblDesc = GameUtility.FindDeepChild<UILabel>(gameObject, "InfBg/lvdi/huangdi/desc");

        btnBack = GameUtility.FindDeepChild(gameObject, "BtnBack").gameObject;

        UIEventListener.Get(btnBack).onClick = (go) =>
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
            EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
            ARManager.instance.StopDeviceCamera();
            ARManager.instance.StopTrack();
        };

        // A collider tap calls EnterDetailCureMethod directly. The clicked GameObject passed in is
        // not used.
        UIEventListener.Get(collider).onClick = EnterDetailCureMethod;
    }
    public override void ShowWindow()
    {
        base.ShowWindow();
        RegisterMessage(this, messageList);
        isSickEnter = false;
        // Started by name so that CountDown can stop itself by name.
        StartCoroutine("CountDown");
    }
    public override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        switch (message.Name)
        {
            case "LostARTarget":
                Debug.Log("sicknessInfo receive Lost Message");
                // Opens the scan window with two actions. The first reopens this window. The
                // second stops AR and returns to the main scene through a MainScene load.
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Scan, new ShowWindowData(new object[] {(System.Action)(() =>
                {
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_Cure_SicknessInf);
                }),(System.Action)(()=>
                {
                    ARManager.instance.StopDeviceCamera();
                    ARManager.instance.StopTrack();
                    GameManager.Instance.LoadGameScene("MainScene", () =>
                    {
                        // 返回上一层
                        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
                        EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
                    }, false, true);
                })}));
                break;
        }
    }

    /// <summary>
    /// Adds up deltaTime until five seconds have passed, then enters the cure.
    /// </summary>
    IEnumerator CountDown()
    {
        var time = 0f;
        while (time < 5)
        {
            // Once a cure has been entered, the coroutine stops itself by name at its next yield,
            // so it does not call EnterDetailCureMethod a second time.
            if (isSickEnter)
            {
                StopCoroutine("CountDown");
            }
            time += Time.deltaTime;
            yield return null;
        }
        EnterDetailCureMethod();
    }
    /// <summary>
    /// Loads the cure scene that matches sickItem.cureNeedType and opens its window from the load
    /// callback. An analytics event is sent for each entry. A type outside the three cases does
    /// nothing and leaves isSickEnter false.
    /// </summary>
    void EnterDetailCureMethod(GameObject o=null)
    {
        if (!isSickEnter)
        {
            switch (sickItem.cureNeedType)
            {
                case ConfigData.CureType.Type_Collect:
                    {
                        //  进入抓小精灵界面
                        GameManager.Instance.LoadGameScene("CureScene", () =>
                        {
                            ARManager.instance.StopTrack();
                            // The collect cure receives only cureNeedCnt, while the food cure
                            // below receives the whole sickness item.
                            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Cure_Collect, new ShowWindowData(sickItem.cureNeedCnt));
                            dict.Clear();
                            dict["功能名称"] = "抓小精灵治疗";
                            Umeng.Analytics.Event("functions_enter_cnt", dict);
                        },false,true);
                        isSickEnter = true;
                        break;
                    }
                case ConfigData.CureType.Type_Food:
                    {
                        // 进入喂零食界面
                        GameManager.Instance.LoadGameScene("CureScene", () =>
                        {
                            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Cure_Food, new ShowWindowData(sickItem));
                            dict.Clear();
                            dict["功能名称"] = "喂食治疗";
                            Umeng.Analytics.Event("functions_enter_cnt", dict);
                        },false,true);
                        isSickEnter = true;
                        break;
                    }
                case ConfigData.CureType.Type_Toilet:
                    {
                        //  进入厕所界面
                        GameManager.Instance.LoadGameScene("ToiletScene", () =>
                        {
                            ARManager.instance.StopDeviceCamera();
                            ARManager.instance.StopTrack();
                            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Cure_Bath);
                            // Expects an object named "cesuo" with a Toilet component in
                            // ToiletScene. Its completion callback sends the "CurebathSuccess"
                            // command.
                            GameObject.Find("cesuo").GetComponent<Toilet>().Init(true, () =>
                            {
                                Facade.Instance.SendMessageCommand("CurebathSuccess");
                            });
                            dict.Clear();
                            dict["功能名称"] = "上厕所治疗";
                            Umeng.Analytics.Event("functions_enter_cnt", dict);
                        },false,true);
                        isSickEnter = true;
                        break;
                    }
            }
        }
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        windowID = WindowID.WindowID_Cure_SicknessInf;
        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.windowType = UIWindowType.Normal;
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

    public override void ResetWindow(ShowWindowData winData = null)
    {
        // The incoming window data is not used; base.ResetWindow always receives null.
        base.ResetWindow(null);

        // Subtracting the gap between the current y and the target leaves y exactly at 1280 /
        // ratio * 0.5 + half the sprite height. For example, with a ratio of 1 and a height of
        // 100, y becomes 640 + 50 = 690.
        btnBack.transform.localPosition -= new Vector3(0, btnBack.transform.localPosition.y - (1280f/ GameDefine.ratio * 0.5f + btnBack.GetComponent<UISprite>().height * 0.5f),0);

        if (!showInit)
        {
            // At show start, the back-button tween is rebuilt to run from the button's current
            // position to 170 units lower.
            OnStart += () =>
            {
                var param = btnBack.GetComponent<TweenPosition>();
                param.from = btnBack.transform.localPosition;
                param.to = param.from + new Vector3(0, -170); 
            };
            showInit = true;
        }

        isSickEnter = false;

        sickItem = ConfigData.instance.GetSicknessItemById(GameData.curPlayer.mPet.sickID);

        lblName.text = sickItem.name;
        // Each cure type gets a fixed description. Any other type clears the label.
        switch (sickItem.cureNeedType)
        {
            case ConfigData.CureType.Type_Collect:
                lblDesc.text = "治疗需要捕捉对应颜色的小精灵";
                break;
            case ConfigData.CureType.Type_Food:
                lblDesc.text = "治疗需要喂食指定的食物";
                break;
            case ConfigData.CureType.Type_Toilet:
                lblDesc.text = "治疗需要按摩宠物肚子拉屎";
                break;
            default:
                lblDesc.text = string.Empty;
                break;
        }
    }
}
