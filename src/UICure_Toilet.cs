/*
 * Runs the toilet cure screen. Showing it registers for ShitCureCoinComplete and
 * ToiletPaperExitComplete, and either hide path removes both. Only ToiletPaperExitComplete is
 * handled: it clears the pet's sickness, rolls a mood from randomProbArray, computes an energy
 * reward from the pet's level and that mood, and sends the mood as a treatment event. When the
 * recovery effect finishes fading, a fade plays, the main scene loads and the main window shows
 * the reward. The reward is then saved and reported as a finished function.
 */
using BriroFen;
using UnityEngine;
using System.Collections.Generic;

public class UICure_Toilet : UIBaseWindow
{

    private UIProgressBar lifeBar;
    private GameObject recover;
    private GameObject btnBack;
    private bool showInit;
    private ConfigData.Emotion emotion;

    /// <summary>
    /// Weights are cast by position to ConfigData.Emotion values, so their order must follow that
    /// enum.
    /// </summary>
    public int[] randomProbArray = new int[] {
      
        0,//Level5
        0,//Level4
        20,//Level3
        65,//Level2
        15//Level1
    };

    public override void InitWindowOnAwake()
    {
        base.InitWindowOnAwake();
        InitWindowData();
        lifeBar = GameUtility.FindDeepChild<UIProgressBar>(gameObject, "LifeBar");
        recover = GameUtility.FindDeepChild(gameObject, "WordEffPan").gameObject;
        btnBack = GameUtility.FindDeepChild(gameObject, "BtnBack").gameObject;

        // The back path has ARManager stop the device camera and tracking. After the main scene
        // loads it still applies the cure energy decrease, but shows the main window with no
        // reward data.
        UIEventListener.Get(btnBack).onClick = (game)=>{
			ARManager.instance.StopDeviceCamera();
			ARManager.instance.StopTrack();

			GameManager.Instance.LoadGameScene ("MainScene" ,()=>{

				UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
				EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
			});
    	};

        lifeBar.value = 0f;

    }



    public override void InitWindowData()
    {
        base.InitWindowData();
        windowID = WindowID.WindowID_Cure_Toilet;
        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.windowType = UIWindowType.Normal;
    }

    public override void ShowWindow()
    {
        base.ShowWindow();
        RegisterMessage(this , new []{
			"ShitCureCoinComplete" , "ToiletPaperExitComplete",
		});
    }

	public override void HideWindow (System.Action action = null)
	{
		base.HideWindow (action);
		RemoveMessage(this , new []{
			"ShitCureCoinComplete" , "ToiletPaperExitComplete",
		});
	}

	public override void HideWindowDirectly ()
	{
		base.HideWindowDirectly ();
		RemoveMessage(this , new []{
			"ShitCureCoinComplete" , "ToiletPaperExitComplete",
		});
	}

	public override void ResetWindow (ShowWindowData winData = null)
	{
		// This override does not call base.ResetWindow. It moves the back button to y =
		// (1280/GameDefine.ratio)/2 + sprite height/2, for example 640 + 50 = 690 with ratio 1 and
		// a 100-unit sprite.
		btnBack.transform.localPosition -= new Vector3(0 , btnBack.transform.localPosition.y-((1280f/GameDefine.ratio)*0.5f+btnBack.GetComponent<UISprite>().height*0.5f));
		// Guarded so the OnStart handler is added once; at start it slides the button 170 units
		// down from the position set above.
		if(!showInit){
			OnStart += ()=>{
				var tp = btnBack.GetComponent<TweenPosition>();
				tp.from = btnBack.transform.localPosition;
				tp.to = tp.from + new Vector3 (0 , -170);
			};
			showInit = true;
		}
	}

	/// <summary>
	/// Weighted pick. r is drawn from 0 to total - 1. For {0,0,20,65,15}, r 0-19 gives index 2,
	/// 20-84 gives index 3 and 85-99 gives index 4. Zero weights are never chosen; only all-zero
	/// weights fall through to the last index.
	/// </summary>
	ConfigData.Emotion GetEmotionType (int[] probs) {
		int total = 0;
		for (int i = 0; i < probs.Length; i++) {
			total += probs [i];
		}
		int r = Random.Range (0, total);
		for (int i = 0; i < probs.Length; i++) {
			if (r < probs [i]) {
				return (ConfigData.Emotion)i;
			}
			r -= probs [i];
		}
		return (ConfigData.Emotion)(probs.Length - 1);
	}

	/// <summary>
	/// Stores the rolled mood in emotion for SendBleCmd, so it must be called before that. It looks
	/// up the first energyConfig entry at the pet's current level. With cureBaseRatio 4 and level
	/// 3, Happy gives 12, Vhappy 15, Normal 9 and other moods 0; it gives 0 if no entry matches.
	/// </summary>
	int CalcEnergyValue () {
		int recoverValue = 0;
		emotion = GetEmotionType (randomProbArray);
		GameData.Player player = GameData.curPlayer;
		for (int i = 0; i < ConfigData.instance.energyConfig.Count; i++) {
			if (ConfigData.instance.energyConfig [i].level == player.mPet.GetLvByType (player.mPet.charType)) {
				var energyItem = ConfigData.instance.energyConfig [i];
				if (emotion == ConfigData.Emotion.Happy) {
					recoverValue = energyItem.cureBaseRatio * energyItem.level;
				} else if (emotion == ConfigData.Emotion.Vhappy) {
					recoverValue = energyItem.cureBaseRatio * energyItem.level+energyItem.level;
					Debug.LogError ("进入了happy");
				} else if (emotion == ConfigData.Emotion.Normal) {
					recoverValue = energyItem.cureBaseRatio * energyItem.level - energyItem.level;
				} else {
					recoverValue = 0;
				}
				break;
			}
		}
		return recoverValue;
	}

    public override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
		switch (message.Name) {
			case "ToiletPaperExitComplete":
                Debug.Log("拉粗翔了！ 宠物恢复健康！");
                GameData.curPlayer.mPet.sickID = 0;
                recover.gameObject.SetActive(true);
				int energyValue = CalcEnergyValue ();
				SendBleCmd (emotion);
                // The callback is attached before the tweens are reset and replayed, so this run's
                // finish reaches it.
                recover.GetComponentInChildren<TweenAlpha>().SetOnFinished(new EventDelegate(() =>
                {

                    recover.gameObject.SetActive(false);
    			UIManager.GetInstance().ShowFadeInOutEff(()=>{
				GameManager.Instance.LoadGameScene("MainScene" , ()=>{
			       	// CleanUp runs inside the scene-load callback, before the main window is
			       	// shown.
			       	UIManager.GetInstance().CleanUp();
					// Rolled with the mood sent above, so the main window receives the same
					// value that is saved.
                       		 UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(new object[] { UIMain.FunType.Fun_Cure, energyValue }));
                        	EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
				GameData.SaveEnergy (UIMain.FunType.Fun_Cure , energyValue);
							System.Collections.Generic.Dictionary<string,string> DicE = new System.Collections.Generic.Dictionary<string, string>();
							DicE["功能名称"] = "上厕所治疗";
							Umeng.Analytics.Event("functions_finish_cnt" , DicE);
			});
		});

                }));
                recover.GetComponentInChildren<TweenScale>().ResetToBeginning();
                recover.GetComponentInChildren<TweenScale>().PlayForward();
                recover.GetComponentInChildren<TweenAlpha>().ResetToBeginning();
                recover.GetComponentInChildren<TweenAlpha>().PlayForward();
                break;
            default:
                break;
        }
    }

	/// <summary>
	/// Each of the five moods maps to one treatment event; any other value sends nothing.
	/// </summary>
	void SendBleCmd (ConfigData.Emotion type) {
		switch (type) {
		case ConfigData.Emotion.Happy:
			PlatformTools.WellevelEventSend (InternalMsgManager._WellevelEvent.Evt_TreatGood);
			break;
		case ConfigData.Emotion.Vhappy:
			PlatformTools.WellevelEventSend (InternalMsgManager._WellevelEvent.Evt_TreatBest);
			break;
		case ConfigData.Emotion.Normal:
			PlatformTools.WellevelEventSend (InternalMsgManager._WellevelEvent.Evt_TreatNormal);
			break;
		case ConfigData.Emotion.Unhappy:
			PlatformTools.WellevelEventSend (InternalMsgManager._WellevelEvent.Evt_TreatBad);
			break;
		case ConfigData.Emotion.Vunhappy:
			PlatformTools.WellevelEventSend (InternalMsgManager._WellevelEvent.Evt_TreatWorst);
			break;
		default:
			break;
		}
	}
}
