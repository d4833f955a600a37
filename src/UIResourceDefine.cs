/*
 * Holds static lookup data for UI and item resources: two folder prefixes and a table from each
 * listed WindowID to the name of its UI prefab. Both prefixes end in a slash, so a name can be
 * appended to either one directly.
 */
using System.Collections.Generic;

public class UIResourceDefine
{
    /// <summary>
    /// Folder prefix for item models. As a const, its value is compiled into every caller that
    /// reads it.
    /// </summary>
    public const string ItemPath = "Models/Items/";
    /// <summary>
    /// Collection-initializer entries go through Add, so a repeated WindowID would throw when the
    /// class is first used. A WindowID with no entry has no prefab name here.
    /// </summary>
    public static Dictionary<WindowID, string> windowPrefabPath = new Dictionary<WindowID, string>()
    {
        { WindowID.WindowID_Main, "UIMain" },
        { WindowID.WindowID_Setting, "UISetting" },
        { WindowID.WindowID_Navigation, "UINavigation" },
        { WindowID.WindowID_Cure, "UICure" },
        { WindowID.WindowID_Start, "UIStart" },
        { WindowID.WindowID_Cure_Collect, "UICure_Collect" },
        { WindowID.WindowID_Scan, "UIScan" },
        { WindowID.WindowID_Drop, "UIDrop" },
        { WindowID.WindowID_Cure_Scan, "UICure_Scan" },
        { WindowID.WindowID_Cure_Inject, "UICure_Inject" },
        { WindowID.WindowID_Cure_SicknessInf, "UICure_SicknessInf" },
        { WindowID.WindowID_Cure_Food, "UICure_Food" },
        { WindowID.WindowID_Cure_Bath, "UICure_Bath" },
        { WindowID.WindowID_FoodSelect, "UIFoodSelect" },
        { WindowID.WindowID_Toilet, "UIToilet" },
        { WindowID.WindowID_Bath, "UIBath" },
        { WindowID.WindowID_Bath_Bubble, "UIBath_Bubble" },
        { WindowID.WindowID_Bath_Flush, "UIBath_Flush" },
        { WindowID.WindowID_Save, "UISave" },
        { WindowID.WindowID_Waiting, "UIWaiting" },
        { WindowID.WindowID_Cheat, "UICheat" },
        { WindowID.WindowID_NamePet, "UINamePet" },
        { WindowID.WindowID_ToyBox, "UIToyBox" },
        { WindowID.Window_Tutorial, "UITutorial" },
        { WindowID.WindowID_Hatching, "UIHatching" },
        { WindowID.WindowID_BleConnect, "UIBleConnect" },
        { WindowID.WindowID_Voice, "UIVoice" },
        { WindowID.WindowID_MessageBox, "UIMessageBox" },
        { WindowID.WindowID_Guide, "UIGuide" },
        { WindowID.WindowID_HeadChosen, "UIHeadChosen" },
        { WindowID.WindowID_Train, "UITrain" },
        { WindowID.WindowID_Train_Info, "UITrain_Info" },
        { WindowID.WindowID_Train_Progress, "UITrain_Progress" },

    };
    /// <summary>
    /// Unlike ItemPath, this is a writable static field, so assigning it changes the prefix for
    /// every later reader. Appending UIMain gives UIPrefabs/UIMain.
    /// </summary>
    public static string UIPrefabPath = "UIPrefabs/";

}
