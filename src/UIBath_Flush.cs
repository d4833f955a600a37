/*
 * Runs the flush stage of the bath flow: a draggable dial sets
 * BathLogic.instance.waterTemperature, and a BathSuccess message plays a finish effect before
 * returning to the main scene. The press handler sets isPressController, and Update reads it each
 * frame to aim the dial at the pointer, clamp it and map its angle to a level. ResetWindow moves
 * the controller panel down and, only once, hooks OnStart to tween it up. Both hide paths put away
 * the flush gun and bubbles, reset the temperature to 0 and turn off the fog effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBath_Flush : UIBaseWindow
{
    private GameObject btnBack;

    private GameObject tempControllerObj;

    private GameObject controller;

    private GameObject finishEff;

    List<string> MessageList = new List<string>(new string[]
    {
        "LostARTarget",
        "BathSuccess"
    });

    private bool isPressController = false;

    private Vector3 mousePos;

    private Vector3 tarPos;

    private Vector3 direction;

    private int level = 0;

    private bool showInit = false;

    public override void InitWindowOnAwake()
    {
        base.InitWindowOnAwake();
        InitWindowData();

        btnBack = GameUtility.FindDeepChild(gameObject, "btnBack").gameObject;

        tempControllerObj = GameUtility.FindDeepChild(gameObject, "Controller").gameObject;

        // The rotating dial. It is both the press target and the transform that Update turns.
        controller = GameUtility.FindDeepChild(gameObject, "Controller/di1/GameObject/Pan").gameObject;

        finishEff = GameUtility.FindDeepChild(gameObject, "WordEffPan").gameObject;

        UIEventListener.Get(GameUtility.FindDeepChild(btnBack, "btn").gameObject).onClick = delegate (GameObject go)
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_Bath_Flush, () =>
            {
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Bath, new ShowWindowData(false));
            });
        };

        // Press state is tracked directly: true on press down and false on release, so Update
        // steers only while the dial is held.
        UIEventListener.Get(controller).onPress = delegate (GameObject o, bool isPressed)
        {
            if (isPressed)
            {
                isPressController = isPressed;
            }
            else
            {
                isPressController = false;
            }
        };
    }

    private void Update()
    {
        if (isPressController)
        {
            Debug.Log(Input.mousePosition);
            mousePos = UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition);
            // The dial's up axis is pointed at the pointer's world position, with z zeroed so it
            // turns only within the UI plane.
            direction = mousePos - controller.transform.position;
            direction.z = 0;
            controller.transform.up = direction;
            Debug.Log(controller.transform.localEulerAngles.z);
            // Clamps the dial to 40..310 degrees: angles in [310, 360) snap to 310 and angles in
            // [0, 40) snap to 40. For example, a pointer giving 355 leaves the dial at 310.
            if (controller.transform.localEulerAngles.z >= 310)
            {
                if (controller.transform.localEulerAngles.z < 360.0f)
                {
                    controller.transform.localEulerAngles = new Vector3(0, 0, 310.0f);
                }
            }
            if (controller.transform.localEulerAngles.z >= 0.0f)
            {
                if (controller.transform.localEulerAngles.z < 40.0f)
                {
                    controller.transform.localEulerAngles = new Vector3(0, 0, 40.0f);
                }
            }

            // The allowed arc splits into five 54-degree bands, from 5 at the low end to 1 at the
            // high end. For example, 120 falls in [94, 148) and sets 4, and 300 sets 1.
            if (controller.transform.localEulerAngles.z < 94)
            {
                if (controller.transform.localEulerAngles.z >= 40)
                {
                    BathLogic.instance.waterTemperature = 5;
                }
            }
            else if (controller.transform.localEulerAngles.z >= 94 && controller.transform.localEulerAngles.z < 148)
            {
                BathLogic.instance.waterTemperature = 4;
            }
            else if (controller.transform.localEulerAngles.z >= 148 && controller.transform.localEulerAngles.z < 202)
            {
                BathLogic.instance.waterTemperature = 3;
            }
            else if (controller.transform.localEulerAngles.z >= 202 && controller.transform.localEulerAngles.z < 256)
            {
                BathLogic.instance.waterTemperature = 2;
            }
            else if (controller.transform.localEulerAngles.z >= 256 && controller.transform.localEulerAngles.z <= 310)
            {
                BathLogic.instance.waterTemperature = 1;
            }
            Debug.Log("level is " + level);
        }
    }


    public override void ShowWindow()
    {
        // Messages are registered before the base show, and the watermark mask is switched off.
        RegisterMessage(this, MessageList);
        base.ShowWindow();
        UIManager.GetInstance().waterMarkMask.SetActive(false);

        // The navigation back action hides this window and returns to the Bath window, the same as
        // the back button.
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData(new object[]
        {
        0,
        (System.Action)(() =>
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_Bath_Flush, ()=>
            {
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Bath, new ShowWindowData(false));
            });
        })
        }));

        BathLogic.instance.StartFlushLogic();
    }

    public override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        switch (message.Name)
        {
            case "LostARTarget":
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Scan, new ShowWindowData(new object[]
                {
                    (System.Action)(()=>
                    {
                        // The first Scan callback reopens the Bubble window with true rather than
                        // this window. The second stops AR, returns to Bath and hides the flush
                        // gun.
                        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Bath_Bubble, new ShowWindowData(true));
                    }),
                    (System.Action)(()=>
                    {
                        ARManager.instance.StopDeviceCamera();
                        ARManager.instance.StopTrack();
                        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Bath, new ShowWindowData(false));
                        BathLogic.instance.HideFlushGun(null);
                    })
                }));
                break;
            case "BathSuccess":
                // The body must be a boxed int. It is captured and passed to the Main window as
                // the second show argument after the scene loads.
                int changeVal = (int)message.Body;
                finishEff.gameObject.SetActive(true);
                // The finish callback is attached before both tweens restart. When the alpha tween
                // ends, the effect hides, the screen fades and MainScene loads, and only then are
                // AR stopped, the analytics event logged, energy deducted and BathComplete sent.
                finishEff.GetComponentInChildren<TweenAlpha>().SetOnFinished(new EventDelegate(() =>
                {
                    finishEff.gameObject.SetActive(false);
                    UIManager.GetInstance().ShowFadeInOutEff(() =>
                    {
                        GameManager.Instance.LoadGameScene("MainScene", () =>
                        {
                            ARManager.instance.StopDeviceCamera();
                            ARManager.instance.StopTrack();
                            Dictionary<string, string> eventData = new Dictionary<string, string>();
                            eventData["功能名称"] = "洗澡功能";
                            Umeng.Analytics.Event("functions_finish_cnt", eventData);
                            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(new object[]
                            {
                                1,
                                changeVal
                            }));

                            EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Bath);

                            Facade.Instance.SendMessageCommand("BathComplete");
                        }, false, true);
                    });
                }));
                finishEff.GetComponentInChildren<TweenScale>().ResetToBeginning();
                finishEff.GetComponentInChildren<TweenScale>().PlayForward();
                finishEff.GetComponentInChildren<TweenAlpha>().ResetToBeginning();
                finishEff.GetComponentInChildren<TweenAlpha>().PlayForward();
                break;
        }
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        windowID = WindowID.WindowID_Bath_Flush;

        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.windowType = UIWindowType.Normal;
    }

    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow();

        UISprite controlSprite = tempControllerObj.transform.GetComponentInChildren<UISprite>();
        // Sets the controller's local y to -(1280 / ratio * 0.5 + sprite height * 0.5) whatever it
        // was before. For example, ratio 1 and height 200 give y = -740, half a sprite below -640.
        tempControllerObj.transform.localPosition -= new Vector3(0, tempControllerObj.transform.localPosition.y + 1280.0f / GameDefine.ratio * 0.5f + controlSprite.height * 0.5f);
        // The OnStart handler is added only on the first reset, so repeated shows don't stack it.
        // It keeps the sprite found on that first call.
        if (!showInit)
        {
            OnStart += delegate ()
            {
                TweenPosition controlPosAnim = btnBack.GetComponent<TweenPosition>();
                // The controller's own tween is the one configured: from its current position up
                // by one sprite height, e.g. -740 to -540.
                controlPosAnim = tempControllerObj.GetComponent<TweenPosition>();
                controlPosAnim.from = tempControllerObj.transform.localPosition;
                controlPosAnim.to = controlPosAnim.from + new Vector3(0, controlSprite.height);
            };
            
            showInit = true;
        }
    }

    public override void HideWindow(System.Action action = null)
    {
        RemoveMessage(this, MessageList);
        // The cleanup and the base hide wait for HideFlushGun's callback, while listeners are
        // removed immediately.
        BathLogic.instance.HideFlushGun(()=> 
        {
            BathLogic.instance.HideBubble();
            // The temperature returns to 0 on every exit. The fog is turned off only if it exists
            // and is active.
            BathLogic.instance.waterTemperature = 0;

            if(BathLogic.instance.effFog != null && BathLogic.instance.effFog.activeSelf)
            {
                BathLogic.instance.effFog.SetActive(false);
            }
            base.HideWindow(action);
        });
    }

    public override void HideWindowDirectly()
    {
        RemoveMessage(this, MessageList);

        // Same cleanup as HideWindow but synchronous, with the base hide last.
        BathLogic.instance.HideFlushGun(null);
        BathLogic.instance.HideBubble();
        BathLogic.instance.waterTemperature = 0;
        if (BathLogic.instance.effFog != null && BathLogic.instance.effFog.activeSelf)
        {
            BathLogic.instance.effFog.SetActive(false);
        }
        base.HideWindowDirectly();
    }
}
