/*
 * Runs the injection cure: injections fill a life bar until their total need is met, and then the
 * pet is healed. ResetWindow gets the collect task list and sums the counts the tasks need into
 * lifeMaxVal. Each "CureInject" message spawns one elfin at the gun from the first task that still
 * has collected elfins, and each "CureInjectOneTimesFinish" adds one step to the bar. On the last
 * step it clears the pet's sickness, rolls an emotion and energy, sends a platform event, plays
 * the recover effect, saves the energy and loads the main scene. The gun is set up on show and
 * hidden on both hide paths.
 */
using UnityEngine;
using System.Collections.Generic;
using BriroFen;


public class UICure_Inject : UIBaseWindow
{
    /// <summary>
    /// 随机情绪概率
    /// </summary>
    public int[] randomProbArray = new int[] { 0, 0, 10, 65, 35 };
    private UIProgressBar lifeBar;
    private ConfigData.Emotion emotion = ConfigData.Emotion.Normal;
    /// <summary>
    /// Total injections needed: the sum of taskElfinNeedCnt over the tasks from ResetWindow.
    /// </summary>
    private int lifeMaxVal;
    /// <summary>
    /// Injections finished so far. lifeBar shows curInjectVal / lifeMaxVal.
    /// </summary>
    private int curInjectVal;
    private GameObject recover;
    /// <summary>
    /// Tasks passed in ResetWindow's data. CureInject draws elfins from their collect counts.
    /// </summary>
    private List<UICure_Collect.TaskItem> taskList = new List<UICure_Collect.TaskItem>();
    private GameObject btnBack;

    override public void InitWindowOnAwake()
    {
        base.InitWindowOnAwake();
        InitWindowData();
        lifeBar = GameUtility.FindDeepChild<UIProgressBar>(this.gameObject, "LifeBar");

        recover = GameUtility.FindDeepChild(this.gameObject, "WordEffPan").gameObject;
        btnBack = GameUtility.FindDeepChild(this.gameObject, "BtnBack").gameObject;
        // Leaves without saving energy. It loads the main scene, and in the load callback it opens
        // the main window with empty data and stops the AR camera and tracking.
        UIEventListener.Get(btnBack).onClick = (value) =>
        {
            GameManager.Instance.LoadGameScene("MainScene", () =>
                                   {
                                       UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData());
                                       EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
                                       ARManager.instance.StopDeviceCamera();
                                       ARManager.instance.StopTrack();
                                   });
        };
        lifeBar.value = 0.0f;
    }

    #region 初始化
    public override void InitWindowData()
    {
        base.InitWindowData();
        //获取对应的窗口ID
        windowID = WindowID.WindowID_Cure_Inject;
        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.windowType = UIWindowType.Normal;
    }
    #endregion

    #region 显示隐藏
    public override void ShowWindow()
    {
        base.ShowWindow();
        // The same three names are removed in both hide methods.
        RegisterMessage(this, new string[] { "LostARTarget", "CureInjectOneTimesFinish", "CureInject" });
        GunLogic.instance.InitGun();
    }

    public override void HideWindow(System.Action action = null)
    {
        base.HideWindow(action);
        RemoveMessage(this, new string[] { "LostARTarget", "CureInjectOneTimesFinish", "CureInject" });
        GunLogic.instance.HideGun();
    }
    public override void HideWindowDirectly()
    {
        base.HideWindowDirectly();
        RemoveMessage(this, new string[] { "LostARTarget", "CureInjectOneTimesFinish", "CureInject" });
        GunLogic.instance.HideGun();
    }
    #endregion

    #region 界面初始化
    bool showInit = false;
    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow();
        
        // Sets the back button's y to half of 1280/ratio plus half its sprite height, whatever y
        // was before, so repeated resets agree.
        btnBack.transform.localPosition -= new Vector3(0, btnBack.transform.localPosition.y - (1280 / GameDefine.ratio*0.5f + btnBack.GetComponent<UISprite>().height * 0.5f));
        if (!showInit)
        {
            // Added once. When OnStart fires, the button tweens from its current spot to 117 units
            // lower.
            OnStart += () =>
            {
                TweenPosition tw = btnBack.GetComponent<TweenPosition>();
                tw.from = btnBack.transform.localPosition;
                tw.to = tw.from + new Vector3(0, -117f);
            };
            showInit = true;
        }
        if (winData != null)
        {
            curInjectVal = 0;
            lifeMaxVal = 0;
            lifeBar.value = 0.0f;

            // The cast keeps the caller's list, and CureInject decrements the counts on its items
            // in place.
            taskList = (List<UICure_Collect.TaskItem>)winData.data;
            for (int i = 0; i < taskList.Count; i++)
            {
                // For example, tasks needing 2 and 3 give lifeMaxVal 5.
                lifeMaxVal += taskList[i].taskElfinNeedCnt;
            }
        }
    }
    #endregion

    /// <summary>
    /// The same weighted pick as in the food window. With randomProbArray (sum 110), index 2 wins
    /// for rolls 0..9, 3 for 10..74 and 4 for 75..109.
    /// </summary>
    private ConfigData.Emotion GetEmotionType(int[] probs)
    {
        int sum = 0;

        for (int i = 0; i < probs.Length; i++)
        {
            sum += probs[i];
        }
        // Upper bound excluded, so the roll runs 0..sum-1 and lands inside one weight.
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
        // Reached only when every weight is 0.
        return (ConfigData.Emotion)(probs.Length - 1);
    }


    /// <summary>
    /// Rolls the emotion into the field, then uses the energyConfig row for the pet's level. Happy
    /// gives cureBaseRatio × level, Vhappy adds level and Normal subtracts it, while other emotions
    /// give 0. With no matching row it returns 0.
    /// </summary>
    private int CalcEnergyValue()
    {
        int energyValue = 0;
        emotion = GetEmotionType(randomProbArray);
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
					
				}break;
			}
        }
        return energyValue;
    }

    public override void OnMessage(IMessage message){
        base.OnMessage (message);
        switch (message.Name) {
        case "LostARTarget":
			// The first scan action reopens this window with null data, which keeps taskList and
			// progress. The second stops AR and returns to the main scene without saving energy.
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_Scan, new ShowWindowData(new object[] { new System.Action(()=>{UIManager.GetInstance().ShowWindow(WindowID.WindowID_Cure_Inject, null);}), new System.Action(()=>{ARManager.instance.StopDeviceCamera(); ARManager.instance.StopTrack(); GameManager.Instance.LoadGameScene("MainScene", () =>{UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null)); EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);});}) }));
            break;
        
            
        case "CureInject":
            // Each message gives at most one elfin, from the first task with a remaining count.
            // Tasks are drained in list order, and nothing spawns once all counts are 0.
            for (int i = 0; i < taskList.Count; i++)
            {
                if (taskList[i].taskElfinCollectCnt > 0)
                {
                    //播放音效
                    SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_CURE_SHOOT_ENERGY);
                    taskList[i].taskElfinCollectCnt--;
                    PathologicalGames.SpawnPool elfinPool = PathologicalGames.PoolManager.Pools["Elfin"];
                    // Spawned from the "Elfin" pool at the gun, using the prefab named after the
                    // task's elfin type.
                    Transform elfin = elfinPool.Spawn(elfinPool.prefabs["ElfinItem_" + taskList[i].taskElfinType], GunLogic.instance.gun.transform.position, Quaternion.identity);
                    // Set as a ball that cannot be collected and that jumps toward the pet.
                    elfin.GetComponent<ElfinAI>().SetModelState(ElfinAI.ElfinModelState.Ball_Type);
                    elfin.GetComponent<ElfinAI>().canBeCollect = false;
                    elfin.GetComponent<ElfinAI>().elfinState = ElfinAI.ElfinState.JumpToPet;
                    elfin.GetComponent<ElfinAI>().dTime = 0f;
                    break;
                }
            }
            break;
        case "CureInjectOneTimesFinish":
            // Each finish adds one step. With lifeMaxVal 5 the bar reads 0.2, 0.4 and so on, and
            // the cure ends on the fifth.
            curInjectVal++;
            lifeBar.value = curInjectVal * 1.0f / lifeMaxVal;
            if (curInjectVal >= lifeMaxVal)
            {
                UnityEngine.Debug.Log("注射成功！ 宠物恢复健康！");
                GameData.curPlayer.mPet.sickID = 0;
                recover.gameObject.SetActive(true);
                // This roll goes into a local, so the saved energy is that of this single cure.
                int energyValue = CalcEnergyValue();
                SendBleCmd(emotion);
                recover.GetComponentInChildren<TweenAlpha>().SetOnFinished(new EventDelegate(() => 
                    {
                        recover.gameObject.SetActive(false);
                        UIManager.GetInstance().ShowFadeInOutEff(() =>
                        {
                            // The energy saved and passed to the main window is the one rolled with
                            // the mood sent to the toy.
                            GameData.SaveEnergy(UIMain.FunType.Fun_Cure, energyValue);
                            GameManager.Instance.LoadGameScene("MainScene", () =>
                            {
                                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(new object[] { UIMain.FunType.Fun_Cure, energyValue }));
                                EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
                                Facade.Instance.SendMessageCommand("CureComplete",null);
                            });
                        });
                    }));
                // Reset, then played, so the effect restarts from its start. The alpha tween's
                // finish callback was set just above.
                recover.GetComponentInChildren<TweenScale>().ResetToBeginning();
                recover.GetComponentInChildren<TweenScale>().PlayForward();
                recover.GetComponentInChildren<TweenAlpha>().ResetToBeginning();
                recover.GetComponentInChildren<TweenAlpha>().PlayForward();
            }
            break;
        }
    }

        /// <summary>
        /// The same mapping as in the food window: five emotions to five platform events, and any
        /// other value sends nothing.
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
}
