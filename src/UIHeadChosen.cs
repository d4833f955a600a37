/*
 * Lets the player pick one of six head icons. A tap plays that icon's sprite animation for two
 * seconds, stores the icon number and opens the BleConnect window, while the navigation bar's back
 * action opens the save window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIHeadChosen : UIBaseWindow
{
    private bool isMotionPlay;
    public override void InitWindowOnAwake()
    {
        InitWindowData();
        base.InitWindowOnAwake();

        for (int i = 1; i < 7; i++)
        {

            // Buttons are named 1 to 6, and the name later becomes GameData.headIconId.
            GameObject mBtn = GameUtility.FindDeepChild(gameObject, "Scroll View/Grid/" + i).gameObject;

            UIEventListener.Get(mBtn).onClick = OnHeadClick;
        }

    }

    private void OnHeadClick(GameObject o)
    {
        // Taps while an animation is running are ignored.
        if (!isMotionPlay)
        {
            StopCoroutine("MotionPlay");
            StartCoroutine("MotionPlay", o);
        }
    }

    private IEnumerator MotionPlay(GameObject o)
    {
        UISpriteAnimation spAni = o.GetComponentInChildren<UISpriteAnimation>();
        isMotionPlay = true;
        spAni.enabled = true;
        float time = 0f;
        // Counts two seconds of frame time before switching the animation off.
        while (time < 2f)
        {
            time += Time.deltaTime;
            yield return 0;
        }
        spAni.enabled = false;
        isMotionPlay = false;
        GameData.headIconId = int.Parse(o.name);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_BleConnect, null);

        yield return 0;
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.windowType = UIWindowType.Normal;
        windowID = WindowID.WindowID_HeadChosen;
    }

    public override void ShowWindow()
    {
        base.ShowWindow();
        GameData.isFirstShowMainWindow = true;
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData(new object[] { 2, new System.Action(() =>
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Save, new ShowWindowData());
        }),"头像选择"}));
    }
}
