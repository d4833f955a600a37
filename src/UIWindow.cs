using UnityEngine;



#region  window 相关的枚举

/// <summary>
/// ui窗口id枚举
/// </summary>
public enum WindowID
{
    /// <summary>
    /// Later members are numbered implicitly from 1 in order, so inserting or reordering one
    /// changes every following value.
    /// </summary>
    WindowID_Invaild = 0,           //无效窗口
    WindowID_Main,                  //主页界面
    WindowID_Setting,               //设置界面
    WindowID_Navigation,            //顶部 导航栏
    WindowID_Cure,                  //治疗界面
    WindowID_Start,                 //收集按钮
    WindowID_Cure_Collect,          //收集界面
    WindowID_Scan,                  //扫描界面
    WindowID_Drop,                  //掉蛋界面
    WindowID_Cure_Scan,             //扫描治愈界面
    WindowID_Cure_Inject,           //注射治愈界面
    WindowID_Cure_SicknessInf,      //生病说明界面
    WindowID_Cure_Food,             //拜访超市界面
    WindowID_Cure_Bath,             //去医院洗澡界面
    WindowID_FoodSelect,            //选择食物
    WindowID_Toilet,              //厕所界面
    WindowID_Bath,                //洗澡按钮
    WindowID_Bath_Bubble,           //浇水stage
    WindowID_Bath_Flush,            //擦干stage
    WindowID_Save,                  //信号拯救界面
    WindowID_Waiting,                //测试界面
    WindowID_Cheat,                 //手册厕所
    WindowID_NamePet,               //宠物重命名界面
    WindowID_ToyBox,                //食物拉霸机
    Window_Tutorial,                //新手界面
    WindowID_Hatching,              //恰比孵化界面
    WindowID_BleConnect,            //ble界面
    WindowID_Voice,                 //声音界面
    WindowID_MessageBox,            //提示界面
    WindowID_Guide,                 //引导控件
    WindowID_HeadChosen,            //设置宠物换头
    WindowID_Train,                 //训练界面
    WindowID_Train_Info,            //训练信息界面
    WindowID_Train_Progress,        //训练进度界面
    /// <summary>
    /// Append new window IDs here to keep existing values unchanged.
    /// </summary>
    WindowID_Cure_Toilet,           //厕所治疗界面
}

/// <summary>
/// Normal is 0, so an unassigned UIWindowType field is Normal.
/// </summary>
public enum UIWindowType
{
    Normal,//一般窗口，允许有多个并存
    Fixed,//固定窗口，基本不关闭
    PopUp,//弹出式窗口，需要立即处理
}
/// <summary>
/// DoNothing is 0, the value an unassigned field holds.
/// </summary>
public enum UIWindowShowMode
{
    DoNothing,//不做任何处理
    HideOther,//关闭其他界面
    NeedBack,//点击返回导航条返回到之前显示的界面
    NoNeedBack,//之前显示的界面在点击返回导航条的时候并不需要返回显示
}
/// <summary>
/// None is 0, so unassigned fields get no collider.
/// </summary>
public enum UIWindowColliderMode
{
    None, //不带collider
    Normal,//带窗口大小的collider
    WithBg,//带有背景
}

#endregion
