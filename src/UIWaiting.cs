/*
 * A fixed waiting window whose only option is its mask. ResetWindow shows the mask when the window
 * data is boolean true, and hides it when the data is false or no window data is given.
 */
using UnityEngine;

public class UIWaiting : UIBaseWindow
{
    GameObject mask;
    public override void InitWindowData()
    {
        base.InitWindowData();

        windowData.showMode = UIWindowShowMode.DoNothing;
        windowData.windowType = UIWindowType.Fixed;
        windowID = WindowID.WindowID_Waiting;
    }

    public override void InitWindowOnAwake()
    {
        InitWindowData();
        base.InitWindowOnAwake();

        mask = GameUtility.FindDeepChild(gameObject,"mask").gameObject;
    }

    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow(winData);

        if (winData!=null)
        {
            // A non-null winData must carry a boxed bool, so null or other data throws on this
            // cast.
            if ((bool)(winData.data))
            {
                mask.SetActive(true);
            }

            else
            {
                mask.SetActive(false);
            }
        }
        else
        {
            mask.SetActive(false);
        }
    }
}
