/*
 * Sets up the cure window. On awake it finds its back button, food, food-select and scanner
 * children by name and hides the scanner, which it shows again each time the window is shown.
 * Normal hide, direct hide and destruction all also stop the Vuforia camera device, so the camera
 * does not keep running after the window goes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace BriroFen
{
public class UICure : UIBaseWindow, IView
{

    private GameObject btnBack;
    private GameObject food;
    private GameObject foodSelectObj;
    private GameObject scannerObj;

    private List<GameObject> foodList = new List<GameObject>();
    public override void InitWindowOnAwake()
    {
        windowID = WindowID.WindowID_Cure;
        base.InitWindowOnAwake();
        InitWindowData();
        // FindDeepChild searches nested children by name, and the .gameObject access requires each
        // named child to exist.
        btnBack = GameUtility.FindDeepChild(gameObject, "BtnBack").gameObject;

        food = GameUtility.FindDeepChild(gameObject, "Food").gameObject;
        foodSelectObj = GameUtility.FindDeepChild(gameObject, "FoodSelect").gameObject;

        scannerObj = GameUtility.FindDeepChild(gameObject, "Scanner").gameObject;
        scannerObj.SetActive(false);

    }
    public override void ShowWindow()
    {
        base.ShowWindow();
        scannerObj.SetActive(true);
    }


    void Sick()
    {

    }
    void Healthy()
    {

    }

    public override void HideWindow(Action action = null)
    {
        base.HideWindow(action);
        Vuforia.CameraDevice.Instance.Stop();

    }

    public override void HideWindowDirectly()
    {
        base.HideWindowDirectly();
        Vuforia.CameraDevice.Instance.Stop();
    }

    protected override void BeforeDestroyWindow()
    {
        base.BeforeDestroyWindow();
        Vuforia.CameraDevice.Instance.Stop();
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        windowData.windowType = UIWindowType.Normal;
        windowData.showMode = UIWindowShowMode.HideOther;
    }

    public override void OnMessage(IMessage message)
    {
    }

    bool ReturnLogic()
	{
        return false;

    }
}
}
