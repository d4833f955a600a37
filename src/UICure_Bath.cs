/*
 * Runs the bath cure screen. Showing it registers for CurebathSuccess and brings in the gun;
 * either hide path removes the message and puts the gun away. On CurebathSuccess the pet's
 * sickness is cleared, a mood is rolled from randomProbArray, an energy reward is computed from
 * the pet's level and that mood, and the mood is sent as a treatment event. After the recovery
 * effect fades, the main scene loads, the reward is saved and shown on the main window, and
 * CureComplete is sent.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICure_Bath :UIBaseWindow{
	private UIProgressBar lifeBar;
	private GameObject recover;
	private GameObject btnBack;
	private bool showInit;
	private ConfigData.Emotion emotion;

    /// <summary>
    /// Weights are cast by position to ConfigData.Emotion values, so their order must follow that
    /// enum; they sum to 100.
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
		windowID = WindowID.WindowID_Cure_Bath;
		windowData.showMode = UIWindowShowMode.HideOther;
		windowData.windowType = UIWindowType.Normal;
	}

	public override void ShowWindow()
	{
		base.ShowWindow();
		RegisterMessage(this , new []{
			"CurebathSuccess" ,
		});
		GunLogic.instance.InitGun();
	}

	public override void HideWindow (System.Action action = null)
	{
		base.HideWindow (action);
		RemoveMessage(this , new []{
			"CurebathSuccess" ,
		});
		GunLogic.instance.HideGun ();
	}

	public override void HideWindowDirectly ()
	{
		base.HideWindowDirectly ();
		RemoveMessage(this , new []{
			"CurebathSuccess" ,
		});
			GunLogic.instance.HideGun ();
	}

	public override void ResetWindow (ShowWindowData winData = null)
	{
		base.ResetWindow (null);

		// Sets y to exactly half of 1280/GameDefine.ratio plus half the sprite height, whatever y
		// was before; with ratio 1 and a 100-unit sprite, y becomes 690.
		btnBack.transform.localPosition -= new Vector3(0 , btnBack.transform.localPosition.y-((1280f/GameDefine.ratio)*0.5f+btnBack.GetComponent<UISprite>().height*0.5f));
		// The OnStart handler is added only once, so repeated resets do not stack it. It reads the
		// position when the window starts, so the tween slides 170 units down from the spot set
		// above.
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
	/// Weighted pick over 0..total - 1. With {0,0,20,65,15}, r 85-99 lands on the last index; only
	/// all-zero weights fall through to it.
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
	/// Also stores the rolled mood in emotion, which SendBleCmd reads next, so this must run first.
	/// It uses the first energyConfig entry whose level equals the pet's level for its type. With
	/// cureBaseRatio 3 and level 2, Happy gives 6, Vhappy 8, Normal 4 and any other mood 0; no
	/// matching entry also gives 0.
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
		case "CurebathSuccess":
			Debug.Log("拉粗翔了！ 宠物恢复健康！");
			GameData.curPlayer.mPet.sickID = 0;
			recover.gameObject.SetActive(true);
			int energyValue = CalcEnergyValue();
			SendBleCmd (emotion);
			// The finish callback is set before the tweens are reset and replayed, so it is in
			// place for this run.
			recover.GetComponentInChildren<TweenAlpha>().SetOnFinished(new EventDelegate(() =>
				{

					recover.gameObject.SetActive(false);
					UIManager.GetInstance().ShowFadeInOutEff(()=>{

						GameManager.Instance.LoadGameScene("MainScene" , ()=>{
							// Runs after the main scene has loaded, so the main window shown here
							// belongs to the new scene.
							UIManager.GetInstance().CleanUp();
							GameData.SaveEnergy (UIMain.FunType.Fun_Cure , energyValue);
							System.Collections.Generic.Dictionary<string,string> DicE = new System.Collections.Generic.Dictionary<string, string>();
							DicE["功能名称"] = "上厕所治疗";
							Umeng.Analytics.Event("functions_finish_cnt" , DicE);
							UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(new object[] { UIMain.FunType.Fun_Cure, energyValue }));

							EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
							Facade.Instance.SendMessageCommand("CureComplete" , null);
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
	/// Maps each of the five moods to its treatment event; any other Emotion value sends nothing.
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
