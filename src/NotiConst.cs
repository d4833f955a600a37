/// <summary>
/// Message names. Listeners match on the string values, not on the constant names. Several values
/// differ from their names, for example FINISH_EAT_FOOD is "CurefoodSuccess". Values are
/// case-sensitive ("downloadSucc", "version") and are currently all distinct; a new value must not
/// reuse an existing one.
/// </summary>
public class NotiConst
{
    public const string START_UP = "StartUp"; //启动游戏

    public const string DISPATCH_MESSAGE = "DispatchMessage";

    /// <summary>
    /// 开启AR识别 ar=1
    /// </summary>
    public const string AR_TARGET_FOUND = "ScanComplete";

    /// <summary>
    /// 丢失AR识别 ar=0
    /// </summary>
    public const string AR_TARGET_LOST = "LostARTarget";

    /// <summary>
    /// 捉住Elfin - 成功
    /// </summary>
    public const string CATCH_ELFIN_RIGHT = "CatchElfinRight";

    /// <summary>
    /// 注射器抽取药水的时候推送消息可以使用
    /// </summary>
    public const string CURE_INJECT = "CureInject";

    /// <summary>
    /// 推一次针成功
    /// </summary>
    public const string CURE_INJECT_ONE_TIMES_FINISH = "CureInjectOneTimesFinish";

    /// <summary>
    /// 选中按摩器
    /// </summary>
    public const string BATH_SELECT_ITEM = "SelectBathItem";

    /// <summary>
    /// 吃食物成功
    /// </summary>
    public const string FINISH_EAT_FOOD = "CurefoodSuccess";

    //BathSuccess电动牙刷刷牙成功的Notification

    /// <summary>
    /// 刷牙成功
    /// </summary>
    public const string FINISH_BATH = "BathSuccess";
    //CurefoodFail

    /// <summary>
    /// 吃食物失败
    /// </summary>
    public const string CURE_FOOD_FAIL = "CurefoodFail";

    //CurebathSuccess成功注射药水

    /// <summary>
    /// 成功注射药水
    /// </summary>
    public const string CURE_BATH_SUCCESS = "CurebathSuccess";

    /// <summary>
    /// 修改金币数
    /// </summary>
    public const string CHANGE_COIN = "ChangeCoin";

    /// <summary>
    /// 解锁食物
    /// </summary>
    public const string CLICK_UNLOCK_FOOD = "ClickUnlockFood"; //解锁食物

    /// <summary>
    /// 精灵等级提升
    /// </summary>
    public const string PET_CHAR_LEVEL_UP = "PetCharLevelUp";

    /// <summary>
    /// 解锁洗手液
    /// </summary>
    public const string CLICK_UNLOCK_BATH = "ClickUnlockBath";//解锁洗护用品

    /// <summary>
    /// 获得食物
    /// </summary>
    public const string FOOD_GAIN = "FoodGain";//获得食物

    /// <summary>
    /// 气泡使用完毕
    /// </summary>
    public const string BUBBLE_FINISH = "BubbleFinish";//泡泡

    /// <summary>
    /// 主界面体力条更新
    /// </summary>
    public const string MAIN_UPDATE_ENERGY = "MainUpdateEnergy";

    /// <summary>
    /// 喂食完成
    /// </summary>
    public const string FEED_COMPLETE = "FeedComplete";

    /// <summary>
    /// 洗护完成
    /// </summary>
    public const string BATH_COMPLETE = "BathComplete";

    /// <summary>
    /// 治疗完成
    /// </summary>
    public const string CURE_COMPLETE = "CureComplete";

    /// <summary>
    /// 上厕所完成
    /// </summary>
    public const string TOILET_COMPLETE = "ToiletComplete";

    /// <summary>
    /// Sent by GameManager when the app is paused.
    /// </summary>
    public const string APP_PAUSE = "AppPause";

    /// <summary>
    /// Sent by GameManager when the app regains focus.
    /// </summary>
    public const string APP_FOCUS = "AppFocus";

    /// <summary>
    /// OTA文件下载完毕
    /// </summary>
    public const string DOWNLOAD_SUCC = "downloadSucc";


    /// <summary>
    /// 停止OTA
    /// </summary>
    public const string STOP_OTA = "StopOta";


    #region ble信令接受通知。

    /// <summary>
    /// 蓝牙连接成功
    /// </summary>
    public const string Ble_ConnectSucc = "Connect";

    /// <summary>
    /// 正在连接精灵
    /// </summary>
    public const string Ble_Connecting = "Connecting";

    /// <summary>
    /// 蓝牙连接断开
    /// </summary>
    public const string Ble_Disconnect = "Disconnect";

    /// <summary>
    /// 唤醒精灵
    /// </summary>
    public const string Ble_TurnOn_Pet = "TurnOnPet";

    /// <summary>
    /// 蓝牙开关开启
    /// </summary>
    public const string Ble_Set_Ble_On = "SetBleOn";

    /// <summary>
    /// 错误的精灵蓝牙
    /// </summary>
    public const string Ble_Wrong_Pet = "WrongPet";

    /// <summary>
    /// 没有发现精灵
    /// </summary>
    public const string Ble_No_Pet_Found = "NoPetFound";

    /// <summary>
    /// 接收到精灵UID
    /// </summary>
    public const string Ble_Receive_UID = "ReceiveUid";

    /// <summary>
    /// 接收精灵信息
    /// </summary>
    public const string Ble_Receive_CharInfo = "ReceiveCharInfo";

    /// <summary>
    /// 触摸精灵身体
    /// </summary>
    public const string Ble_Touch_Body = "TouchBody";

    /// <summary>
    /// 触摸精灵身体 离开
    /// </summary>
    public const string Ble_Touch_Body_Leave = "TouchBodyLeave";

    /// <summary>
    /// 录音成功
    /// </summary>
    public const string Ble_Recording_Succ = "RecordingSucc";

    /// <summary>
    /// 训练录音成功
    /// </summary>
    public const string Ble_Recording_Train_succ = "RecordingTrainSucc";

    /// <summary>
    /// 获得精灵版本號
    /// </summary>
    public const string Ble_Version = "version";

    /// <summary>
    /// 体重
    /// </summary>
    public const string Ble_Dizuo_Ready = "DizuoReady";

    /// <summary>
    /// 体重校准
    /// </summary>
    public const string Ble_Dizuo_Fail = "DizuoFail";
    #endregion
}
