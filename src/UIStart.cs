/*
 * Runs the start screen as a normal window that hides the others. It wires a sound toggle and a
 * start button that opens the save window. On every show it resets two child elements before the
 * base show, then starts the login music if a SoundManager exists.
 */
using UnityEngine;

/// <summary>
/// Start.
/// </summary>
public class UIStart : UIBaseWindow
{
	GameObject soundBtn;
	public UIStart() : base()
	{
	}

	public override void ShowWindow()
	{
		ResetWindow();
		base.ShowWindow();
		if (SoundManager.instance != null)
		{
			SoundManager.instance.PlayingBackMusic(SoundManager.BgmType.BGM_LOGIN);
		}
	}

	public override void InitWindowOnAwake()
	{
        InitWindowData();
		base.InitWindowOnAwake();
		soundBtn = GameUtility.FindDeepChild(this.gameObject,"BtnSound").gameObject;
		// The first sprite comes from the saved preference, which defaults to on (1) when none is
		// stored; after that, each click flips SoundManager's flag and the sprite follows it.
		int bgMusicVal = PlayerPrefs.GetInt("isBgMusicOn", 1);
		soundBtn.GetComponent<UISprite>().spriteName= bgMusicVal == 1 ? "sound_on" : "sound_off";
		UIEventListener.Get(soundBtn).onClick =delegate(GameObject a) {
			SoundManager.instance.isBgMusicOn = SoundManager.instance.isBgMusicOn == 1 ? 0 : 1;
			soundBtn.GetComponent<UISprite>().spriteName = SoundManager.instance.isBgMusicOn == 1 ? "sound_on" : "sound_off";
		};
		UIEventListener.Get(GameUtility.FindDeepChild(this.gameObject, "btnStart").gameObject).onClick = delegate(GameObject go) {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Save,new ShowWindowData());
		};
	}

	public override void InitWindowData()
	{
        base.InitWindowData();
		windowData.windowType = UIWindowType.Normal;
		windowData.showMode = UIWindowShowMode.HideOther;
        windowID = WindowID.WindowID_Start;
	}

	public override void ResetWindow(ShowWindowData winData = null)
	{
		base.ResetWindow(null);
		GameUtility.FindDeepChild<UISprite>(this.gameObject, "fun").alpha = 0;
		GameUtility.FindDeepChild(this.gameObject, "btnStart").localScale = Vector3.zero;
	}
}
