/*
 * Runs the food-picking cure: the player picks one food from a grid, and only the food whose id
 * equals needFoodID counts as right. When ResetWindow gets a sickness item, it fills foodList and
 * chooses the needed food, and each show rebuilds the grid from foodList in the FillCureFoodItem
 * coroutine. A click stores isRightFood and plays the window's tween group. When the last tween
 * ends, the food model is dropped into the AR scene. A later "CurefoodSuccess" message rolls an
 * emotion, adds energy and sends a platform event. A right food then saves the energy and returns
 * to the main scene, while a wrong one saves it and reopens this window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UICure_Food : UIBaseWindow
{
    /// <summary>
    /// Weights per emotion index, used by GetEmotionType after a right food. The field is public,
    /// so values set in Unity's inspector replace these initializers. Indices 0 and 1 weigh 0 and
    /// are never rolled.
    /// </summary>
    public int[] rightProbArray = new int[] { 0, 0, 35, 65, 10 };
    /// <summary>
    /// Weights used after a wrong food. They sum to 110: index 0 has 10/110, 1 has 65/110 and 2 has
    /// 35/110, while 3 and 4 are never rolled.
    /// </summary>
    public int[] wrongProbArray = new int[] { 10, 65, 35, 0, 0 };
    private TweenPosition foodTween; //材料界面动画
    private GameObject btnBack;
    private GameObject foodSelectObj;
    private UILabel lblTitle;
    private UIProgressBar lifeBar;
    private UILabel lblSickName;
    private UILabel lblSickDesc;
    private UIGrid grid;
    private UITable table;
    private GameObject viewUI;
    private Transform topLeft;
    private Transform bottomRight;
    private GameObject backGroud;
    public GameObject cureFoodPrefab;
    private GameObject cureFoodItemSelect;
    private GameObject recover;
    private GameObject cureFail;
    /// <summary>
    /// The last rolled emotion. CalcEnergyValue sets it and SendBleCmd reads it right after.
    /// </summary>
    private ConfigData.Emotion emotion = ConfigData.Emotion.Normal;
    /// <summary>
    /// Energy earned during this visit. Each "CurefoodSuccess" adds to it, and it is passed to
    /// GameData.SaveEnergy on every exit route. ResetWindow with data and the wrong-food save both
    /// set it back to 0.
    /// </summary>
    private int energyValue = 0;
    /// <summary>
    /// Message names registered in ShowWindow and removed in both hide methods.
    /// </summary>
    private List<string> messageList = new List<string>(){
          "CurefoodSuccess",
         "CurefoodFail",
         "LostARTarget"
                 };
    /// <summary>
    /// Counts finished tweens after a food click. The food drops when it reaches the tween group's
    /// length.
    /// </summary>
    private int finishCnt = 0;

    override public void InitWindowOnAwake()
    {
        // windowID and the show mode are set before the base awake runs.
        InitWindowData();
        base.InitWindowOnAwake();
        btnBack = GameUtility.FindDeepChild(this.gameObject, "btnBack").gameObject;
        recover = GameUtility.FindDeepChild(this.gameObject, "WordEffPan").gameObject;
        cureFail = GameUtility.FindDeepChild(this.gameObject, "CureFail").gameObject;
        lblTitle = GameUtility.FindDeepChild<UILabel>(this.gameObject, "TitleBg/Title");
        lifeBar = GameUtility.FindDeepChild<UIProgressBar>(this.gameObject, "LifeBar");
        lblSickName = GameUtility.FindDeepChild<UILabel>(this.gameObject, "InfBg/lvdi/huangdi/nameBg/name");
        lblSickDesc = GameUtility.FindDeepChild<UILabel>(this.gameObject, "InfBg/lvdi/huangdi/desc");
        cureFoodItemSelect = GameUtility.FindDeepChild(this.gameObject, "CureFoodItemSelect").gameObject;
        grid = GameUtility.FindDeepChild<UIGrid>(this.gameObject, "CureFoodItemSelect/bar/ScrollView/Grid");
        topLeft = GameUtility.FindDeepChild(this.gameObject, "CureFoodItemSelect/bar/Anchor/Window/TopLeft").transform;
        bottomRight = GameUtility.FindDeepChild(this.gameObject, "CureFoodItemSelect/bar/Anchor/Window/BottomRight").transform;
        backGroud = GameUtility.FindDeepChild(this.gameObject, "CureFoodItemSelect/bar/Anchor/Window/Background").gameObject;
        // The back button returns to the previous window, while its child "btn" saves energy and
        // leaves for the main scene.
        UIEventListener.Get(btnBack).onClick = (value) =>
        {
            UIManager.GetInstance().ReturnWindow();
        };

        UIEventListener.Get(GameUtility.FindDeepChild(btnBack, "btn").gameObject).onClick = (v) =>
        {
            GameData.SaveEnergy(UIMain.FunType.Fun_Cure, energyValue);
            GameManager.Instance.LoadGameScene("MainScene", () =>
            {
                // The back route shows the energy SaveEnergy just stored.
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(new object[] { UIMain.FunType.Fun_Cure, energyValue }));
                // Runs inside the load callback, after the main window is shown.
                EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
            });
        };
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        //获取对应的窗口ID
        windowID = WindowID.WindowID_Cure_Food;
        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.windowType = UIWindowType.Normal;
    }

    public override void ShowWindow()
    {
        base.ShowWindow();
        // Registration here pairs with RemoveMessage in HideWindow and HideWindowDirectly.
        RegisterMessage(this, messageList);
        // The grid is rebuilt from foodList on every show, including the null-data reopen after a
        // wrong food.
        StartCoroutine(FillCureFoodItem());
        Debug.Log("STARTcOOOO");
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

    #region 喂食
    /// <summary>
    /// Picks an index with chance proportional to its weight by subtracting weights from one roll
    /// until the roll falls below one. With rightProbArray (sum 110), rolls 0..34 give 2, 35..99
    /// give 3 and 100..109 give 4. A zero weight is stepped over, since curVal &lt; 0 never holds.
    /// </summary>
    private ConfigData.Emotion GetEmotionType(int[] probs)
    {
        int sum = 0;

        for (int i = 0; i < probs.Length; i++)
        {
            sum += probs[i];
        }
        // Range(int, int) excludes its upper bound, so curVal runs 0..sum-1 and lands inside one
        // weight.
        int curVal = UnityEngine.Random.Range(0, sum);

        for (int i = 0; i < probs.Length; i++)
        {
            if (curVal < probs[i])
            {
                return (ConfigData.Emotion)i;
            }
            else
            {
                curVal -= probs[i];
            }
        }
        // Reached only when every weight is 0. It then returns the last index.
        return (ConfigData.Emotion)(probs.Length - 1);
    }


    /// <summary>
    /// Rolls the emotion from the right or wrong weights according to isRightFood and stores it in
    /// the field. It then uses the energyConfig row whose level equals the pet's level. With
    /// cureBaseRatio 3 and level 5, Happy gives 15, Vhappy 20, Normal 10 and any other emotion 0.
    /// If no row matches, the result is 0, but emotion is still set.
    /// </summary>
    private int CalcEnergyValue()
    {
        // This local shadows the field, so callers add the result to the field themselves.
        int energyValue = 0;
        if (isRightFood)
        {
            emotion = GetEmotionType(rightProbArray);
        }
        else
        {
            emotion = GetEmotionType(wrongProbArray);
        }
        GameData.Player data = GameData.curPlayer;
		ConfigData.EnergyItem ei;
        for (int i = 0; i < ConfigData.instance.energyConfig.Count; i++)
        {
			if (ConfigData.instance.energyConfig [i].level == data.mPet.GetLvByType (data.mPet.charType)) {
				ei = ConfigData.instance.energyConfig [i];
				if (emotion == ConfigData.Emotion.Happy) {
					energyValue = ei.cureBaseRatio * ei.level;
					
				} else if (emotion == ConfigData.Emotion.Vhappy) {
					energyValue = ei.cureBaseRatio * ei.level + ei.level;
					
				} else if (emotion == ConfigData.Emotion.Normal) {
					energyValue = ei.cureBaseRatio * ei.level - ei.level;
					
				} else {
					energyValue = 0;
					
				}
				// Only the first row whose level matches is used.
				break;
			}
        }
        return energyValue;
    }

    public override void OnMessage(IMessage message){
        base.OnMessage (message);
        switch(message.Name){
        case "LostARTarget":
			// Shows the scan window with two actions. The first reopens this window with null
			// data, which keeps the sickness and foods. The second stops the AR camera and
			// tracking, saves energy and returns to the main scene with it.
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_Scan, new ShowWindowData(new object[] { new System.Action(()=>{UIManager.GetInstance().ShowWindow(WindowID.WindowID_Cure_Food, null);}), new System.Action(()=>{ARManager.instance.StopDeviceCamera(); ARManager.instance.StopTrack(); GameData.SaveEnergy(UIMain.FunType.Fun_Cure, energyValue); GameManager.Instance.LoadGameScene("MainScene", () =>{UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(new object[] { UIMain.FunType.Fun_Cure,energyValue }));EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);});}) }));
            break;
        case "CurefoodSuccess":
            // This one message serves both outcomes, and isRightFood, set by the last food click,
            // picks the branch.
            if (isRightFood)
            {
                UnityEngine.Debug.Log("喂食正确！ 宠物恢复健康！");
                // sickID 0 is written at once, before any effect plays.
                GameData.curPlayer.mPet.sickID = 0;
                energyValue += CalcEnergyValue();
                // The toy is sent the emotion CalcEnergyValue rolled for the energy.
                SendBleCmd(emotion);
                recover.gameObject.SetActive(true);
                // The alpha tween's finish drives the exit: hide the effect, fade, then save, send
                // the analytics event and load the scene. The load callback opens the main window,
                // starts the energy decrease and sends "CureComplete".
                recover.GetComponentInChildren<TweenAlpha>().SetOnFinished(new EventDelegate(() =>
                {
                    recover.gameObject.SetActive(false);
                    UIManager.GetInstance().ShowFadeInOutEff(() =>
                    {
                        GameData.SaveEnergy(UIMain.FunType.Fun_Cure, energyValue);
                        Dictionary<string, string> data = new Dictionary<string, string>();
                        data["功能名称"] = "喂食治疗";
                        Umeng.Analytics.Event("functions_finish_cnt", data);
                        GameManager.Instance.LoadGameScene("MainScene", () =>
                        {
                            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(new object[] { UIMain.FunType.Fun_Cure, energyValue }));
                            EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
                            Facade.Instance.SendMessageCommand("CureComplete", null);
                        });
                    });
                    UIManager.GetInstance().ShowStar();
                }));
                // Both tweens are reset before they play, so the effect restarts from its start on
                // every success. The finish callback is set first, so it is in place when the
                // alpha tween ends.
                recover.GetComponentInChildren<TweenScale>().ResetToBeginning();
                recover.GetComponentInChildren<TweenScale>().PlayForward();
                recover.GetComponentInChildren<TweenAlpha>().ResetToBeginning();
                recover.GetComponentInChildren<TweenAlpha>().PlayForward();
            }
            else
            {
                UnityEngine.Debug.Log("喂食错误！呕吐！");
                cureFail.gameObject.SetActive(true);
                energyValue += CalcEnergyValue();
                SendBleCmd(emotion);
                // A wrong food saves its energy and reopens this same window, which rebuilds the
                // food grid with the same needFoodID and foodList.
                cureFail.GetComponent<TweenScale>().SetOnFinished(new EventDelegate(() =>
                {
                    cureFail.gameObject.SetActive(false);
                    GameData.SaveEnergy(UIMain.FunType.Fun_Cure, energyValue);
                    // Reset after saving, so the next save carries only energy earned after this
                    // one.
                    energyValue = 0;
                    UIManager.GetInstance().HideWindow(WindowID.WindowID_Cure_Food);
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_Cure_Food, null);
                }));
                cureFail.GetComponent<TweenScale>().ResetToBeginning();
                cureFail.GetComponent<TweenScale>().PlayForward();
            }
            break;
        }
    }

        /// <summary>
        /// Maps each of the five emotions to one platform event. Any other value sends nothing.
        /// </summary>
        void SendBleCmd(ConfigData.Emotion type)
        {
            switch (type)
            {
                case ConfigData.Emotion.Happy:
                    PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_TreatGood);
                    break;
                case ConfigData.Emotion.Vhappy:
                    PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_TreatBest);
                    break;
                case ConfigData.Emotion.Normal:
                    PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_TreatNormal);
                    break;
                case ConfigData.Emotion.Unhappy:
                    PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_TreatBad);
                    break;
                case ConfigData.Emotion.Vunhappy:
                    PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_TreatWorst);
                    break;
            }
        }

    /// <summary>
    /// sickItem, needFoodID and foodList are set only when ResetWindow gets data, and they stay the
    /// same across null-data reopens.
    /// </summary>
    private ConfigData.SicknessItem sickItem;
    private int needFoodID;
    private List<int> foodList = new List<int>();
    /// <summary>
    /// Set by each food click. FillCureFoodItem clears it to false before a new click can happen.
    /// </summary>
    private bool isRightFood;

    /// <summary>
    /// Guards ResetWindow so the OnStart tween setup is added once, however many times the window
    /// is reset.
    /// </summary>
    public bool showInit = false;

    public IEnumerator FillCureFoodItem()
    {
        isRightFood = false;

        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }
        // Destroy takes effect later in the frame, so waiting for the frame's end lets Reposition
        // lay out the emptied grid.
        yield return new WaitForEndOfFrame();
        grid.Reposition();
        Debug.Log("FILLCUREFOODITEM");
        for (int i = 0; i < foodList.Count; i++)
        {
            GameObject item = NGUITools.AddChild(grid.gameObject, cureFoodPrefab);
            // The item's name holds the food id. The click handler parses it back, and the icon
            // sprite is "icon_" plus the id.
            item.name = ("" + foodList[i]);
            GameUtility.FindDeepChild<UISprite>(item.gameObject, "icon").spriteName = "icon_" + item.name;
            UIEventListener.Get(item).onClick = (o) =>
            {
                // foodId is local to each click and is captured by the finish callbacks below.
                int foodId = int.Parse(o.name);
                if (foodId == needFoodID)
                {
                    isRightFood = true;
                }
                else
                {
                    isRightFood = false;
                }
                Debug.Log("choose food " + o.name);
                // The count is reset on each click, and each tween's onFinished is cleared before
                // the new callback is added. This keeps callbacks from an earlier click from
                // counting toward this one.
                finishCnt = 0;
                for (int k = 0; k < showPlay[0].tweenPlayGroup.Length; k++)
                {

                    showPlay[0].tweenPlayGroup[k].mPlayTween.onFinished.Clear();
                    showPlay[0].tweenPlayGroup[k].mPlayTween.onFinished.Add(new EventDelegate(() =>
                    {
                        Debug.Log("cnt"+finishCnt);
                        // Only the last tween to finish passes this test, so the food is spawned
                        // once per click.
                        if (++finishCnt == showPlay[0].tweenPlayGroup.Length)
                        {
                            Debug.Log("choose cure food" + foodId);
                            Debug.Log(foodList.Count);
                            // The model is loaded from Resources by food id and gets its config
                            // before DropObj takes it.
                            GameObject food = Instantiate(Resources.Load("Models/Items/" + foodId), Vector3.zero, Quaternion.identity) as GameObject;
                            food.GetComponent<Food>().config = ConfigData.instance.GetFoodItemById(foodId);
                            // The callback given to DropObj saves energy inside the scene-load
                            // callback and calls DoEnergyDecrease right after starting the load.
                            ARManager.instance.DropObj(food.GetComponent<Food>(), null, null,()=>{
                                GameManager.Instance.LoadGameScene("MainScene", () =>
                                    {
                                        GameData.SaveEnergy(UIMain.FunType.Fun_Cure, energyValue);
                                        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(new object[] { UIMain.FunType.Fun_Cure, energyValue }));
                                    });
                                EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
                            });

							// Also shows the navigation window with 0 and an action that stops the
							// AR camera and tracking, cleans up the UI, saves energy and loads the
							// main scene.
							UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData(new object[] {0,new System.Action(()=>{
                            ARManager.instance.StopDeviceCamera();
                            ARManager.instance.StopTrack();
                            UIManager.GetInstance().CleanUp();

												GameData.SaveEnergy(UIMain.FunType.Fun_Cure, energyValue);
                                                GameManager.Instance.LoadGameScene("MainScene", () =>
                                                       {
                                                           UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(new object[] { UIMain.FunType.Fun_Cure, energyValue }));
                                                           EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
                                                       });
											}) }));
                        }
                    }));
                }
                // The tweens start only after every callback is in place, so no finish goes
                // uncounted.
                for (int j = 0; j < showPlay[0].tweenPlayGroup.Length; j++)
                {
                    showPlay[0].tweenPlayGroup[j].mPlayTween.Play();
                }
            };
        }
        grid.Reposition();
    }

    /// <summary>
    /// Hides the drop window and shows the scan window with two actions. The first shows the
    /// navigation window, whose action saves energy and opens the main window with null data, and
    /// then reopens this window. The second stops AR, saves energy and returns to the main scene
    /// with the energy.
    /// </summary>
    private void OnTargeLost()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_Drop);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Scan, new ShowWindowData(new object[] { new System.Action(() =>
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData(new object[] { 0, new System.Action(() =>
                             {
                                 GameData.SaveEnergy(UIMain.FunType.Fun_Cure, energyValue);
                                 GameManager.Instance.LoadGameScene("MainScene", () =>
                                 {
                                         UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, null);
                                     EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
                                 });
                             })}));
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Cure_Food, null);
        }), new System.Action(()=>{ARManager.instance.StopDeviceCamera();ARManager.instance.StopTrack(); GameData.SaveEnergy(UIMain.FunType.Fun_Cure, energyValue) ; GameManager.Instance.LoadGameScene("MainScene", () =>{UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(new object[] { UIMain.FunType.Fun_Cure, energyValue }));EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);});} ) }));
    }

    void OnEatFinish()
    {

    }
    #endregion

    #region 界面适配

    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow();
        // Subtracting (y - target) sets y to 640/GameDefine.ratio plus half the button sprite's
        // height, whatever y was before, so repeated resets land in the same place.
        btnBack.transform.localPosition -= new Vector3(0,btnBack.transform.localPosition.y - (640 /GameDefine.ratio + btnBack.GetComponentInChildren<UISprite>().height/ 2)); //btnback 摆放坐标与正常坐标有偏移
        // In the same way, sets the food panel's y to -(640/GameDefine.ratio + sprite height +
        // 50), the point its tween starts from.
        cureFoodItemSelect.transform.localPosition -= new Vector3(0, cureFoodItemSelect.transform.localPosition.y  + 640 /GameDefine.ratio + cureFoodItemSelect.GetComponentInChildren<UISprite>().height+50); 
        //底部进出场动画初始化
        if (!showInit)
        {
            // The tween ends are read when OnStart fires, from the positions set above. The food
            // panel slides to y = 43 - 640/ratio at z -592, and the back button slides to y =
            // 640/ratio - 61.
            OnStart += () =>
            {
                TweenPosition tw = cureFoodItemSelect.GetComponent<TweenPosition>();
                tw.from = cureFoodItemSelect.transform.localPosition;
                tw.to = new Vector3(tw.from.x, 43 - 640f /GameDefine.ratio, -592);
                tw = btnBack.GetComponent<TweenPosition>();
                tw.from = btnBack.transform.localPosition;
                tw.to = new Vector3(tw.from.x, 640 / GameDefine.ratio - 61);
            };
            showInit = true;    
        }
        // Without data, the previous sickness and foods stay as they were. That is what
        // the null reopen after a wrong food relies on.
        if (winData != null)
        {
            sickItem = (ConfigData.SicknessItem)winData.data;
            // Energy starts over for a new sickness.
            energyValue = 0;
            lblSickName.text = sickItem.name;
            lblSickDesc.text = sickItem.desc;
            // foodList gets one slot per cureFoodConfig entry, each marked -1. Every -1 slot is
            // then filled from a RandomItem pool holding every config id.
            foodList.Clear();
            for (int i = 0; i < ConfigData.instance.cureFoodConfig.Count; i++)
            {
                foodList.Add(-1);
            }
            // The index of the slot whose food becomes needFoodID, from 0 to Count-1.
            int random = UnityEngine.Random.Range(0, ConfigData.instance.cureFoodConfig.Count);
            RandomItem<int> randomitem = new RandomItem<int>(false, false, null);
            if (randomitem.IsEmpty())
            {
                for (int i = 0; i < ConfigData.instance.cureFoodConfig.Count; i++)
                {
                    randomitem.AddItem(ConfigData.instance.cureFoodConfig[i].id, 0);
                }
            }
            for (int i = 0; i < foodList.Count; i++)
            {
                if (foodList[i] == -1)
                {
                    foodList[i] = randomitem.GetItem();
                }
            }
            // The needed food is taken from a slot of foodList, so it is one of the items the grid
            // shows.
            needFoodID = foodList[random];
            // itemsConfig is indexed by the food id to get the name shown in the title.
            lblTitle.text = "治疗需要" + sickItem.cureNeedCnt + "个" + ConfigData.instance.itemsConfig[needFoodID].name;
            lifeBar.value = 0.0f;
        }
    }

    #endregion
}
