/*
 * Runs the main screen of the pet game. On awake it finds its widgets and wires the button clicks.
 * On show it draws the four function gauges and the egg gauge from the pet's stored energy.
 * Entering a function saves the pre-change values in GameData and loads a scene or window. On
 * return, ResetWindow reads the function type and the energy change, and the gauge starts at its
 * old value. A completion message then flies a star to that gauge, where Plus or Minus animates
 * the change. A full function gauge wraps to empty and sends a star to the egg, and a full egg
 * starts EggCollect, which waits for two clicks before adding an egg to the player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;

/// <summary>
/// 主界面UI
/// </summary>
public class UIMain : UIBaseWindow, IView
{
    #region consts

    // 功能性条目减少时间
    private const float FUNCTION_ENERGY_REDUCE_TIME = 7200f;

    //功能恢复活力时间
    private const float REDUCE_ENERGY_STEP_TIME = 300f;

    //蛋动画进度条最高值
    private const float S_TOTALDIS = 110f;

    //蛋动画进度条最高值
    private const float B_TOTALDIS = 114.5f;

    //需要集满的gem数
    private const int EGG_CNT = 70;
    #endregion


    #region public fields

    //功能性条目按钮
    private GameObject feedBtn;
    private GameObject cureBtn;
    private GameObject bathBtn;
    private GameObject toiletBtn;
    private GameObject eggBtn;
    private GameObject shopBtn;
    private GameObject soundBtn;

    //功能性条目的裁剪面板
    private UIPanel feedMaskPan;
    private UIPanel cureMaskPan;
    private UIPanel bathMaskPan;
    private UIPanel toiletMaskPan;
    private UIPanel eggMaskPan;

    //遮罩
    private GameObject mask;

    //蛋碎效果
    public GameObject eggBoomEff;

    //功能性条目的进度条
    private UISlider bathPro;
    private UISlider feedPro;
    private UISlider curePro;
    private UISlider toiletPro;
    private UISlider eggPro;

    //宠物信息UI
    private UILabel lblCoin;

    private UILabel lblName;

    private UILabel lblLevel;

    private UITexture headIcon;

    private UILabel lblChar;

    //界面上主要按钮（活动、商店、探索等）
    private GameObject topObj, menuObj;
    private GameObject btnBrood;
    private GameObject btnToy;
    private GameObject btnMessage;
    private GameObject btnSetting;
    private GameObject btnHelp;
    private GameObject btnTrain;

    //需要震动的动画obj
    private GameObject shake_1, shake_2, shake_r1, shake_r2;

    /// <summary>
    /// 测试按钮
    /// </summary>
    // 增加功能性条目按钮
    public GameObject plusBtn;
    //减少功能性条目按钮
    public GameObject minusBtn;
    //功能性条目条目变化输入框
    public UIInput energyInput;
    public Transform effectEnergy;

    //背景动画
    private Transform skyBG1, skyBG2;

    private float smooth = 2.0f;
    /// <summary>
    /// InitWindowOnAwake multiplies this by skyFlowDir, so it becomes +1280 or -1280 and serves as
    /// the wrap threshold in LateUpdate for either direction.
    /// </summary>
    private float skyMaxX = 1280f;

    //背景飘动
    private int skyFlowDir = 1;

    /// <summary>
    /// Picked once on awake between minfSpeed and maxfSpeed and shared by both sky layers and both
    /// clouds, so they all drift together.
    /// </summary>
    private float flowSpeed;
    private float minfSpeed = 0.08f;
    private float maxfSpeed = 0.15f;
    #endregion


    #region prive fields

    //宠物类型衣服颜色
    private List<int> colorList = new List<int>()
    {
        0xffffff,
        0xff66ff,
        0xffff99,
        0xffccff,
        0xcc00cc
    };

    //宠物类型衣服颜色2
    private List<int> colorList_2 = new List<int>()
    {
        0x1234a4,
        0x123462,
        0x412e33,
        0x2112b1,
        0x541444
    };

    public Color[] colors =
    {
        Color.red,
        Color.yellow,
        Color.green
    };

    //统计相关字典
    private Dictionary<string, string> dict = new Dictionary<string, string>();

    /// <summary>
    /// InitFunEnergy fills this for FunType 1 to 5. SetEnergyColor tints materials 0 and 1 of each
    /// entry, so each renderer needs at least two materials.
    /// </summary>
    private Dictionary<FunType, Material[]> energyMaterials = new Dictionary<FunType, Material[]>();
    /// <summary>
    /// Registered in ShowWindow and removed in both hide methods. OnMessage switches on these same
    /// strings, so a name added here also needs a case there.
    /// </summary>
    private List<string> MessageList = new List<string>() { "PetCharLevelUp", "MainUpdateEnergy", "FeedComplete", "BathComplete",
		"CureComplete", "ToiletComplete", "DizuoReady", "DizuoFail" };
    #endregion


    #region animation setting

    //蛋破动画相关参数
    private bool isEggEnable = false;

    public float STAR_MOVE_SPEED = 0.4f;
    /// <summary>
    /// Used in MoveToEggContainer as units per second, because it is multiplied by Time.deltaTime
    /// each frame.
    /// </summary>
    public float STAR_MOVE_TO_EGG_SPEED = 0.6f;
    /// <summary>
    /// Height scale for the star's hop: the yCurve sample is multiplied by this and applied to the
    /// star's Eff child.
    /// </summary>
    public float Y_CARDINAL = 100f;
    public AnimationCurve xCurve;
    /// <summary>
    /// Sampled at twice the elapsed seconds, so the curve's 0 to 1 span covers the first half
    /// second of the flight.
    /// </summary>
    public AnimationCurve yCurve;
    /// <summary>
    /// Set by CheckDizuo and run by the DizuoReady message. A CheckDizuo call with a null callback
    /// keeps the previously stored one.
    /// </summary>
    private Action dizuoCallback;

    #endregion


    /// <summary>
    /// 功能性条目的类型
    /// </summary>
    public enum FunType
    {
        /// <summary>
        /// Values 1 to 5 are cast from loop indexes in InitFunEnergy and SetEnergyColor. For the
        /// four functions, energyList and isWatchingTutoriaArr use index value minus one: Bath 0,
        /// Feed 1, Cure 2, Toilet 3.
        /// </summary>
        None = 0,
        Fun_Bath = 1,
        Fun_Feed = 2,
        Fun_Cure = 3,
        Fun_Toilet = 4,
        Egg = 5,
    }

    //功能性条目变化颜色值
    private Color color_l = Color.white;

    private Color color_r = Color.black;
    private Color color;

    /// <summary>
    /// Divisor for the per-frame steps in Plus and Minus. DoEnergyChange sets it to the function's
    /// change total before starting them, and DoTest leaves the current value.
    /// </summary>
    private int totalValue = 100;

    /// <summary>
    /// Resting pose of the egg pieces. EggCollect records it, and the egg click handler puts the
    /// pieces back to it.
    /// </summary>
    private Vector3 originPosition_1, originPosition_2;
    private Quaternion originRotation;
    /// <summary>
    /// Subtracted from the shake intensity each frame. With intensity 20 and decay 0.002, a burst
    /// lasts 10000 frames before EggCollect resets it.
    /// </summary>
    public float shake_decay = 0.002f;
    public float shake_intensity = 20f;

    /// <summary>
    /// True while EggCollect shakes the egg. The egg click handler clears it, which breaks the egg.
    /// </summary>
    private bool waitForEggBoom;
    /// <summary>
    /// True while the broken egg waits to be collected. The next egg click clears it, and
    /// EggCollect then records the egg.
    /// </summary>
    private bool waitForCollectEgg;

    private List<int> cPoints = new List<int>() { 0, 0, 0, 0, 0 };

    /// <summary>
    /// Gauge that the star and fill animations act on. It is set from window data in ResetWindow or
    /// by the plus and minus buttons.
    /// </summary>
    private FunType functionType;
    /// <summary>
    /// Signed energy change passed in when returning from a function: positive runs Plus, negative
    /// runs Minus, and zero animates nothing.
    /// </summary>
    private int energyVal;
    /// <summary>
    /// True when the incoming gain will fill the function gauge, so the egg gauge is drawn at its
    /// pre-change value until the star reaches it.
    /// </summary>
    private bool eggEnergyChange;
    /// <summary>
    /// Makes ResetWindow add its OnStart tween setup only once, because the handler stays attached
    /// across shows.
    /// </summary>
    private bool showInit;

    public override void ShowWindow()
    {
        base.ShowWindow();
        // The stored energy decrease is applied only on the first show in a session, before the
        // gauges are read from the pet.
        if (GameData.isFirstShowMainWindow)
        {
            EnergyDecreaseUtility.instance.ExcuteAllDecrease();
            GameData.isFirstShowMainWindow = false;
        }
        ARManager.instance.StopPetCollider();
        SoundManager.instance.PlayingBackMusic(SoundManager.BgmType.BGM_MAIN);
        // The AR camera clears to a solid color and gets depth -1, so cameras with a higher depth
        // render over it.
        ARManager.instance.arcam.clearFlags = CameraClearFlags.Color;
        ARManager.instance.arcam.depth = -1;

        // Messages are registered before the gauges are drawn, so completion messages sent after
        // the show reach OnMessage.
        RegisterMessage(this, MessageList);

        // A nonzero energyVal makes the changed gauge start at its pre-change value;
        // eggEnergyChange does the same for the egg.
        InitFunEnergy(energyVal != 0, eggEnergyChange);
        UpdatePetInf();
    }

    /// <summary>
    /// 初始化每个功能性条目的值
    /// </summary>
    private void InitFunEnergy(bool funEnergyChange = false, bool eggEnergyChange = false)
    {
        // The mask is hidden first and is shown again only when the egg is already full.
        mask.SetActive(false);
        // energyList holds bath, feed, cure and toilet in indexes 0 to 3.
        List<int> todayEnergy = GameData.curPlayer.mPet.energyList;
        //设置shader参数
        for (int i = 1; i < 6; i++)
        {
            // Looked up by scene path on every call, so EffectCam_1 to EffectCam_5 must exist when
            // the window shows. FunType i uses EffectCam_i.
            energyMaterials[(FunType)i] = GameObject.Find("EffectCam_" + i + "/Effect_Energy_1/Effect_Energy").GetComponent<MeshRenderer>().materials;
        }

        //设置每个条目的值
        bathMaskPan.clipOffset += new Vector2(0, S_TOTALDIS * (1f * todayEnergy[0] / GameData.GetChangeTotalValue(FunType.Fun_Bath)) - bathMaskPan.clipOffset.y);
        // Each panel's clip y is set to S_TOTALDIS times the fraction of the function total.
        // Adding the target minus the current y leaves y at the target, for example energy 50 of
        // 100 gives y = 55.
        Debug.Log(S_TOTALDIS * (1f * todayEnergy[1] / GameData.GetChangeTotalValue(FunType.Fun_Feed)));
        feedMaskPan.clipOffset += new Vector2(0, S_TOTALDIS * (1f * todayEnergy[1] / GameData.GetChangeTotalValue(FunType.Fun_Feed)) - feedMaskPan.clipOffset.y);
        cureMaskPan.clipOffset += new Vector2(0, S_TOTALDIS * (1f * todayEnergy[2] / GameData.GetChangeTotalValue(FunType.Fun_Cure)) - cureMaskPan.clipOffset.y);
        toiletMaskPan.clipOffset += new Vector2(0, S_TOTALDIS * (1f * todayEnergy[3] / GameData.GetChangeTotalValue(FunType.Fun_Toilet)) - toiletMaskPan.clipOffset.y);
        // The egg panel uses the larger B_TOTALDIS and the egg total instead of a function total.
        eggMaskPan.clipOffset += new Vector2(0, B_TOTALDIS * (1f * GameData.curPlayer.mPet.eggEnergy / GameData.GetTotalEggEnergy()) - eggMaskPan.clipOffset.y);

        //设置进度条
        bathPro.value = 0.085f + 0.765f * todayEnergy[0] / GameData.GetChangeTotalValue(FunType.Fun_Bath);
        // Function sliders map energy into 0.085 to 0.85: empty is 0.085, full is 0.85, and half
        // of 100 gives 0.085 + 0.3825 = 0.4675. Plus and Minus stop at the edges of this range.
        feedPro.value = 0.085f + 0.765f * todayEnergy[1] / GameData.GetChangeTotalValue(FunType.Fun_Feed);
        curePro.value = 0.085f + 0.765f * todayEnergy[2] / GameData.GetChangeTotalValue(FunType.Fun_Cure);
        toiletPro.value = 0.085f + 0.765f * todayEnergy[3] / GameData.GetChangeTotalValue(FunType.Fun_Toilet);
        // The egg slider uses the whole 0 to 1 range, unlike the function sliders.
        eggPro.value = 1f * GameData.curPlayer.mPet.eggEnergy / GameData.GetTotalEggEnergy();
        // The changed gauge is drawn again from GameData.preFunValue, so it starts where it stood
        // before the function and the later Plus or Minus moves it. The pan lookup returns null
        // for None, which skips this.
        if (funEnergyChange && GetFunctionChangePan(functionType) != null)
        {
            GetFunctionChangePan(functionType).clipOffset += new Vector2(0, S_TOTALDIS * (1f * GameData.preFunValue / GameData.GetChangeTotalValue(functionType)) - GetFunctionChangePan(functionType).clipOffset.y);
            GetFunctionChangePro(functionType).value = 0.085f + 0.765f * GameData.preFunValue / GameData.GetChangeTotalValue(functionType);
        }
        // With an egg change pending, the egg is drawn from preEggEnergyValue and is filled later
        // by EggEnergyPlus.
        if (eggEnergyChange)
        {
            eggMaskPan.clipOffset += new Vector2(0, B_TOTALDIS * (1f * GameData.preEggEnergyValue / GameData.GetTotalEggEnergy()) - eggMaskPan.clipOffset.y);
            eggPro.value = 1f * GameData.preEggEnergyValue / GameData.GetTotalEggEnergy();
        }
        else
        {
            // Collection starts here only when the egg is already full at show time. An egg that
            // fills during a change starts collection at the end of EggEnergyPlus instead.
            if (GameData.curPlayer.mPet.eggEnergy == GameData.GetTotalEggEnergy())
            {
                Debug.Log("该下蛋了！");
                isEggEnable = true;
                mask.SetActive(true);
                // Stopping by name first keeps a single EggCollect running.
                StopCoroutine("EggCollect");
                StartCoroutine("EggCollect");
            }
        }
        Debug.Log("InitColor");
        // Runs after every offset is set, because the tint is computed from the panels' clip y.
        SetEnergyColor();
    }
    public override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        switch (message.Name)
        {
            case "PetCharLevelUp":
                // A level-up redraws every gauge without the change flags, so the gauges jump to
                // their stored values, then refreshes the pet labels.
                InitFunEnergy();
                UpdatePetInf();
                break;
            case "MainUpdateEnergy":
                InitFunEnergy();
                break;
            case "FeedComplete":
            case "BathComplete":
            case "CureComplete":
            case "ToiletComplete":
                // All four completions take one path; the target gauge comes from functionType,
                // which ResetWindow set.
                FunctionCompleteMove();
                break;
            case "DizuoReady":
                // Acts only if a check stored a callback. It also stops the waiting CheckDizuo, so
                // the timeout message does not appear.
                if (dizuoCallback != null)
                {
                    dizuoCallback();
                    StopCoroutine("CheckDizuo");
                }
                break;
            case "DizuoFail":
                // Shows a message box whose button closes it and ends any pending check.
                UIManager.GetInstance().ShowMessageBox("请把恰比精灵放在窝里", "OK", a =>
                {
                    UIManager.GetInstance().CloseMessageBox();
                    StopCoroutine("CheckDizuo");
                }, Vector3.zero);
                break;
        }
    }
    /// <summary>
    /// 功能性条目完成是体力向条目运动
    /// </summary>
    void FunctionCompleteMove()
    {
        // The star flight starts only from the fade effect's hide callback, after the fade is
        // gone.
        UIManager.GetInstance().HideFadeInOutEff(() =>
        {
            StartCoroutine("MoveToFunSlider");
        });
    }

    /// <summary>
    /// Hops the shared energy star in place for 1.5 seconds, then flies it to the changed gauge,
    /// plays a burst there and applies the energy change.
    /// </summary>
    IEnumerator MoveToFunSlider()
    {
        float startTime = Time.time;
        UIManager.GetInstance().ShowStar();
        // functionType must name one of the five gauges here, or there is no target transform.
        Transform target = GetFunctionChangePro(functionType).transform;
        Transform src = UIManager.GetInstance().energyStar.transform;
        Transform eff = GameUtility.FindDeepChild<Transform>(src.gameObject, "Eff");
        // Flight speed is twice the start distance per second, so the flight takes about half a
        // second whatever the distance.
        float dis = Vector3.Distance(src.position, target.position);
        float jumpTime = 1.5f;
        while (jumpTime > 0)
        {
            jumpTime -= Time.deltaTime;
            // The hop moves the Eff child, which leaves the star's own position free for the
            // flight.
            eff.localPosition = new Vector3(0, Y_CARDINAL * yCurve.Evaluate((Time.time - startTime) * 2f), 0);
            yield return 0;
        }
        // Exact equality ends the loop: MoveTowards returns the target itself once the remaining
        // distance is within one step.
        while (src.position != target.position)
        {
            UIManager.GetInstance().energyStar.transform.position = Vector3.MoveTowards(src.position,
                                                                                    target.position,
                                                                                   Time.deltaTime * 2.0f * dis);
            eff.localPosition = new Vector3(0, Y_CARDINAL * yCurve.Evaluate((Time.time - startTime) * 2f), 0);
            yield return 0;
        }
        UIManager.GetInstance().HideStar();
        GameObject starBoomPrefab = Resources.Load("Prefabs/Effect_StarBoom") as GameObject;
        GameObject starEff = Instantiate(starBoomPrefab, target.position, Quaternion.identity);
        starEff.transform.position = target.position;
        // The gauge only starts moving after the star has arrived.
        DoEnergyChange();
        Debug.Log("move complete");
        yield return 0;

    }

    /// <summary>
    /// Runs when a function gauge fills. The star starts on that gauge's slider and flies to the
    /// egg panel, and EggEnergyPlus then adds one egg point.
    /// </summary>
    IEnumerator MoveToEggContainer()
    {
        UIManager.GetInstance().ShowStar();
        Transform target = eggMaskPan.transform;
        UIManager.GetInstance().energyStar.transform.position = GetFunctionChangePro(functionType).transform.position;
        Transform src = UIManager.GetInstance().energyStar.transform;
        while (src.position != target.position)
        {
            UIManager.GetInstance().energyStar.transform.position = Vector3.MoveTowards(src.position, target.position, Time.deltaTime * STAR_MOVE_TO_EGG_SPEED);
            yield return 0;
        }
        UIManager.GetInstance().HideStar();
        GameObject starBoomPrefab = Resources.Load("Prefabs/Effect_StarBoom") as GameObject;
        GameObject starEff = Instantiate(starBoomPrefab, target.position, Quaternion.identity);
        // This burst is parented under the window, unlike the one in MoveToFunSlider.
        starEff.transform.parent = transform;
        starEff.transform.position = target.position;
        StartCoroutine("EggEnergyPlus");
        Debug.Log("move to egg complete");
        yield return 0;
    }


    /// <summary>
    /// 更新petInfo
    /// </summary>
    private void UpdatePetInf()
    {
        // Coin, type name, level for the current type, pet name and head icon are all read from
        // GameData.curPlayer. The icon is loaded by its iconID.
        lblCoin.text = GameData.curPlayer.coin.ToString();
        lblChar.text = GameData.curPlayer.mPet.GetCharName(GameData.curPlayer.mPet.charType);
        lblLevel.text = "LV:" + GameData.curPlayer.mPet.GetLvByType(GameData.curPlayer.mPet.charType);
        lblName.text = GameData.curPlayer.mPet.name;
        headIcon.mainTexture = Resources.Load("Texture/HeadIcon/TX_" + GameData.curPlayer.mPet.iconID) as Texture;
    }

    /// <summary>
    /// 瞬间关闭当前UI
    /// </summary>
    public override void HideWindowDirectly()
    {
        // Both hide paths do the same cleanup: stop listening, stop every animation and check, and
        // hide the star, which UIManager owns and would otherwise stay on screen.
        RemoveMessage(this, MessageList);
        base.HideWindowDirectly();
        StopAllCoroutines();
        UIManager.GetInstance().HideStar();
    }

    /// <summary>
    /// 关闭当前UI界面
    /// </summary>
    /// <param name="action"></param>
    public override void HideWindow(Action action = null)
    {
        RemoveMessage(this, MessageList);
        base.HideWindow(action);
        StopAllCoroutines();
        UIManager.GetInstance().HideStar();
    }
    /// <summary>
    /// 初始化UI界面，包括组件赋值和逻辑绑定
    /// </summary>
    public override void InitWindowOnAwake()
    {
        // windowID is set before the base awake setup runs.
        windowID = WindowID.WindowID_Main;
        base.InitWindowOnAwake();
        //脚本初始化，UI数据等

        //组件赋值
        InitWindowData();

        // Every path is searched below this window's gameObject, so renaming a child in the prefab
        // breaks the matching lookup.
        topObj = GameUtility.FindDeepChild(gameObject, "BtnPan/Top").gameObject;
        menuObj = GameUtility.FindDeepChild(gameObject, "BtnPan/Menu").gameObject;

        // These are the egg pieces that EggCollect shakes and the egg click handler puts back.
        shake_1 = GameUtility.FindDeepChild(gameObject, "Egg/PanelEgg").gameObject;
        shake_2 = GameUtility.FindDeepChild(gameObject, "Egg/EggPan").gameObject;
        shake_r1 = GameUtility.FindDeepChild(gameObject, "Egg/EggPan/BtnEgg/Sprite").gameObject;
        shake_r2 = GameUtility.FindDeepChild(gameObject, "Egg/PanelEgg/energy").gameObject;

        feedBtn = GameUtility.FindDeepChild(gameObject, "BtnFeed").gameObject;
        cureBtn = GameUtility.FindDeepChild(gameObject, "BtnCure").gameObject;
        bathBtn = GameUtility.FindDeepChild(gameObject, "BtnBath").gameObject;
        toiletBtn = GameUtility.FindDeepChild(gameObject, "BtnToilet").gameObject;
        eggBtn = GameUtility.FindDeepChild(gameObject, "Egg").gameObject;
        shopBtn = GameUtility.FindDeepChild(gameObject, "BtnPan/BtnShop").gameObject;
        soundBtn = GameUtility.FindDeepChild(gameObject, "BtnPan/BtnSound").gameObject;
        feedMaskPan = GameUtility.FindDeepChild<UIPanel>(gameObject, "PanelFeed");
        cureMaskPan = GameUtility.FindDeepChild<UIPanel>(gameObject, "PanelCure");
        bathMaskPan = GameUtility.FindDeepChild<UIPanel>(gameObject, "PanelBath");
        toiletMaskPan = GameUtility.FindDeepChild<UIPanel>(gameObject, "PanelToilet");
        eggMaskPan = GameUtility.FindDeepChild<UIPanel>(gameObject, "Egg/PanelEgg");

        mask = GameUtility.FindDeepChild(gameObject, "Egg/EggPan/mask").gameObject;

        bathPro = GameUtility.FindDeepChild<UISlider>(gameObject, "BtnPan/BtnBath/energyPro");
        feedPro = GameUtility.FindDeepChild<UISlider>(gameObject, "BtnPan/BtnFeed/energyPro");
        curePro = GameUtility.FindDeepChild<UISlider>(gameObject, "BtnPan/BtnCure/energyPro");
        toiletPro = GameUtility.FindDeepChild<UISlider>(gameObject, "BtnPan/BtnToilet/energyPro");
        // The egg slider sits on the egg button itself.
        eggPro = GameUtility.FindDeepChild<UISlider>(gameObject, "Egg/EggPan/BtnEgg");


        btnToy = GameUtility.FindDeepChild(gameObject, "BtnPan/Menu/BtnToy").gameObject;
        btnHelp = GameUtility.FindDeepChild(gameObject, "BtnPan/Menu/BtnHelp").gameObject;
        btnBrood = GameUtility.FindDeepChild(gameObject, "BtnPan/Menu/BtnBrood").gameObject;
        btnMessage = GameUtility.FindDeepChild(gameObject, "BtnPan/Menu/BtnMessage").gameObject;
        btnSetting = GameUtility.FindDeepChild(gameObject, "BtnPan/Menu/BtnSetting").gameObject;
        btnTrain = GameUtility.FindDeepChild(gameObject, "BtnPan/Menu/BtnTrain").gameObject;

        lblChar = GameUtility.FindDeepChild<UILabel>(gameObject, "BtnPan/Top/CharacterBg/Character");
        lblLevel = GameUtility.FindDeepChild<UILabel>(gameObject, "BtnPan/Top/LevelBg/Level");
        lblCoin = GameUtility.FindDeepChild<UILabel>(gameObject, "BtnPan/Top/CoinBg/Coin");
        lblName = GameUtility.FindDeepChild<UILabel>(gameObject, "BtnPan/Top/NameBg/Name");
        headIcon = GameUtility.FindDeepChild<UITexture>(gameObject, "BtnPan/Top/HeadBg/HeadImg");

        skyBG1 = GameUtility.FindDeepChild(gameObject, "FG1");
        skyBG2 = GameUtility.FindDeepChild(gameObject, "FG2");
        // Random.Range with ints leaves out the maximum, so it returns -1 or 0. A 0 gives
        // direction 1 and a -1 gives -1.
        skyFlowDir = UnityEngine.Random.Range(-1, 1) == 0 ? 1 : -1;
        flowSpeed = UnityEngine.Random.Range(minfSpeed, maxfSpeed);
        // The threshold takes the sign of the direction, so LateUpdate can compare against it on
        // either side.
        skyMaxX *= skyFlowDir;
        // Integer ranges leave out the maximum, so the clouds get start values in 0 to 449 and 450
        // to 899, which keeps them apart.
        GameUtility.FindDeepChild<Cloud>(gameObject, "flowcloud/fcloud1").Init(skyFlowDir, flowSpeed, UnityEngine.Random.Range(0, 450));
        GameUtility.FindDeepChild<Cloud>(gameObject, "flowcloud/fcloud2").Init(skyFlowDir, flowSpeed, UnityEngine.Random.Range(450, 900));


        // The sprite reflects the saved music setting, where 1 means on.
        soundBtn.GetComponent<UISprite>().spriteName = SoundManager.instance.isBgMusicOn == 1 ? "sound_on" : "sound_off";


        //测试按钮时间

        UIEventListener.Get(btnToy).onClick = delegate (GameObject go) { UIManager.GetInstance().ShowWindow(WindowID.WindowID_ToyBox); };
        UIEventListener.Get(btnHelp).onClick = delegate (GameObject go) { UIManager.GetInstance().ShowWindow(WindowID.Window_Tutorial); };
        // Shows a coming-soon message box that closes on its button.
        UIEventListener.Get(btnMessage).onClick = delegate (GameObject go) { UIManager.GetInstance().ShowMessageBox("即将推出，敬请期待！", "确定", a => UIManager.GetInstance().CloseMessageBox(), Vector3.zero); };
        UIEventListener.Get(btnSetting).onClick = delegate (GameObject go) { UIManager.GetInstance().ShowWindow(WindowID.WindowID_Setting); };
        UIEventListener.Get(btnTrain).onClick = delegate (GameObject go) { UIManager.GetInstance().ShowWindow(WindowID.WindowID_Train); };
        // Opens the hatching window and a navigation window. The navigation callback reopens Main
        // with null data, so no energy change is animated.
        UIEventListener.Get(btnBrood).onClick = delegate (GameObject go)
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Hatching);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData(new object[] { 0, new Action(() =>
            {
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
            }) }));
        };

        // The first click while shaking finds isEggEnable true, clears waitForEggBoom and restores
        // the pose, which ends the shake loop. The second click finds waitForEggBoom false and
        // clears waitForCollectEgg, which lets EggCollect record the egg.
        UIEventListener.Get(eggBtn).onClick = delegate (GameObject go)
        {
            if (!waitForEggBoom)
            {
                if (waitForCollectEgg)
                {
                    waitForCollectEgg = false;
                }
            }
            if (isEggEnable)
            {
                waitForEggBoom = false;
                shake_1.transform.localPosition = originPosition_1;
                shake_2.transform.localPosition = originPosition_2;
                shake_r1.transform.rotation = shake_r2.transform.rotation = originRotation;
            }
        };
        // Sends a star from the feed gauge to the egg, as a full feed gauge does.
        UIEventListener.Get(plusBtn).onClick = delegate (GameObject go)
        {
            functionType = FunType.Fun_Feed;
            StartCoroutine("MoveToEggContainer");
        };
        // Runs the full star flight to the toilet gauge, which then applies the current energyVal.
        UIEventListener.Get(minusBtn).onClick = delegate (GameObject go)
        {
            functionType = FunType.Fun_Toilet;
            StartCoroutine("MoveToFunSlider");
        };

        UIEventListener.Get(shopBtn).onClick = delegate (GameObject go)
        {
            Debug.Log("ShopClick");
            PlatformTools.ShopJump(string.Empty, "https://shop.example/");
        };

        // Flips the music flag between 1 and 0 and swaps the icon to match.
        UIEventListener.Get(soundBtn).onClick = delegate (GameObject go)
        {
            SoundManager.instance.isBgMusicOn = SoundManager.instance.isBgMusicOn == 1 ? 0 : 1;
            soundBtn.GetComponent<UISprite>().spriteName = SoundManager.instance.isBgMusicOn == 1 ? "sound_on" : "sound_off";
        };
        // Feed, bath and cure first run the CheckDizuo check, and their Enter method runs only
        // when DizuoReady arrives. Restarting by name drops any earlier pending check.
        UIEventListener.Get(feedBtn).onClick = delegate (GameObject go)
        {
            StopCoroutine("CheckDizuo");
            StartCoroutine("CheckDizuo", (Action)EnterFoodFun);
        };

        UIEventListener.Get(bathBtn).onClick = delegate (GameObject go)
        {
            StopCoroutine("CheckDizuo");
            StartCoroutine("CheckDizuo", (Action)EnterBathFun);
        };

        UIEventListener.Get(cureBtn).onClick = delegate (GameObject go)
        {
            StopCoroutine("CheckDizuo");
            StartCoroutine("CheckDizuo", (Action)EnterCureFun);
        };

        // The toilet skips the check and enters at once. Its button is looked up again by name
        // instead of through toiletBtn.
        UIEventListener.Get(GameUtility.FindDeepChild(gameObject, "BtnToilet").gameObject).onClick = delegate (GameObject go)
        {
            EnterToiletFun();
        };
    }

    /// <summary>
    /// Two sky layers 1280 apart leapfrog each other. When one passes skyMaxX in the flow
    /// direction, it is placed 1280 behind the other. With direction 1, a layer at x 1281 jumps to
    /// the other's x minus 1280.
    /// </summary>
    private void LateUpdate()
    {
        skyBG1.Translate(Vector3.right * skyFlowDir * flowSpeed * Time.deltaTime);
        skyBG2.Translate(Vector3.right * skyFlowDir * flowSpeed * Time.deltaTime);
        // The else branches move at most one layer per frame.
        if (skyFlowDir == 1)
        {
            if (skyBG1.localPosition.x > skyMaxX)
            {
                skyBG1.localPosition = skyBG2.localPosition - 1280 * Vector3.right;
            }
            else if (skyBG2.localPosition.x > skyMaxX)
            {
                skyBG2.localPosition = skyBG1.localPosition - 1280 * Vector3.right;
            }
        }
        else
        {
            if (skyBG1.localPosition.x < skyMaxX)
            {
                skyBG1.localPosition = skyBG2.localPosition + 1280 * Vector3.right;
            }
            else if (skyBG2.localPosition.x < skyMaxX)
            {
                skyBG2.localPosition = skyBG1.localPosition + 1280 * Vector3.right;
            }
        }
    }

    /// <summary>
    /// 功能性条目点击事件处理函数
    /// </summary>
    private void EnterBathFun()
    {
        // A zero in this flag shows the guide window first, and the same entry steps then run from
        // its callback. Otherwise they run at once.
        if (GameData.curPlayer.isWatchingTutoriaArr[0] == 0)
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Guide, new ShowWindowData(new object[] { FunType.Fun_Bath, new Action(() =>
            {
                // The pre-change values are saved just before leaving, so on return InitFunEnergy
                // can draw from them and Plus can cap the gain.
                GameData.preFunValue = GameData.curPlayer.mPet.energyList[0];
                GameData.preEggEnergyValue = GameData.curPlayer.mPet.eggEnergy;
                // The AR setup, bath window, decrease stop and analytics run in the load callback,
                // after the scene has loaded.
                GameManager.Instance.LoadGameScene("BathScene", () =>
                {
                    ARManager.instance.InitAR();
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Bath, new ShowWindowData(true));
                    // Bath energy stops decreasing while the player is in the bath scene.
                    EnergyDecreaseUtility.instance.StopDecrease(FunType.Fun_Bath);
                    // dict is shared by all entry methods, so it is cleared before each analytics
                    // event.
                    dict.Clear();
                    dict["功能名称"] = "洗澡功能";
                    Umeng.Analytics.Event("functions_enter_cnt", dict);
                }, false, true);
            }) }));
        }
        else
        {
            GameData.preFunValue = GameData.curPlayer.mPet.energyList[0];
            GameData.preEggEnergyValue = GameData.curPlayer.mPet.eggEnergy;
            GameManager.Instance.LoadGameScene("BathScene", () =>
            {
                ARManager.instance.InitAR();
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Bath, new ShowWindowData(true));
                EnergyDecreaseUtility.instance.StopDecrease(FunType.Fun_Bath);
                dict.Clear();
                dict["功能名称"] = "洗澡功能";
                Umeng.Analytics.Event("functions_enter_cnt", dict);
            }, false, true);
        }
    }

    private void EnterFoodFun()
    {
        // Same flow as bath, using index 1 for feed and the FeedScene.
        if (GameData.curPlayer.isWatchingTutoriaArr[1] == 0)
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Guide, new ShowWindowData(new object[] { FunType.Fun_Feed, new Action(() =>
            {
                GameData.preFunValue = GameData.curPlayer.mPet.energyList[1];
                GameData.preEggEnergyValue = GameData.curPlayer.mPet.eggEnergy;
                GameManager.Instance.LoadGameScene("FeedScene", () =>
                {
                    ARManager.instance.InitAR();
                // Feed starts AR but then stops the device camera and tracking, and opens food
                // selection instead of a function window.
                ARManager.instance.StopDeviceCamera();
                ARManager.instance.StopTrack();
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_FoodSelect);
                    EnergyDecreaseUtility.instance.StopDecrease(FunType.Fun_Feed);
                    dict.Clear();
                    dict["功能名称"] = "喂食功能";
                    Umeng.Analytics.Event("functions_enter_cnt", dict);
                }, false, true);
            }) }));
        }
        else
        {
            GameData.preFunValue = GameData.curPlayer.mPet.energyList[1];
            GameData.preEggEnergyValue = GameData.curPlayer.mPet.eggEnergy;
            GameManager.Instance.LoadGameScene("FeedScene", () =>
                {
                    ARManager.instance.InitAR();
                ARManager.instance.StopDeviceCamera();
                ARManager.instance.StopTrack();
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_FoodSelect);
                    EnergyDecreaseUtility.instance.StopDecrease(FunType.Fun_Feed);
                    dict.Clear();
                    dict["功能名称"] = "喂食功能";
                    Umeng.Analytics.Event("functions_enter_cnt", dict);
                }, false, true);
        }
    }

    private void EnterToiletFun()
    {
        // Same guide check, using index 3 for the toilet.
        if (GameData.curPlayer.isWatchingTutoriaArr[3] == 0)
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Guide, new ShowWindowData(new object[] { FunType.Fun_Toilet, new Action(() =>
            {
                GameData.preFunValue = GameData.curPlayer.mPet.energyList[3];
                GameData.preEggEnergyValue = GameData.curPlayer.mPet.eggEnergy;
                EnergyDecreaseUtility.instance.StopDecrease(FunType.Fun_Toilet);
                // Main is hidden before the navigation window opens. That window's callback loads
                // MainScene, reopens Main with null data and starts the toilet decrease again.
                UIManager.GetInstance().HideWindow(WindowID.WindowID_Main);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData(new object[] { 0, new Action(() =>
                 {
                     GameManager.Instance.LoadGameScene("MainScene", () =>
                 {
                     UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
                     EnergyDecreaseUtility.instance.DoEnergyDecrease(FunType.Fun_Toilet);
                 }, false, true);
                 }) }));
                // The ToiletScene must contain an object named cesuo that has a Toilet component.
                GameManager.Instance.LoadGameScene("ToiletScene", () =>
                {
                    GameObject.Find("cesuo").GetComponent<Toilet>().Init(false);
                    dict.Clear();
                    dict["功能名称"] = "厕所功能";
                    Umeng.Analytics.Event("functions_enter_cnt", dict);
                }, false, true);
            }) }));
        }
        else
        {
            GameData.preFunValue = GameData.curPlayer.mPet.energyList[3];
            GameData.preEggEnergyValue = GameData.curPlayer.mPet.eggEnergy;
            EnergyDecreaseUtility.instance.StopDecrease(FunType.Fun_Toilet);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_Main);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData(new object[] { 0, new Action(() =>
            {
                GameManager.Instance.LoadGameScene("MainScene", () =>
                {
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
                    EnergyDecreaseUtility.instance.DoEnergyDecrease(FunType.Fun_Toilet);
                }, false, true);
            }) }));
            GameManager.Instance.LoadGameScene("ToiletScene", () =>
            {
                GameObject.Find("cesuo").GetComponent<Toilet>().Init(false);
                dict.Clear();
                dict["功能名称"] = "厕所功能";
                Umeng.Analytics.Event("functions_enter_cnt", dict);
            }, false, true);
        }
    }

    private void EnterCureFun()
    {
        // Cure loads no scene; it stops the cure decrease and opens the scan window over the
        // current one.
        if (GameData.curPlayer.isWatchingTutoriaArr[2] == 0)
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Guide, new ShowWindowData(new object[] { FunType.Fun_Cure, new Action(() =>
            {
                GameData.preFunValue = GameData.curPlayer.mPet.energyList[2];
                GameData.preEggEnergyValue = GameData.curPlayer.mPet.eggEnergy;
                EnergyDecreaseUtility.instance.StopDecrease(FunType.Fun_Cure);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Cure_Scan);
            }) }));
        }
        else
        {
            GameData.preFunValue = GameData.curPlayer.mPet.energyList[2];
            GameData.preEggEnergyValue = GameData.curPlayer.mPet.eggEnergy;
            EnergyDecreaseUtility.instance.StopDecrease(FunType.Fun_Cure);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Cure_Scan);
        }
    }
    /// <summary>
    /// Clears the ready flag, sends a BLE command and waits about five seconds. If
    /// InternalMsgManager has not set the flag by then, it shows the failure message. A DizuoReady
    /// message stops it earlier and runs the stored callback.
    /// </summary>
    IEnumerator CheckDizuo(Action callback = null)
    {
        InternalMsgManager.instance.isDizuoReady = false;

        // PadRight fills the command out to 40 characters with '0'.
        PlatformTools.StartSendBLECommand("553700".PadRight(40, '0'));
        if (callback != null)
        {
            dizuoCallback = callback;
        }
        float stepTime = 5f;
        yield return new WaitForEndOfFrame();
        // The wait counts frame time, so it lasts five seconds of game time.
        while (stepTime > 0)
        {
            stepTime -= Time.deltaTime;
            yield return 0;
        }
        if (!InternalMsgManager.instance.isDizuoReady)
        {
            UIManager.GetInstance().ShowMessageBox("请把恰比精灵放在窝里", "OK", a =>
            {
                UIManager.GetInstance().CloseMessageBox();
                StopCoroutine("CheckDizuo");
            }, Vector3.zero);
        }
        yield return 0;
    }

    /// <summary>
    /// Counts FUNCTION_ENERGY_REDUCE_TIME (7200 seconds) of frame time while this component runs,
    /// then ends without any other action.
    /// </summary>
    IEnumerator StartFeedCD()
    {
        float cdTime = 0f;
        while (cdTime < FUNCTION_ENERGY_REDUCE_TIME)
        {
            cdTime += Time.deltaTime;
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Same countdown as StartFeedCD, without the final extra frame.
    /// </summary>
    IEnumerator StartBathCD()
    {
        float cdTime = 0f;
        while (cdTime < FUNCTION_ENERGY_REDUCE_TIME)
        {
            cdTime += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator StartCureCD()
    {
        float cdTime = 0f;
        while (cdTime < FUNCTION_ENERGY_REDUCE_TIME)
        {
            cdTime += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator StartToiletCD()
    {
        float cdTime = 0f;
        while (cdTime < FUNCTION_ENERGY_REDUCE_TIME)
        {
            cdTime += Time.deltaTime;
            yield return null;
        }
    }
    /// <summary>
    /// A type of 2 drains, and any other type fills, by value points over totalValue. Each start
    /// first stops the matching coroutine by name.
    /// </summary>
    public void DoTest(int type, int value)
    {
        if (type == 2)
        {
            functionType = FunType.Fun_Bath;
            StopCoroutine("Minus");
            StartCoroutine("Minus", new object[2] { feedMaskPan, value });
        }
        else
        {
            functionType = FunType.Fun_Bath;
            StopCoroutine("Plus");
            StartCoroutine("Plus", new object[2] { feedMaskPan, value });
        }
    }

    /// <summary>
    /// Sets totalValue to the function's change total, then starts Plus for a gain or Minus with
    /// the size of a loss. For example, energyVal -30 starts Minus with 30, and zero starts
    /// nothing.
    /// </summary>
    public void DoEnergyChange()
    {
        Debug.Log("AddEnergy is " + energyVal);
        if (functionType != FunType.None)
        {
            totalValue = GameData.GetChangeTotalValue(functionType);
        }

        if (energyVal > 0)
        {
            StopCoroutine("Plus");
            StartCoroutine("Plus", new object[2] { GetFunctionChangePan(functionType), energyVal });
        }
        else if (energyVal < 0)
        {
            StopCoroutine("Minus");
            StartCoroutine("Minus", new object[2] { GetFunctionChangePan(functionType), -energyVal });
        }
    }


    //设置条目进度时刻变化的颜色
    void SetEnergyColor()
    {
        // All five gauges are tinted each call. The fill fraction comes from clip y, divided by
        // B_TOTALDIS for the egg and by S_TOTALDIS for the others.
        for (int i = 1; i < 6; i++)
        {
            float p = 0f;
            if (i == 5)
            {
                p = GetFunctionChangePan((FunType)i).clipOffset.y / B_TOTALDIS;
            }
            else
            {
                p = GetFunctionChangePan((FunType)i).clipOffset.y / S_TOTALDIS;
            }
            // Each band rescales p to 0..1 inside itself. For example, p = 0.4 gives red to yellow
            // at 0.5.
            if (p < 0.3f)
            {
                color_l = Color.red;
                color_r = Color.red;
                p = p / 0.3f;
            }
            else if (p >= 0.3f && p < 0.5f)
            {
                color_l = Color.red;
                color_r = Color.yellow;
                p = (p - 0.3f) / 0.2f;
            }
            else if (p >= 0.5f && p < 0.75f)
            {
                color_l = Color.yellow;
                color_r = Color.blue;
                p = (p - 0.5f) / 0.25f;
            }
            else if (p >= 0.75f)
            {
                color_l = Color.blue;
                color_r = Color.green;
                p = (p - 0.75f) / 0.25f;
            }

            // Color.Lerp clamps p to 0..1, so a fraction above 1 stays green.
            color = Color.Lerp(color_l, color_r, p);
            // Alpha is forced to 1 because the band colors are lerped together with their alpha.
            color.a = 1f;

            energyMaterials[(FunType)i][0].SetColor("_TintColor", color);
            energyMaterials[(FunType)i][1].SetColor("_TintColor", color);
        }
    }

    /// <summary>
    /// Runs for at most one second, removing value points over totalValue in that time, and stops
    /// early if the slider leaves 0.085 to 0.85. For example, value 20 of total 100 lowers y by 22
    /// and the slider by 0.153.
    /// </summary>
    IEnumerator Minus(object[] param)
    {
        float time = 0f;
        UIPanel pan = (UIPanel)param[0];
        UISlider pro = GetFunctionChangePro(functionType);
        int value = (int)param[1];
        if (pan != null)
        {
            // value must be positive here. DoEnergyChange passes the size of a negative energyVal.
            while (time < 1f && pro.value >= 0.085f && pro.value <= 0.85f && value > 0)
            {
                time += Time.deltaTime;
                pan.clipOffset -= new Vector2(0, Time.deltaTime * value / totalValue * S_TOTALDIS);
                pro.value -= 0.765f * Time.deltaTime * value / totalValue;
                SetEnergyColor();
                yield return null;
            }
            // Clip y and slider are clamped afterwards, because the last frame's step can
            // overshoot the bottom.
            if (pan.clipOffset.y < -S_TOTALDIS)
            {
                pan.clipOffset = new Vector2(pan.clipOffset.x, -S_TOTALDIS);
            }
            if (pro.value < 0.085f)
            {
                pro.value = 0.085f;
            }
        }
    }
    /// <summary>
    /// Fills the gauge over at most one second. When the gauge reaches the top, it wraps to empty,
    /// sends a star to the egg and may carry the leftover into another Plus.
    /// </summary>
    IEnumerator Plus(object[] param)
    {
        float time = 0f;
        UIPanel pan = (UIPanel)param[0];
        UISlider pro = GetFunctionChangePro(functionType);
        int value = (int)param[1];
        int changeVal = 0;
        if (pan != null)
        {
            // changeVal caps the gain at the room left, totalValue minus preFunValue. For example,
            // total 100, pre 80 and value 50 give changeVal 20, with 30 left over after the gauge
            // fills.
            if (value - (totalValue - GameData.preFunValue) > 0)
            {
                changeVal = totalValue - GameData.preFunValue;
            }
            else
            {
                changeVal = value;
            }
            Debug.Log(changeVal);
            // The rise sound plays only when the fill loop below will run, but it is stopped after
            // the loop in either case.
            if (time < 1f && pro.value >= 0.085f && pro.value <= 0.85f && changeVal > 0)
            {
                SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_MAIN_ENERGY_RISE);

            }

            while (time < 1f && pro.value >= 0.085f && pro.value <= 0.85f && changeVal > 0)
            {
                time += Time.deltaTime;
                pan.clipOffset += new Vector2(0, Time.deltaTime * changeVal / totalValue * S_TOTALDIS);
                pro.value += 0.765f * Time.deltaTime * changeVal / totalValue;
                SetEnergyColor();
                yield return null;
            }
            SoundManager.instance.StopSound(SoundManager.SoundType.SOUND_MAIN_ENERGY_RISE);

            // At the top, the gauge wraps to empty and preFunValue drops to 0, so a carried Plus
            // can take a whole total.
            if (pro.value >= 0.85f)
            {
                pan.clipOffset = new Vector2(pan.clipOffset.x, 0);
                pro.value = 0.085f;
                SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_MAIN_ENERGY_FULL);
                GameData.preFunValue = 0;
                // If the egg total is still more than one point away, the leftover value minus
                // changeVal starts another Plus. If this point is the last one, the leftover is
                // not carried.
                if (GameData.preEggEnergyValue + 1 < GameData.GetTotalEggEnergy())
                {
                    StopCoroutine("MoveToEggContainer");
                    StartCoroutine("MoveToEggContainer");
                    // Started without stopping by name; the current Plus ends right after this.
                    // With the example above, the new Plus gets 30 and, with pre now 0, changeVal
                    // 30.
                    StartCoroutine("Plus", new object[2] { pan, value - changeVal });
                }
                else if (GameData.preEggEnergyValue + 1 == GameData.GetTotalEggEnergy())
                {
                    StopCoroutine("MoveToEggContainer");
                    StartCoroutine("MoveToEggContainer");
                }
            }
        }
    }

    /// <summary>
    /// Adds one egg point over one second. Example: an egg total of 10 raises clip y by 11.45 and
    /// the slider by 0.1.
    /// </summary>
    IEnumerator EggEnergyPlus()
    {
        Debug.Log("eggplus start");
        float time = 0f;
        float maxVal = GameData.GetTotalEggEnergy();
        SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_MAIN_ENERGY_RISE);
        while (time < 1f)
        {
            time += Time.deltaTime;
            eggMaskPan.clipOffset += new Vector2(0, B_TOTALDIS * Time.deltaTime / maxVal);
            eggPro.value += Time.deltaTime / maxVal;
            SetEnergyColor();
            yield return null;
        }
        SoundManager.instance.StopSound(SoundManager.SoundType.SOUND_MAIN_ENERGY_RISE);
        // Once the slider has reached 1, the panel offset is set to 200, the slider is pinned at
        // 1, the mask shows and collection starts.
        if (eggPro.value >= 1f)
        {
            SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_MAIN_ENERGY_FULL);
            eggMaskPan.clipOffset = new Vector2(eggMaskPan.clipOffset.x, 200);
            eggPro.value = 1f;
            mask.SetActive(true);
            isEggEnable = true;
            Debug.Log("要下蛋了");
            StopCoroutine("EggCollect");
            StartCoroutine("EggCollect");
        }
    }

    /// <summary>
    /// 收蛋：集满的蛋抖动，点击后蛋碎，再点击收下新蛋
    /// </summary>
    IEnumerator EggCollect()
    {
        // A run cut short (the window hidden, or EggCollect started again) left the egg shaken, so
        // it goes back to its resting pose before that pose is read.
        if (waitForEggBoom)
        {
            shake_1.transform.localPosition = originPosition_1;
            shake_2.transform.localPosition = originPosition_2;
            shake_r1.transform.rotation = shake_r2.transform.rotation = originRotation;
        }
        // The pose is recorded on each run, and the egg click handler puts the pieces back to it.
        originPosition_1 = shake_1.transform.localPosition;
        originPosition_2 = shake_2.transform.localPosition;
        originRotation = shake_r1.transform.rotation;
        // The burst effect stays hidden until the egg breaks.
        eggBoomEff.SetActive(false);
        waitForCollectEgg = false;
        waitForEggBoom = true;
        // The egg shakes in bursts that die down by shake_decay each frame, until the egg's click
        // handler clears waitForEggBoom and puts the egg back to its resting pose.
        float intensity = shake_intensity;
        while (waitForEggBoom)
        {
            if (intensity <= 0)
            {
                intensity = shake_intensity;
            }
            // Each piece is offset by a random point within a sphere of the current intensity, and
            // both rotated pieces share one random tilt around z.
            shake_1.transform.localPosition = originPosition_1 + UnityEngine.Random.insideUnitSphere * intensity;
            shake_2.transform.localPosition = originPosition_2 + UnityEngine.Random.insideUnitSphere * intensity;
            shake_r1.transform.rotation = shake_r2.transform.rotation = originRotation * Quaternion.Euler(0, 0, UnityEngine.Random.Range(-intensity, intensity));
            intensity -= shake_decay;
            yield return null;
        }
        // The egg breaks and the new egg appears; the next click collects it.
        eggBoomEff.SetActive(true);
        SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_EGG_APPEAR);
        waitForCollectEgg = true;
        while (waitForCollectEgg)
        {
            yield return null;
        }
        eggBoomEff.SetActive(false);
        // The egg book shows it as Prefabs/Egg_<charType>. One more hatched egg raises the next
        // egg's total, and the egg gauge starts again from empty.
        GameData.curPlayer.eggList.Add(GameData.curPlayer.mPet.charType);
        GameData.curPlayer.mPet.eggHatchedCnt++;
        GameData.curPlayer.mPet.eggEnergy = 0;
        // Redraws every gauge with no change flags. The egg is now empty, so this call does not
        // start collection again.
        InitFunEnergy();
        // The new egg and the reset egg energy are saved right away.
        GameData.Save(false, null);
    }

    /// <summary>
    /// 设置窗口属性
    /// </summary>
    public override void InitWindowData()
    {
        // Main is the start window: a normal window that hides the others when shown.
        base.InitWindowData();
        windowData.isStartWindow = true;
        windowData.windowType = UIWindowType.Normal;
        windowData.showMode = UIWindowShowMode.HideOther;
    }

    /// <summary>
    /// 重置窗口位置并读取传入的功能类型和体力变化值
    /// </summary>
    public override void ResetWindow(ShowWindowData winData = null)
    {
        // The base reset gets null, and winData is read below instead.
        base.ResetWindow(null);
        // Moves the top bar above the screen: y becomes 640/ratio plus half its first sprite's
        // height plus 10. For example, ratio 1 and height 100 give 700.
        topObj.transform.localPosition -= new Vector3(0, topObj.transform.localPosition.y - (640f / GameDefine.ratio + topObj.GetComponentInChildren<UISprite>().height / 2) - 10f);
        // Moves the menu below the screen: y becomes minus (640/ratio plus its sprite's height
        // plus 50). With the same numbers that is -790.
        menuObj.transform.localPosition -= new Vector3(0, menuObj.transform.localPosition.y + 640f / GameDefine.ratio + menuObj.GetComponentInChildren<UISprite>().height + 50f);
        if (!showInit)
        {
            // The tween start positions are read when OnStart fires, after the off-screen moves
            // above. The bars then slide to 640/ratio minus 144 and to 80 minus 640/ratio.
            OnStart += () =>
            {
                TweenPosition tween = topObj.GetComponent<TweenPosition>();
                tween.from = topObj.transform.localPosition;
                tween.to = new Vector3(tween.from.x, 640f / GameDefine.ratio - 144f);
                tween = menuObj.GetComponent<TweenPosition>();
                tween.from = menuObj.transform.localPosition;
                tween.to = new Vector3(tween.from.x, 80f - 640f / GameDefine.ratio);
            };
            showInit = true;
        }
        // These are reset on every show, so a plain reopen animates no change.
        energyVal = 0;
        eggEnergyChange = false;
        if (winData != null)
        {
            object[] data = (object[])winData.data;
            if (data != null)
            {
                // data[0] is the function type as an int, and data[1] is the signed energy change.
                functionType = (FunType)(int)data[0];
                energyVal = (int)data[1];
                // Flags an egg change when the gain reaches or passes the room left. For example,
                // with total 100 and pre 70, energyVal 30 gives true and 29 gives false.
                eggEnergyChange = energyVal >= GameData.GetChangeTotalValue(functionType) - GameData.preFunValue;
                Debug.Log(string.Format("funtype is {0}, energyVal is {1}", (FunType)(int)data[0], data[1]));
            }
        }
    }

    //根据功能类型获取裁剪面板
    private UIPanel GetFunctionChangePan(FunType functionType)
    {
        // Returns null for None or any other unmatched value.
        UIPanel pan = null;
        switch (functionType)
        {
            case FunType.Fun_Bath:
                pan = bathMaskPan;
                break;
            case FunType.Fun_Feed:
                pan = feedMaskPan;
                break;
            case FunType.Fun_Toilet:
                pan = toiletMaskPan;
                break;
            case FunType.Fun_Cure:
                pan = cureMaskPan;
                break;
            case FunType.Egg:
                pan = eggMaskPan;
                break;
        }
        return pan;
    }

    //根据功能类型获取进度条
    private UISlider GetFunctionChangePro(FunType functionType)
    {
        // Returns null for None or any other unmatched value.
        UISlider pro = null;
        switch (functionType)
        {
            case FunType.Fun_Bath:
                pro = bathPro;
                break;
            case FunType.Fun_Feed:
                pro = feedPro;
                break;
            case FunType.Fun_Toilet:
                pro = toiletPro;
                break;
            case FunType.Fun_Cure:
                pro = curePro;
                break;
            case FunType.Egg:
                pro = eggPro;
                break;
        }
        return pro;
    }
}
