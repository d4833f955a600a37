/*
 * Builds and runs the save-slot screen: it lists stored saves as a grid of slot items, lets the
 * player create, delete or load a slot, and then moves on to the main scene or the connection
 * window. ShowWindow sets up navigation and Bluetooth state and then starts FillSaveItem.
 * FillSaveItem rebuilds the grid from GameData.data and passes each item to InitDataItem, which
 * binds the create, delete or load handlers. Each handler reads the slot number from the clicked
 * item's parent name into GameData.curSlot. The load paths run GameData.Load on a background
 * thread and return to the main thread to act on GameData.dataState.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 

/// <summary>
/// Each grid item's GameObject name is its slot number, so handlers can recover the slot from the
/// clicked control's parent.
/// </summary>
public class UISave : UIBaseWindow 
{
    private GameObject btnRight;
    private GameObject btnLeft;
    private GameObject confirmBox;
    private GameObject btnClose;

    private UILabel boxText;

    /// <summary>
    /// Filled at awake from the children DataSlot/0 to DataSlot/5, one entry per array element.
    /// </summary>
    private GameObject[] dataSlot = new GameObject[6];
    private UIGrid grid;

    public GameObject saveItemPrefab;
    /// <summary>
    /// Generated slot items in slot order, so slot n sits at index n-1; the grayed filler item
    /// added after them is not in this list.
    /// </summary>
    private List<GameObject> dataSlotList = new List<GameObject>();

    private GameObject testEntrance;
    private GameObject soundBtn;
    private bool isTestPressed = false;

    public override void ShowWindow()
    {
        base.ShowWindow();

        GameData.isFirstShowMainWindow = true;

        // The navigation window gets the value 2, a callback that opens the start window, and a
        // title string, packed into one object array.
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData(new object[]{2, (System.Action)(() => 
            {
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Start, null); 
            }), "存档"}));
        // Scanning stops and any connected device is disconnected each time this screen is shown;
        // the disconnect runs only when the recorded state is CONNECTED.
        PlatformTools.StopBLEScan();
        if(InternalMsgManager.instance.ble_connect_state == InternalMsgManager.BleConnectState.CONNECTED)
        {
            PlatformTools.DisconnectBle();
        }
        UIManager.GetInstance().whiteInOut.SetActive(false);
        UIManager.GetInstance().HideStar();
        // Started by name so that DeleteSlot can stop and restart the same coroutine with
        // StopCoroutine("FillSaveItem").
        StartCoroutine("FillSaveItem");
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        this.windowData.showMode = UIWindowShowMode.HideOther;
        this.windowData.windowType = UIWindowType.Normal;
        this.windowID = WindowID.WindowID_Save;
    }

    public override void InitWindowOnAwake()
    {
        // The window data is assigned before base.InitWindowOnAwake runs, so the base setup
        // already has this window's mode, type and ID.
        this.InitWindowData();
        base.InitWindowOnAwake();
        for(int i = 0;i<6;i++)
        {
            dataSlot[i] = GameUtility.FindDeepChild(this.gameObject, string.Format("DataSlot/{0}",i)).gameObject;
        }
        confirmBox = GameUtility.FindDeepChild(this.gameObject, "ConfirmBox").gameObject;
        btnLeft = GameUtility.FindDeepChild(this.gameObject, "ConfirmBox/content/btnLeft").gameObject;
        btnRight = GameUtility.FindDeepChild(this.gameObject, "ConfirmBox/content/btnRight").gameObject;
        btnClose = GameUtility.FindDeepChild(this.gameObject, "ConfirmBox/content/btnClose").gameObject;
        boxText = GameUtility.FindDeepChild<UILabel>(this.gameObject, "ConfirmBox/content/Label");
        soundBtn = GameUtility.FindDeepChild(this.gameObject, "BtnSound").gameObject;

        grid = GameUtility.FindDeepChild<UIGrid>(this.gameObject ,"ScrollView/Grid");

        // isBgMusicOn is treated as a 1/0 flag; the sprite shows the current value at awake, and
        // the click handler flips the flag and refreshes the sprite.
        soundBtn.GetComponent<UISprite>().spriteName = SoundManager.instance.isBgMusicOn == 1 ? "sound_on" : "sound_off";
        UIEventListener.Get(soundBtn).onClick = (GameObject a) => {
            SoundManager.instance.isBgMusicOn = (SoundManager.instance.isBgMusicOn == 1) ? 0 : 1;
            soundBtn.GetComponent<UISprite>().spriteName = SoundManager.instance.isBgMusicOn == 1 ? "sound_on" : "sound_off";
        };

        testEntrance = GameUtility.FindDeepChild(this.gameObject, "testEntrance").gameObject;
        // onPress fires on both press and release, and TestEntrancePress tells them apart by the
        // bool.
        UIEventListener.Get(testEntrance).onPress = TestEntrancePress; 
    }

    private void TestEntrancePress(GameObject o, bool isPressed)
    {
        isTestPressed = isPressed;

        if (isPressed)
        {
            // Stopping first restarts the 15 second count from zero on each new press instead of
            // running two timers at once.
            StopCoroutine("CheckPressTime");
            StartCoroutine("CheckPressTime");
        }
        else
        {
            // Releasing before the time is up cancels the count, so only a continuous hold reaches
            // the test load.
            StopCoroutine("CheckPressTime");
        }
    }

    /// <summary>
    /// Adds frame times until at least 15 seconds have passed, then loads slot 0 the same way
    /// OnLoadClick loads a chosen slot.
    /// </summary>
    private IEnumerator CheckPressTime()
    {
        float time = 0;
        while (time < 15)
        {
            time += Time.deltaTime;
            // Yields once per frame; at 60 frames per second the loop ends after about 900 frames.
            yield return 0;
        }

        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Waiting, new ShowWindowData(true));
        GameData.curSlot = 0; // 测试模式，默认读恰比那一档存档。
        // GameData.Load runs off the main thread, and the result is handled on the main thread
        // through Loom.QueueOnMainThread, where the UI calls below run.
        Loom.RunAsync(() =>
        {
            GameData.Load();
            Loom.QueueOnMainThread(() =>
            {
                UIManager.GetInstance().HideWindow(WindowID.WindowID_Waiting);

                // Missing data opens the connection window; broken data only logs and leaves the
                // waiting window hidden with this screen still showing.
                if (GameData.dataState == GameData.DataState.NotExist)
                {
                    Debug.Log("存档数据丢失！");
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_BleConnect, null);
                }
                else if (GameData.dataState == GameData.DataState.Broken)
                {
                    Debug.Log("存档文件损坏！");
                }
                else if (GameData.dataState == GameData.DataState.Normal)
                {
                    Debug.Log("存档读取成功！");

                    UIManager.GetInstance().HideWindow(WindowID.WindowID_Navigation);

                    if (GameData.curSlot == 0) // 直接进主场景
                    {
                        GameManager.Instance.LoadGameScene("MainScene", () => {
							UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
                            EnergyDecreaseUtility.instance.CheckOfflineTime();
						});
                    }
                    else
                    {
                        UIManager.GetInstance().ShowWindow(WindowID.WindowID_BleConnect, null);
                    }
                }
            });
        });
        yield return 0;
    }

    private IEnumerator FillSaveItem()
    {
        // The closure bound to btnDeleteData further down keeps this same list reference.
        List<GameData.SaveData> datas = GameData.data;

        // 清空上次遗留的数据
        dataSlotList.Clear();
        // Destroy takes effect at the end of the frame, so the old children are still counted
        // here; the wait below lets them go before the grid is repositioned.
        for (int i = 0; i < grid.transform.childCount; ++i)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }
        yield return new WaitForEndOfFrame();
        grid.Reposition();

        // Five items are made while there are at most six saves, otherwise one less than the save
        // count. For example, 4 saves give items 1 to 5, and 8 saves give items 1 to 7.
        if(datas.Count <= 6)
        {
            for(int i = 1;i < 6;i++)
            {
                GameObject item = NGUITools.AddChild(grid.gameObject, saveItemPrefab);
                item.name = i.ToString();
                dataSlotList.Add(item);
            }
        }
        else
        {
            for(int i=1;i<datas.Count;i++)
            {
                GameObject item = NGUITools.AddChild(grid.gameObject, saveItemPrefab);
                item.name = i.ToString();
                dataSlotList.Add(item);
            }
        }

        //////补充空存档位置
        GameObject lastOne = NGUITools.AddChild(grid.gameObject, saveItemPrefab);
        // The item added above is a grayed filler placed after the real slots; its buttons, icon
        // and labels are hidden and it gets no handlers.
        GameUtility.FindDeepChild(lastOne, "btnCreate").gameObject.SetActive(false);
        GameUtility.FindDeepChild(lastOne, "btnDelete").gameObject.SetActive(false);
        GameUtility.FindDeepChild(lastOne, "icon").gameObject.SetActive(false);
        GameUtility.FindDeepChild(lastOne, "Name").gameObject.SetActive(false);
        GameUtility.FindDeepChild(lastOne, "Time").gameObject.SetActive(false);

        GameUtility.FindDeepChild(lastOne,"BG").gameObject.GetComponent<UISprite_shader>().SetGray();


        // Bitmask of occupied slots, with slot n stored at bit n+1. Example: slots 1 and 3 set
        // bits 2 and 4, giving occupiedSlots = 20.
        int occupiedSlots = 0;
        // A save in slot 0 gets no grid item, so it is skipped here and in the delete toggle.
        for (int i = 0; i < datas.Count; ++i)
        {
            if (datas[i].slot == 0) continue;

            // The save goes to the item at index slot-1; the index must lie within dataSlotList.
            InitDataItem(datas[i].slot - 1, datas[i]);

            occupiedSlots |= (1 << (datas[i].slot + 1));
        }

        // Each item whose slot bit was not set above is shown as an empty slot with a create
        // button.
        for (int i = 1; i <= dataSlotList.Count; ++i)
        {
            if ((occupiedSlots & (1 << (i + 1))) == 0)
            {
                InitDataItem(i - 1);
            }
        }

        // Each press flips the delete button of every occupied slot between hidden and shown; the
        // buttons start hidden from InitDataItem.
        UIEventListener.Get(GameUtility.FindDeepChild(this.gameObject, "btnDeleteData").gameObject).onClick = (obj)=> 
        {
                      
          for (int i = 0; i < datas.Count; ++i)
          {
            if (datas[i].slot == 0) continue;

			GameUtility.FindDeepChild(dataSlotList[datas[i].slot - 1], "btnDelete").gameObject.SetActive(!GameUtility.FindDeepChild(dataSlotList[datas[i].slot - 1], "btnDelete").gameObject.activeSelf);

		  }
         
        };

        // 营造一个可以滚动的假象
        grid.Reposition();

        // Yields once more after the grid has been laid out.
        yield return 0;
    }

    void OnDeleteClick(GameObject go)
    {
        // The clicked button's parent is the slot item, whose name FillSaveItem set to the slot
        // number.
        GameData.curSlot = int.Parse(go.transform.parent.name);
        boxText.text = "删除了存档\n会丢失恰比的游戏记录哦!!";
        confirmBox.gameObject.SetActive(true);
        btnLeft.GetComponentInChildren<UILabel>().text = "还是算了";
        btnRight.GetComponentInChildren<UILabel>().text = "我要删除";

        // Assigning onClick replaces the handlers from any earlier dialog, because the create and
        // delete flows share the same three buttons.
        UIEventListener.Get(btnLeft).onClick = OnConfirmCancel;
        UIEventListener.Get(btnClose).onClick = OnConfirmCancel;
        UIEventListener.Get(btnRight).onClick = OnConfirmAgain;
        FadeInOutUtility.FadeIn(confirmBox, null);
    }

    void OnCreateClick(GameObject go)
    {
        GameData.curSlot = int.Parse(go.transform.parent.name);
        boxText.text = "是否创建新的精灵档案!?";
        confirmBox.gameObject.SetActive(true);
        btnLeft.GetComponentInChildren<UILabel>().text = "还是算了";
        btnRight.GetComponentInChildren<UILabel>().text = "我要创建";
        UIEventListener.Get(btnLeft).onClick = OnConfirmCancel;
        UIEventListener.Get(btnClose).onClick = OnConfirmCancel;
        // Confirming create only opens the head selection window; the slot number is already
        // stored in GameData.curSlot.
        UIEventListener.Get(btnRight).onClick = (GameObject fu)=> { UIManager.GetInstance().ShowWindow(WindowID.WindowID_HeadChosen, null); };
        FadeInOutUtility.FadeIn(confirmBox, null);
    }

    void OnConfirmAgain(GameObject go)
    {
        // The second prompt is built only after the fade out finishes, so the box is not rewritten
        // while it is still fading.
        FadeInOutUtility.FadeOut(confirmBox, () => { StartCoroutine(ConfirmAgain()); });
    }

    /// <summary>
    /// Waits one frame, then reopens the box as a second confirmation with the two button roles
    /// swapped.
    /// </summary>
    IEnumerator ConfirmAgain()
    {
        yield return null;
        boxText.text = "真的要删除吗?!";
        btnRight.GetComponentInChildren<UILabel>().text = "还是算了";
        // Delete now sits on the left button and cancel on the right, the reverse of the first
        // prompt.
        btnLeft.GetComponentInChildren<UILabel>().text = "我要删除";
        UIEventListener.Get(btnRight).onClick = OnConfirmCancel;
        UIEventListener.Get(btnLeft).onClick = DeleteSlot;
        FadeInOutUtility.FadeIn(confirmBox, null);
    }

    void DeleteSlot(GameObject go)
    {
        // After the box fades out, the slot in GameData.curSlot is deleted; the grid is rebuilt
        // only when the delete callback runs.
        FadeInOutUtility.FadeOut(confirmBox, () => 
        { 
            confirmBox.SetActive(false);
            GameData.Delete(GameData.curSlot, () =>
            {
                UIManager.GetInstance().ShowMessageBox("存档已删除", 2f);
                // Stopping first ensures only one rebuild runs at a time if a previous fill is
                // still waiting for the end of the frame.
                StopCoroutine("FillSaveItem");
                StartCoroutine("FillSaveItem");
            }); 
        });
    }

    void OnConfirmCancel(GameObject go)
    {
        // Hides the box after the fade so it no longer takes input.
        FadeInOutUtility.FadeOut(confirmBox, () => { confirmBox.SetActive(false); });
    }

    /// <summary>
    /// Loads the slot named by the clicked item's parent and handles the result just like the
    /// long-press test path.
    /// </summary>
    void OnLoadClick(GameObject go)
    {
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Waiting, new ShowWindowData(true));
        GameData.curSlot = int.Parse(go.transform.parent.name);
        Loom.RunAsync(() =>
        {
            GameData.Load();
            Loom.QueueOnMainThread(() =>
            {
                UIManager.GetInstance().HideWindow(WindowID.WindowID_Waiting);

                if (GameData.dataState == GameData.DataState.NotExist)
                {
                    Debug.Log("存档数据丢失！");
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_BleConnect, null);
                }
                else if (GameData.dataState == GameData.DataState.Broken)
                {
                    Debug.Log("存档文件损坏！");
                }
                else if (GameData.dataState == GameData.DataState.Normal)
                {
                    Debug.Log("存档读取成功！");

                    UIManager.GetInstance().HideWindow(WindowID.WindowID_Navigation);

                    if (GameData.curSlot == 0) // 直接进主场景
                    {
                        GameManager.Instance.LoadGameScene("MainScene", () => {
							UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
                            EnergyDecreaseUtility.instance.CheckOfflineTime();
						});
                    }
                    else
                    {
                        UIManager.GetInstance().ShowWindow(WindowID.WindowID_BleConnect, null);
                    }
                }
            });
        });
    }

    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow(winData);
           // Any save in slot 5 with the fixed default pet name is deleted before the screen is
           // used.
           GameData.CheckData();
        var list = GameData.data;
        if (list.Count != 0)
        {
            
 
            for (int i = 0; i < list.Count; ++i)
            {
                 if(list[i].slot == 5 && list[i].name == "恰比")
                {
                    GameData.Delete(5);
                }
            }
        }

        // With no saves at all, a default Rich player is built in slot 0 with a fixed name and
        // icon 1, and level 1 is set for indices 0 to 5 through ChangeLv.
        if(list.Count == 0)
        {
            GameData.curPlayer = new GameData.Player(GameData.DataType.Rich);
            GameData.curPlayer.mPet.name = "恰比";
            GameData.curPlayer.mPet.iconID = 1;
            GameData.curPlayer.mPet.petUid = string.Empty;
            GameData.curPlayer.mPet.charType = 1;
            GameData.curSlot = 0;

            for (int i = 0; i < 6; ++i)
            {
                GameData.curPlayer.mPet.ChangeLv(i, 1);
            }

            // curPlayer is cleared only in the callback, after the record completes, so it stays
            // set while the data is being written.
            GameData.RecordData(()=> 
            {
                GameData.curPlayer = null;
            });
        }

        // The confirm box always starts hidden on reset.
        confirmBox.SetActive(false);
    }

    /// <summary>
    /// Sets up the slot item at the given index. A null save shows the empty create layout; any
    /// save shows its name, creation date and head icon, and both the name and the icon load the
    /// slot.
    /// </summary>
    public void InitDataItem(int index, GameData.SaveData sd = null)
    {
        GameObject obj = dataSlotList[index];
        GameObject btnCreate = GameUtility.FindDeepChild(obj, "btnCreate").gameObject;
        GameObject btnDelete = GameUtility.FindDeepChild(obj, "btnDelete").gameObject;
        UISprite icon = GameUtility.FindDeepChild<UISprite>(obj, "icon/Sprite");
        UITexture uitxt = GameUtility.FindDeepChild<UITexture>(obj, "icon/Head");

        if (sd == null)
        {
            btnCreate.SetActive(true);
            GameUtility.FindDeepChild<UILabel>(obj, "Name").gameObject.SetActive(false);
            GameUtility.FindDeepChild<UILabel>(obj, "Time").gameObject.SetActive(false);
            UIEventListener.Get(btnCreate).onClick = OnCreateClick;

            // An empty slot clears the head texture and shows a fixed sprite on the icon, whose
            // parent also opens the create dialog.
            uitxt.mainTexture = null;
            icon.spriteName = "登录功能5";

            UIEventListener.Get(icon.transform.parent.gameObject).onClick = OnCreateClick;

            btnDelete.SetActive(false);
        }
        else if(sd.dataType == GameData.DataType.Rich)
        {
            // For a Rich save the create button is hidden, and the date is shown as
            // year/month/day, for example 2020/03/07.
            btnCreate.SetActive(false);
            GameUtility.FindDeepChild<UILabel>(obj, "Name").gameObject.SetActive(true);
            GameUtility.FindDeepChild<UILabel>(obj, "Name").text = sd.name;
            GameUtility.FindDeepChild<UILabel>(obj, "Time").gameObject.SetActive(true);
            GameUtility.FindDeepChild<UILabel>(obj, "Time").text = sd.creationTime.ToString("yyyy/MM/dd");
            UIEventListener.Get(GameUtility.FindDeepChild<UILabel>(obj, "Name").gameObject).onClick = OnLoadClick;

            btnDelete.SetActive(false);
            // The delete button stays hidden until btnDeleteData toggles it, but its handler is
            // bound now.
            UIEventListener.Get(btnDelete).onClick = OnDeleteClick;

            icon.spriteName = null;
            // The texture path is built from the save's icon value; icon 3 gives
            // Texture/HeadIcon/TX_save_3, and the as-cast yields null if that resource does not
            // load as a Texture.
            uitxt.mainTexture = Resources.Load("Texture/HeadIcon/" + "TX_save_" + sd.icon) as Texture;
            UIEventListener.Get(icon.transform.parent.gameObject).onClick = OnLoadClick;
        }else
        {
            // Saves of any other data type get exactly the same layout and handlers as the Rich
            // branch.
            btnCreate.SetActive(false);
            GameUtility.FindDeepChild<UILabel>(obj, "Name").gameObject.SetActive(true);
            GameUtility.FindDeepChild<UILabel>(obj, "Name").text = sd.name;
            GameUtility.FindDeepChild<UILabel>(obj, "Time").gameObject.SetActive(true);
            GameUtility.FindDeepChild<UILabel>(obj, "Time").text = sd.creationTime.ToString("yyyy/MM/dd");
            UIEventListener.Get(GameUtility.FindDeepChild<UILabel>(obj, "Name").gameObject).onClick = OnLoadClick;

            btnDelete.SetActive(false);
            UIEventListener.Get(btnDelete).onClick = OnDeleteClick;

            icon.spriteName = null;
            uitxt.mainTexture = Resources.Load("Texture/HeadIcon/" + "TX_save_" + sd.icon) as Texture;
            UIEventListener.Get(icon.transform.parent.gameObject).onClick = OnLoadClick;
        }
    }
}
