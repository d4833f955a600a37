/*
 * Lets the player name a pet with two characters picked from a grid of letter buttons. On show it
 * opens the navigation bar in mode 2 with a title and a back action that opens the Save window. It
 * also loads the head texture for iconId. ResetWindow takes the icon, uid, character type and six
 * levels from the window data. Confirming a full name builds a new GameData.Player from those
 * values and forwards the same values to the Voice window.
 */
using UnityEngine;
using System.Collections.Generic;

public class UINamePet : UIBaseWindow
{
    /// <summary>
    /// Empty, so registration subscribes to no message names and OnMessage has nothing to handle.
    /// </summary>
    List<string> MessageList = new List<string>()
    {

    };

    private UILabel lblName;
    /// <summary>
    /// Selects the head texture; 3 loads "Texture/HeadIcon/TX_save_3".
    /// </summary>
    private int iconId = 1;
    private int curCharType = 0;
    private UITexture headIcon;
    private string petUid = string.Empty;
    /// <summary>
    /// One level per pet slot; CreateData reads indexes 0 to 5, so the array needs at least six
    /// entries.
    /// </summary>
    private int[] levelArray = new int[6];

    public override void ShowWindow()
    {
        base.ShowWindow();
        RegisterMessage(this, MessageList);
        // Mode 2 shows kuang without the coin counter, and the third element becomes the bar
        // title.
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation,new ShowWindowData(new object[] { 2, new System.Action(()=> { UIManager.GetInstance().ShowWindow(WindowID.WindowID_Save, new ShowWindowData(null)); }),"请你为你的恰比精灵取个名字" } ));
        lblName.text = null;

        string path = "Texture/HeadIcon/TX_save_" + iconId;
        // Resources.Load returns null when no texture exists at the path, leaving the icon empty.
        headIcon.mainTexture = Resources.Load(path, typeof(Texture)) as Texture;
    }

    public override void HideWindow(System.Action action = null)
    {
        RemoveMessage(this, MessageList);
        base.HideWindow(action);
    }

    public override void HideWindowDirectly()
    {
        RemoveMessage(this, MessageList);
        base.HideWindowDirectly();
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.windowType = UIWindowType.Normal;
        windowID = WindowID.WindowID_NamePet;
        windowData.colliderMode = UIWindowColliderMode.WithBg;
    }

    public override void OnMessage(IMessage message)
    {

    }

    public override void InitWindowOnAwake()
    {
        // Called before the base method so windowID and windowData are already set when base
        // initialization runs.
        InitWindowData();

        base.InitWindowOnAwake();
        headIcon = GameUtility.FindDeepChild<UITexture>(gameObject, "Texture");

        GameObject letterGroup;
        GameObject letterItem;
        // Wires rows row1 to row8 with buttons 1 to 9, 72 buttons, all sharing one handler.
        for (int i = 1; i <= 8; i++)
        {
            letterGroup = GameUtility.FindDeepChild(gameObject, string.Format("content/dic/row{0}", i)).gameObject;
            for (int j = 1; j <= 9; j++)
            {
                letterItem = GameUtility.FindDeepChild(letterGroup, j.ToString()).gameObject;

                UIEventListener.Get(letterItem.gameObject).onClick = OnLetterClick;
            }             
        }
          
        lblName = GameUtility.FindDeepChild<UILabel>(gameObject, "content/GameObject/name/Label");

        UIEventListener.Get(GameUtility.FindDeepChild(gameObject, "btnBackspace").gameObject).onClick = OnLetterDelete;
        UIEventListener.Get(GameUtility.FindDeepChild(gameObject, "btnComplete").gameObject).onClick = OnConfirmClick;
    }

    void OnLetterClick(GameObject go)
    {
        SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_LETTER_PICK);
        // The pick sound plays even when the name is already full; the cap is two characters.
        if (lblName.text.Length >= 2)
            return;
        // Appends the text of the clicked button's child label.
        lblName.text = string.Format(@"{0}{1}",lblName.text, go.GetComponentInChildren<UILabel>().text);
    }

    void OnLetterDelete(GameObject go)
    {
        if (lblName.text.Length <= 0)
            return;
        lblName.text = lblName.text.Remove(lblName.text.Length - 1);
    }

    void OnConfirmClick(GameObject go)
    {
        // Confirm is ignored unless exactly two characters were entered.
        if (lblName.text.Length != 2)
            return;
        SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_SUCCESS_NAME);
        CreateData(lblName.text, GameData.DataType.Rich);
    }

    void CreateData(string name,GameData.DataType dataType)
    {
        // Replaces the current player entirely.
        GameData.curPlayer = new GameData.Player(dataType);
        GameData.curPlayer.mPet.name = name;
        GameData.curPlayer.mPet.iconID = iconId;
        GameData.curPlayer.mPet.petUid = petUid;
        GameData.curPlayer.mPet.charType = curCharType;

        for (int i = 0; i < 6; i++)
        {
            GameData.curPlayer.mPet.ChangeLv(i, levelArray[i]);
        }

        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Voice, new ShowWindowData(new object[] { iconId,petUid, curCharType, levelArray }));
    }

    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow(winData);
        // Defaults are restored first, so a show without data starts from icon 0, an empty uid,
        // type 0 and zero levels.
        iconId = 0;
        petUid = string.Empty;
        curCharType = 0;
        levelArray = new int[6];
        if (winData != null)
        {
            // Expects [0] int icon, [1] string uid, [2] int type, [3] int[] levels; a null array
            // keeps the defaults.
            object[] data = (object[])winData.data;
            if (data != null)
            {
                iconId = (int)data[0];
                petUid = (string)data[1];
                curCharType = (int)data[2];
                levelArray = (int[])data[3];
            }      
        }  
    }
}
