/*
 * Runs the toilet scene: touches raycast from the toilet camera set flags, and coroutines poll
 * those flags to open the lid, press the flush button and move the camera. Opening the lid starts
 * MoveCam toward the bowl, which, when no item exists yet, lets DropShit spawn one. FallShit then
 * drops it, pulls the camera back and starts CheckClickShit. Tapping the item nudges it (id 33) or
 * claims it as a toy. Pressing the button while canFlush is set stops CheckClickShit and runs
 * Flush. Claiming a toy, or flushing id 33 outside shitOnly mode with no callback, computes an
 * energy change, saves it and loads the main scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using ThinksquirrelSoftware.Utilities;
using static InternalMsgManager;

public class Toilet : MonoBehaviour, IView
{
    [SerializeField]
	private Camera toiletCam;

    [SerializeField]
    private Transform lid;

    [SerializeField]
    private Transform button;

    [SerializeField]
    private FlowMesh water;

    /// <summary>
    /// fallCurve shapes the drop in FallShit, and the time of its second key also triggers the
    /// shake. addWaterCurve scales each water rise in Flush. breathCurve scales the nudge given to
    /// a tapped id 33 item.
    /// </summary>
    [SerializeField]
    private AnimationCurve fallCurve;

    [SerializeField]
    private AnimationCurve addWaterCurve;

    [SerializeField]
    private AnimationCurve breathCurve;

    /// <summary>
    /// FlowMesh speeds that Flush assigns: hWaterSpeed while flushing, and nWaterSpeed once the
    /// water refills to its normal height.
    /// </summary>
    [SerializeField]
    private float nWaterSpeed;

    [SerializeField]
    private float hWaterSpeed;

    /// <summary>
    /// Distance in front of the camera at which CheckClickShit takes the screen-centre world point
    /// that a tapped item moves toward.
    /// </summary>
    [SerializeField]
    private float centerNear;

    /// <summary>
    /// World positions that MoveCam lerps the camera to: near once the lid is mostly open, far once
    /// the item has finished falling.
    /// </summary>
    [SerializeField]
    private Vector3 farCamPos = new Vector3(-0.03f, 3.61f, -0.45f);

    [SerializeField]
    private Vector3 nearCamPos = new Vector3(-0.05f, 1.97f, -0.47f);

    /// <summary>
    /// World-space water heights used by Flush: the water rises to hWaterPos, drains to lWaterPos,
    /// then refills to nWaterPos.
    /// </summary>
    public float hWaterPos;

    public float nWaterPos;

    public float lWaterPos;

    /// <summary>
    /// Set when an item finishes falling. The button starts Flush only while this is true, and both
    /// Flush and claiming a new toy clear it.
    /// </summary>
    private bool canFlush = false;

    /// <summary>
    /// Update sets these flags from raycast hits, and they stay set until a coroutine consumes
    /// them. lidClicked and buttonClicked are cleared when their animation ends; shitClicked is
    /// cleared once its tap has been handled.
    /// </summary>
    private bool lidClicked = false;

    private bool buttonClicked = false;

    private bool airFreshClicked = false;

    private bool shitClicked = false;

    /// <summary>
    /// MoveCam sets this when the camera arrives near and no item exists. DropShit clears it, so
    /// only one item spawns per approach.
    /// </summary>
    private bool allowShit = false;

    /// <summary>
    /// Comes from Init. It forces id 33 in DropShit and stops Flush from resending the emotion or
    /// changing scene.
    /// </summary>
    private bool shitOnly = false;

    /// <summary>
    /// DropShit does nothing until Init has set this.
    /// </summary>
    private bool init = false;

    /// <summary>
    /// The spawned item. It stays null until DropShit runs; after that, the fall, bobbing and flush
    /// coroutines all move it.
    /// </summary>
    private Collection excrement = null;

    /// <summary>
    /// Energy change from CalcEnergyValue, read later by the scene-load callback in CheckClickShit.
    /// </summary>
    private int changeVal = 0;

    /// <summary>
    /// When set, Flush invokes this instead of computing energy and loading the main scene.
    /// </summary>
    private Action flushCallBack = null;

    private Action onFlushOut = null;

    //message list
    List<string> messageList = new List<string>
    {
        "TouchBody",
        "TouchBodyLeave"
    };

    //touch pet count
    private int pressPetCount = 0;
    /// <summary>
    /// WaitForShit ends once the pet has been touched five times or held for over five seconds.
    /// goToPiPiTime paces its reminder event every two seconds.
    /// </summary>
    private float pressTime = 0;
    private float goToPiPiTime = 0;

    //remind
    private bool needRemind = false;
    /// <summary>
    /// Coins granted for a duplicate toy. CheckClickShit keeps its message-box loop running while
    /// needRemind is set and this is positive, and the OK handler zeroes both.
    /// </summary>
    private int remindCoin = 0;


    /// <summary>
    /// Last emotion drawn by CalcEnergyValue, or Normal until it runs. Flush resends it when a
    /// callback is set.
    /// </summary>
    ConfigData.Emotion emotion = ConfigData.Emotion.Normal;

    /// <summary>
    /// True between a TouchBody and a TouchBodyLeave message; pressTime grows only while it is
    /// true.
    /// </summary>
    private bool isPressPet = false;

    //public

    public void Init(bool shitOnly,Action flushCallBack=null)
    {
        // Must run before DropShit can spawn anything, because DropShit checks init.
        this.flushCallBack = flushCallBack;
        this.shitOnly = shitOnly;
        init = true;
    }

	//private

	void Awake()
	{
        // Keeps the horizontal view the same on any screen. The tangent of the fixed half-angle is
        // scaled by 16:9 over the actual aspect ratio, then turned back into a full vertical angle
        // in degrees (57.2957764 converts radians to degrees). On a 16:9 screen the factor is 1,
        // so the result is simply twice that half-angle.
        toiletCam.fieldOfView = Mathf.Atan(Mathf.Tan(0.427605664f) * 16f / (Screen.width * 9f / Screen.height)) * 2 * 57.2957764f;
        
        Renderer[] renderers = this.GetComponentsInChildren<Renderer>();

        foreach (var item in renderers)
        {
            // Queue 1900 draws these renderers before default opaque geometry (queue 2000).
            // Reading material gives each renderer its own material instance.
            item.material.renderQueue = 1900;
        }
	}

	// Use this for initialization
	void Start ()
    {
        isPressPet = false;
        // Registers for the two touch messages so OnMessage receives them; OnDestroy removes the
        // same list.
        FController.Instance.RegisterViewCommand(this, messageList.ToArray());

        // Both coroutines start at once and idle by polling the click flags that Update sets.
        StartCoroutine("CheckOpenLid");
        StartCoroutine("CheckClickButton");
    }

    void OnDestroy()
    {
        isPressPet = false;
        FController.Instance.RemoveViewCommand(this, messageList.ToArray());
    }
	
	// Update is called once per frame
	void Update () {

		// Only touches that begin this frame count. Each hit sets the flag for the tag of the
		// collider it struck.
		if(Input.touchCount != 0)
        {

            for (int i = 0; i < Input.touchCount; ++i)
            {

                if (Input.GetTouch(i).phase != TouchPhase.Began)
                {
                    continue;
                }
                Ray ray = toiletCam.ScreenPointToRay(Input.GetTouch(i).position);

                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    string t = hit.collider.tag;
                    if (t == "Lid")
                    {
                        lidClicked = true;
                    }
                    else if (t == "Tbutton")
                    {
                        buttonClicked = true;
                    }
                    else if (t == "Airfresh")
                    {
                        airFreshClicked = true;
                    }
                    else if(t == "Shit")
                    {
                        shitClicked = true;
                    }

                    // Once all four flags are set, no further touch this frame can change
                    // anything.
                    if (lidClicked && buttonClicked && airFreshClicked && shitClicked)
                    {
                        break;
                    }
                }
            }
        }
	}

    private IEnumerator CheckOpenLid()
    {
        Vector3 baseEuler = new Vector3(0.66f, 0, 0);
        Vector3 tarEuler = new Vector3(-89.6f, 0, 0);
        // The lid starts closed at 0.66 degrees about X and swings to -89.6 degrees over one
        // second.
        lid.localEulerAngles = baseEuler;
        float countdown = 0;

        float duration = 1f;

        while(!lidClicked)
        {
           yield return null;
        }
        SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_OPEN_LID);

        bool apr = false;

        while(countdown < duration)
        {
            countdown += Time.deltaTime;
            lid.localEulerAngles = Vector3.Lerp(baseEuler, tarEuler, countdown / duration);
            // The camera starts moving in at 61.8% of the swing, so its approach overlaps the end
            // of the lid animation. apr keeps MoveCam from starting twice.
            if (!apr && countdown >= duration * 0.618f)
            {
                StartCoroutine("MoveCam", true);
                apr = true;
            }
            yield return 0;
        }

        lid.localEulerAngles = tarEuler;

        // This coroutine ends here, so later taps on the lid set the flag but nothing reads it.
        lidClicked = false;
    }

    private IEnumerator CheckClickButton()
    {
        float duration = 0.5f;

        // The flag stays set through the press animation, so taps made during it are absorbed.
        while(!buttonClicked)
        {
            yield return null;
        }
        //按下按钮
        
        if (canFlush)
        {
            //停止等待点击粪便屏幕
            StopCoroutine("CheckClickShit");
            // CheckClickShit is stopped first so its bobbing loop no longer writes the item's
            // position while Flush moves it.
            StartCoroutine("Flush");
        }
        else
        {
            Debug.Log("马桶内没有物体!!!");
        }

        // The button travels along local Z in two 0.5 s legs: first to 1.681, then to 1.731. Each
        // leg starts where the previous one ended.
        Vector3 curPos = button.localPosition;
        float srcZ = curPos.z;
        float tarZ = 1.681f;

        for (int i = 0; i < 2; ++i)
        {
            yield return null;
            // countdown starts at one frame's time because a frame has already passed.
            float countdown = Time.deltaTime;

            while (countdown < duration)
            {
                curPos.z = Mathf.Lerp(srcZ, tarZ, countdown / duration);
                button.localPosition = curPos;
                yield return null;
                countdown += Time.deltaTime;
            }
            curPos.z = srcZ = tarZ;
            button.localPosition = curPos;
            tarZ = 1.731f;
        }

        buttonClicked = false;

        // Restarts itself to wait for the next press, so only one instance runs at a time.
        StartCoroutine("CheckClickButton");
    }

    /// <summary>
    /// Moves the camera from wherever it is to the near or far position over about one second.
    /// </summary>
    private IEnumerator MoveCam(bool isApproach)
    {
        Vector3 srcPos = toiletCam.transform.position;
        Vector3 tarPos = isApproach ? nearCamPos : farCamPos;
        float countdown = 0;
        while (countdown < 1f)
        {
            toiletCam.transform.position = Vector3.Lerp(srcPos, tarPos, countdown);
            yield return null;
            countdown += Time.deltaTime;
        }
       
        // Pulling back means the item has landed, so the player may now tap it.
        if (!isApproach)
        {
            StartCoroutine("CheckClickShit");
        }
        else
        {
            //离马桶近时才能生成宠便
            if (!excrement)
            {
                // Arriving near with no item yet lets DropShit spawn one and starts WaitForShit.
                allowShit = true;

                StartCoroutine("WaitForShit");
            }
        }
    }

    private IEnumerator WaitForShit()
    {
        // The counters are reset on entry and on exit, so each approach starts from zero.
        pressPetCount = 0;
        pressTime = 0;
        goToPiPiTime = 0;
        while (true)
        {
            if (isPressPet)
                pressTime += Time.deltaTime;
            goToPiPiTime += Time.deltaTime;
            if (pressPetCount >= 5 || pressTime > 5)
                break;
            // Sends a GoPiPi event after each two seconds of waiting, e.g. at 2 s and 4 s, until a
            // touch condition ends the loop.
            if(goToPiPiTime > 2)
            {
                PlatformTools.WellevelEventSend(_WellevelEvent.Evt_GoPiPi);
                goToPiPiTime = 0;
                Debug.Log(goToPiPiTime);
            }
            yield return 0;
        }

        goToPiPiTime = 0;
        pressTime = 0;
        pressPetCount = 0;
        // Sent once, when the loop ends.
        PlatformTools.WellevelEventSend(_WellevelEvent.Evt_AssGas);      
    }

    public void DropShit()
    {
        // shitOnly mode always uses id 33; otherwise ConfigData picks a random id.
        int id = shitOnly? 33:ConfigData.instance.GetRandomShitID();

        // Ignored unless Init has run and MoveCam has opened the window. Clearing allowShit makes
        // repeat calls spawn nothing.
        if (!allowShit || !init)
            return;
        allowShit = false;
        // The prefab path is Models/Items/ followed by the id, e.g. Models/Items/33.
        GameObject obj = Instantiate(Resources.Load(
            string.Format("{0}{1}", "Models/Items/", id)), Vector3.one, Quaternion.identity) as GameObject;
        excrement = obj.GetComponent<Collection>();
        excrement.id = id;

        // Items other than id 33 get an outline; id 33 has its outline removed.
        if (id != 33)
        {
            excrement.Outline();
        }
        else
        {
            excrement.CancelOutline();
        }

        //设置tag
        excrement.GetComponentInChildren<BoxCollider>().tag = "Shit";

        //宠物降便便
        StartCoroutine("FallShit");
    }

    private IEnumerator FallShit()
    {
        float duration = 1;

        // Parenting to the water's first child puts srcFallPos and flowPos in that child's space,
        // so the item moves with the water later.
        excrement.transform.parent = water.transform.GetChild(0);
        excrement.FallReset();

        // Position is srcFallPos plus the curve's value times the full offset. A curve value of
        // 0.5 puts the item halfway to flowPos.
        Vector3 dis = excrement.flowPos - excrement.srcFallPos;

        bool shake = false;

        float countdown = 0f;

        while(countdown < duration)
        {
            excrement.transform.localPosition = excrement.srcFallPos + dis * fallCurve.Evaluate(countdown / duration);
            //手机震动和音效
            if (!shake && countdown >= fallCurve.keys[1].time)
            {
                // The shake and drop sound fire once, when countdown passes the time of the
                // curve's second key. Comparing against the key's time works because duration is
                // 1, and the curve must have at least two keys.
                shake = true;
                CameraShake.Shake(4, Vector3.one, Vector3.one, 0.01f, 33f, 0.45f, 1f, false);

                SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_TOILET_DROP);
            }
            yield return null;
            countdown += Time.deltaTime;
        }

        excrement.transform.localPosition = excrement.flowPos;

        // Only now may the button flush. The camera then pulls back, and MoveCam starts
        // CheckClickShit.
        canFlush = true;
        StartCoroutine("MoveCam", false);
    }

    private IEnumerator CheckClickShit()
    {
        // Clears the duplicate-toy notice and waits one frame before reading the item.
        needRemind = false;
        remindCoin = 0;
        yield return null;

        float runtime = 0;
        // Each axis gets a random angular speed between 0.8 and 1 with a random sign. For example,
        // t2 = -0.9 swings y by up to 0.05 with a period of about 7 s, giving an uneven bob around
        // flowPos.
        float t1 = (UnityEngine.Random.Range(0, 2) == 1 ? 1 : -1) * UnityEngine.Random.Range(0.8f, 1f);
        float t2 = (UnityEngine.Random.Range(0, 2) == 1 ? 1 : -1) * UnityEngine.Random.Range(0.8f, 1f);
        float t3 = (UnityEngine.Random.Range(0, 2) == 1 ? 1 : -1) * UnityEngine.Random.Range(0.8f, 1f);

        while (true)
        {
            // runtime keeps growing across taps, so the bob resumes where it left off.
            while (!shitClicked)
            {
                runtime += Time.deltaTime;
                excrement.transform.localPosition = new Vector3(
                                      Mathf.Sin(t1 * runtime) * 0.01f,
                                      Mathf.Sin(t2 * runtime) * 0.05f,
                                      Mathf.Sin(t3 * runtime) * 0.01f) + excrement.flowPos;

                yield return null;
            }

            // World point at the screen centre, centerNear units in front of the camera; each
            // branch then replaces its z with the item's centerZ.
            Vector3 centerPos = toiletCam.ScreenToWorldPoint(
                new Vector3(
                    Screen.width / 2f,
                    Screen.height / 2f,
                    centerNear
                    )
                );

            Vector3 basePos = excrement.transform.position;
            float duration = 0.5f;
            float ct = 0;

            if (excrement.id == 33)
            {
                //宠便
                centerPos.z = excrement.centerZ;

                // The item moves a tenth of the way toward the centre point, scaled by
                // breathCurve. It then snaps back to its start, and the outer loop waits for
                // another tap.
                Vector3 diff = (centerPos - basePos) / 10f;

                while (ct < duration)
                {
                    excrement.transform.position = basePos + diff * breathCurve.Evaluate(ct / duration);
                    ct += Time.deltaTime;
                    yield return null;
                }

                excrement.transform.position = basePos;

                shitClicked = false;
            }
            else
            {
                //玩具
                List<int> collections = GameData.curPlayer.bagCollections;
                //相同玩具转金币
                if (collections.Contains(excrement.id))
                {
                    // A toy already in the bag is not added again. Its rwdCoin goes to the player,
                    // is saved and shown, and the loop exits without moving the item.
                    ConfigData.CCollection pickedStuff = ConfigData.instance.collectionsConfig[excrement.id];
                    GameData.curPlayer.coin += pickedStuff.rwdCoin;
                    remindCoin = pickedStuff.rwdCoin;
                    GameData.Save(false, null);
                    needRemind = true;
                    break;
                }

                // Adds the new id to the player's bag list, disables flushing and saves.
                collections.Add(excrement.id);
                canFlush = false;
                // Sets the water to queue 1900, the same value Awake gives every child renderer.
                water.GetComponent<Renderer>().material.renderQueue = 1900;
                duration = 1f;
                
                centerPos.z = excrement.centerZ;
                GameData.Save(false, null);
                 
                // Lerps the toy to the screen-centre point over one second.
                while (ct < duration)
                {
                    excrement.transform.position = Vector3.Lerp(basePos, centerPos, ct / duration);
                    ct += Time.deltaTime;
                    yield return null;
                }

                excrement.transform.position = centerPos;

                shitClicked = false;
                break;
            }
        }

        // Yields each frame until the message box's OK handler clears needRemind and remindCoin.
        // The loop is skipped when no coins were granted.
        while (needRemind && remindCoin > 0)
        {
            UIManager.GetInstance().ShowMessageBox("已有相同的玩具，自动转化为" + remindCoin + "金币"
                , "OK", (GameObject go) =>
                {
                    UIManager.GetInstance().CloseMessageBox(null);
                    needRemind = false;
                    remindCoin = 0;
                }, Vector3.zero, NGUIText.Alignment.Center);
            yield return 0;
        }

        // The energy change is computed and saved before the fade. The scene-load callback then
        // opens the main window with that value and sends the completion message.
        changeVal = CalcEnergyValue();
        GameData.SaveEnergy(UIMain.FunType.Fun_Toilet, changeVal);
        Debug.Log("Toilet ChangeValue is " + changeVal);
        UIManager.GetInstance().ShowFadeInOutEff(() =>
        {
            GameManager.Instance.LoadGameScene("MainScene", () =>
            {
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData((int)UIMain.FunType.Fun_Toilet, changeVal));
                EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Toilet);
                Dictionary<string, string> mapAttribute = new Dictionary<string, string> { { "功能名称", "上厕所功能" } };
                Umeng.Analytics.Event("functions_finish_cnt", mapAttribute);
                Facade.Instance.SendMessageCommand("ToiletComplete", null);
            }, false, true);
        });
    }

    private int CalcEnergyValue()
    {
        int changeValue = 0;
        ConfigData.CCollection collection = ConfigData.instance.collectionsConfig[excrement.id];

        // emotion
        RandomItem<ConfigData.Emotion> emotionRandomItem = new RandomItem<ConfigData.Emotion>(true, true, null);
        emotionRandomItem.AddItem(ConfigData.Emotion.Normal, collection.normalChance);
        emotionRandomItem.AddItem(ConfigData.Emotion.Happy, collection.likeChance);
        emotionRandomItem.AddItem(ConfigData.Emotion.Vhappy, collection.vLikeChance);
        emotion = emotionRandomItem.GetItem();

        SendBleCmd(emotion);

        // change value
        GameData.Player player = GameData.curPlayer;
        // Uses the first energy entry whose level equals the pet's level. The base is
        // toiletBaseRatio times level; Vhappy adds level and Normal subtracts it. For example,
        // ratio 3 and level 2 give Happy 6, Vhappy 8 and Normal 4. With no matching entry the
        // result is 0.
        for (int i = 0; i < ConfigData.instance.energyConfig.Count; i++)
        {
            if (ConfigData.instance.energyConfig[i].level == player.mPet.GetLvByType(player.mPet.charType))
            {
                ConfigData.EnergyItem config = ConfigData.instance.energyConfig[i];

                if (emotion == ConfigData.Emotion.Happy)
                {
                    changeValue = config.toiletBaseRatio * config.level;
                }
                if (emotion == ConfigData.Emotion.Vhappy)
                {
                    changeValue = config.toiletBaseRatio * config.level + config.level;
                }
                if (emotion == ConfigData.Emotion.Normal)
                {
                    changeValue = config.toiletBaseRatio * config.level - config.level;
                }
                break;
            }
        }

        return changeValue;
    }

    //下水，水涨满
    private IEnumerator Flush()
    {
        SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_FLUSH_TOILET);

        // Cleared at once, so further presses during the flush start nothing.
        canFlush = false;

        Vector3 tmpPos = water.transform.position;

        water.speed = hWaterSpeed;

        float duration = 2f;

        // The rise is measured from the current height: water y reaches hWaterPos as addWaterCurve
        // goes from 0 to 1. Meanwhile the item slides from its bobbed position back to flowPos.
        float tmpfloat = hWaterPos - water.transform.position.y;

        Vector3 dis = excrement.transform.localPosition;

        float countdown = 0f;
        while (countdown < duration)
        {
            water.transform.position = tmpPos + tmpfloat * addWaterCurve.Evaluate(countdown / duration) * Vector3.up;
            excrement.transform.localPosition = Vector3.Lerp(dis, excrement.flowPos, countdown / duration);

            yield return null;
            countdown += Time.deltaTime;
        }

        // Short pause at full height before draining.
        yield return new WaitForSeconds(0.2f);

        //下水，便便冲走
        tmpfloat = water.transform.position.y;
        // Drain phase, one second: water y lerps linearly from its raised height to lWaterPos,
        // reusing tmpPos's x and z. The item shrinks to a uniform disappearScale, moves to
        // disappearPos and spins 720 degrees per second.
        dis = excrement.transform.localScale;
        Vector3 disappearScale = excrement.disappearScale * Vector3.one;
        duration = 1f;

        Vector3 tmpPos2 = excrement.transform.localPosition;

        countdown = 0;
        while (countdown < duration)
        {
            float rate = countdown / duration;
            tmpPos.y = Mathf.Lerp(tmpfloat, lWaterPos, rate);
            water.transform.position = tmpPos;
            excrement.transform.localScale = Vector3.Lerp(dis, disappearScale, rate);
            excrement.transform.localPosition = Vector3.Lerp(tmpPos2, excrement.disappearPos, rate);
            excrement.transform.Rotate(Vector3.up, 720 * Time.deltaTime);
            yield return null;
            countdown += Time.deltaTime;
        }

        // For 0.25 s only the item's local z moves, toward flushZ, before it is hidden.
        duration = 0.25f;
        tmpPos = excrement.transform.localPosition;
        tmpfloat = tmpPos.z;
        countdown = 0;

        while (countdown < duration)
        {
            tmpPos.z = Mathf.Lerp(tmpfloat, excrement.flushZ, countdown / duration);

            excrement.transform.localPosition = tmpPos;

            yield return null;
            countdown += Time.deltaTime;
        }

        // The item is deactivated, not destroyed. The water then refills from its drained height
        // to nWaterPos over two seconds at normal speed.
        excrement.gameObject.SetActive(false);
        tmpPos = water.transform.position;
        water.speed = nWaterSpeed;
        duration = 2f;
        tmpfloat = nWaterPos - tmpPos.y;
        countdown = 0;

        while (countdown < duration)
        {
            //water go up to normal height
            water.transform.position = tmpPos + tmpfloat * addWaterCurve.Evaluate(countdown / duration) * Vector3.up;
            yield return null;
            countdown += Time.deltaTime;
        }

        //Callback
        if (flushCallBack != null)
        {
            // With a callback, only the emotion is resent (for id 33 outside shitOnly mode), and
            // the callback decides what follows.
            Debug.Log("flush CallBack");
            if (!shitOnly && excrement.id == 33)
            {
                Debug.Log("Send Emotion Cmd");
                SendBleCmd(emotion);
            }
            flushCallBack.Invoke();
        }
        else if (!shitOnly && excrement.id == 33)
        {
            // Without a callback, flushing id 33 outside shitOnly mode ends the scene the same way
            // claiming a toy does. In shitOnly mode or for other ids nothing further happens.
            Debug.Log("Send Emotion Cmd");

            int changeVal = CalcEnergyValue();
            SendBleCmd(emotion);
            GameData.SaveEnergy(UIMain.FunType.Fun_Toilet, changeVal);
            Debug.Log("Toilet ChangeValue is " + changeVal);
            UIManager.GetInstance().ShowFadeInOutEff(() =>
            {
                GameManager.Instance.LoadGameScene("MainScene", () =>
                {
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData((int)UIMain.FunType.Fun_Toilet, changeVal));
                    EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Toilet);
                    Dictionary<string, string> mapAttribute = new Dictionary<string, string> { { "功能名称", "上厕所功能" } };
                    Umeng.Analytics.Event("functions_finish_cnt", mapAttribute);
                    Facade.Instance.SendMessageCommand("ToiletComplete", null);
                }, false, true);
            });
        }
    }

    /// <summary>
    /// Happy and Vhappy each send their own event; Normal sends nothing.
    /// </summary>
    private void SendBleCmd(ConfigData.Emotion type)
    {
        Debug.Log("emotionType is" + type);
        switch (type)
        {
            case ConfigData.Emotion.Happy:
                PlatformTools.WellevelEventSend(_WellevelEvent.Evt_PiPiLike);
                break;
            case ConfigData.Emotion.Vhappy:
                PlatformTools.WellevelEventSend(_WellevelEvent.Evt_PiPiFavor);
                break;
            case ConfigData.Emotion.Normal:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// TouchBody counts a touch and starts timing a hold. TouchBodyLeave resets the hold time, so
    /// WaitForShit's five seconds must be one continuous hold.
    /// </summary>
    public void OnMessage(IMessage message)
    {
        switch (message.Name)
        {
            case "TouchBody":
                pressPetCount++;
                isPressPet = true;
                break;
            case "TouchBodyLeave":
                pressTime = 0;
                isPressPet = false;
                break;
            default:
                break;
        }
    }
}
