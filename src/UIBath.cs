/*
 * Runs a bath mini-game window in which the player picks two bath items and then stirs them by
 * dragging a joystick bar. ShowWindow draws two target item ids from the player's owned items and
 * builds a grid of item buttons from config and save data; the grid sends SelectBathItem and
 * ClickUnlockBath messages that OnMessage handles. Each pick drops a 3D model in the DropBathItem
 * coroutine; when two picks are in, an emotion is rolled from weights chosen by how many picks
 * match the targets. Update then counts stirring time, lights one of six dots per half second of
 * motion, and after the sixth hands off to BathLogic.instance.StartBubbleLogic.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using PathologicalGames;
using Context.Core;

public class UIBath : UIBaseWindow
{
    /// <summary>
    /// Sets how many dot children ("b1/b1" to "b6/b1") are looked up and how many half-second stir
    /// intervals must pass before the bubble stage starts.
    /// </summary>
    const int NEED_CIRCLE_CNT = 6;

    /// <summary>
    /// Instantiated once per grid entry by FillBathItem.
    /// </summary>
    public GameObject bathItemPrefab;
    
    GameObject guo;
    Transform bar;
    GameObject leftBtn, rightBtn;
    UISprite joyStick;
    /// <summary>
    /// Two slots that show the icons of the picked items; itemList keeps them in order, so slot k
    /// shows selectItemList[k].
    /// </summary>
    Transform item_1, item_2;
    float barPosZ;
    List<Transform> itemList = new List<Transform>();
    GameObject btnBack;
    GameObject bathItemSelectBar;
    UIGrid grid;
    UIProgressBar proBar;

    GameObject zhenfaObj;
    List<GameObject> zhenfaDotList = new List<GameObject>();

    //菜单买价格
    GameObject buyBox;
    UILabel costMoney, secName;
    UISprite iconImg;
    GameObject tips;

    //摇葫芦时显示的提示
    GameObject stirTips;

    public Animator effectBowen;

    UIBathItem bathItem;
    /// <summary>
    /// Two target ids drawn in ShowWindow from the player's owned items and compared with the picks
    /// in DropBathItem; an entry keeps its earlier value when there is nothing to draw.
    /// </summary>
    int[] needBathItem = new int[2];

    /// <summary>
    /// Picked item ids in pick order; OnMessage never lets it grow past two, so a third pick is
    /// ignored until one is deselected.
    /// </summary>
    List<int> selectItemList = new List<int>();
    UITweener itemSelectTween;
    FigureGesture fg;
    /// <summary>
    /// Registered in ShowWindow and removed again in both hide methods, so OnMessage only receives
    /// these while the window is shown.
    /// </summary>
    List<string> messageList = new List<string>()
    {
        "SelectBathItem",
        "ClickUnlockBath",
        "PetCharLevelUp",
    };

	public GameObject bubbleGunPrefab;
    public GameObject waterGunPrefab;
    public GameObject bubbleEnergyBallPrefab;

    /// <summary>
    /// Config entries in display order: owned items first, then unlocked but unbought, then locked;
    /// ownAmount and unBuyAmount are the sizes of the first two blocks and serve as insertion
    /// indexes.
    /// </summary>
    List<ConfigData.CBathItem> bathItemList = new List<ConfigData.CBathItem>();
    List<int> newBathItemList = new List<int>();
    int ownAmount;
    int unBuyAmount;

    /// <summary>
    /// Set by the bar's onPress handler and read every frame by Update to choose between the
    /// stirring branch and the release branch.
    /// </summary>
    bool isPressedBar;
    /// <summary>
    /// True from the first stirring frame of a press until release; Update uses it to run the
    /// gesture start and end steps once each.
    /// </summary>
    bool isStartMove;
    Vector3 circleStartPos;
    Vector3 tmpPos = Vector3.zero;
    /// <summary>
    /// Number of zhenfa dots lit so far; it is an index into zhenfaDotList after being incremented,
    /// and is reset at NEED_CIRCLE_CNT, so it stays in 0..5 between frames.
    /// </summary>
    int drawCircleCnt;

	// Use this for initialization
    public override void InitWindowOnAwake()
    {
        // Sets windowID and windowData before any lookups.
        base.InitWindowOnAwake();
        InitWindowData();
        
		buyBox = GameUtility.FindDeepChild(gameObject, "BuyBox").gameObject;
		costMoney = GameUtility.FindDeepChild<UILabel>(gameObject, "BuyBox/content/Label/value");
		secName = GameUtility.FindDeepChild<UILabel>(gameObject, "BuyBox/content/Label/name");
        iconImg = GameUtility.FindDeepChild<UISprite>(gameObject, "BuyBox/content/shopItem/img");
        tips = GameUtility.FindDeepChild(gameObject, "Tips").gameObject;

        stirTips = GameUtility.FindDeepChild(gameObject, "GuoPan/StirTips").gameObject;

        btnBack = GameUtility.FindDeepChild(gameObject, "btnBack").gameObject;

        bathItemSelectBar = GameUtility.FindDeepChild(gameObject, "BathItemSelect").gameObject;
        grid = GameUtility.FindDeepChild<UIGrid>(gameObject, "BathItemSelect/bar/ScrollView/Grid");
        proBar = GameUtility.FindDeepChild<UIProgressBar>(gameObject, "progress");
      
        item_1 = GameUtility.FindDeepChild(gameObject, "Item_1").gameObject.transform;
        item_2 = GameUtility.FindDeepChild(gameObject, "Item_2").gameObject.transform;
        itemList.Add(item_1);
        itemList.Add(item_2);

        joyStick = GameUtility.FindDeepChild<UISprite>(gameObject, "GuoPan/JiaoshiGun/JoyStick");

        bar = GameUtility.FindDeepChild(gameObject, "GuoPan/JiaoshiGun/JoyStick/bar").gameObject.transform;

        leftBtn = GameUtility.FindDeepChild(gameObject, "BathItemSelect/bar/LeftBtn").gameObject;
        rightBtn = GameUtility.FindDeepChild(gameObject, "BathItemSelect/bar/RightBtn").gameObject;
        effectBowen = GameUtility.FindDeepChild<Animator>(gameObject, "GuoPan/Effect_Bowen/SP00001 (1)/guomian");

        //摇出法阵的点
        zhenfaObj = GameUtility.FindDeepChild(gameObject, "BG/Zhenfa1").gameObject;
        zhenfaDotList.Clear();
        tips.SetActive(false);
        // Hides every dot and caches it so ShowWindow and Update can toggle dots by index.
        for (int i = 0; i < NEED_CIRCLE_CNT; i++)
        {
            GameObject zhenfaDot = GameUtility.FindDeepChild(zhenfaObj, "b" + (i + 1) + "/b1").gameObject;
            zhenfaDot.SetActive(false);
            zhenfaDotList.Add(zhenfaDot);
        }

		UIEventListener.Get(leftBtn).onClick = (GameObject o) =>
        {
        };
        UIEventListener.Get(rightBtn).onClick = (GameObject o) =>
        {
        };
        // Loads MainScene and, once it has loaded, shows the main window and applies the energy
        // decrease for the bath function.
        UIEventListener.Get(GameUtility.FindDeepChild(btnBack, "btn").gameObject).onClick = delegate (GameObject o)
        {
            GameManager.Instance.LoadGameScene("MainScene", delegate ()
            {
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData());

                EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Bath);
            }, false, true);
        };
        // Holds isPressedBar true only while the bar is pressed.
        UIEventListener.Get(bar.gameObject).onPress = delegate (GameObject o, bool isPressed)
          {
              if (isPressed)
              {
                  isPressedBar = isPressed;
              }
              else
              {
                  isPressedBar = false;
              }
          };
        // bathItem is the entry stored by the last ClickUnlockBath message. If coins cover the
        // price, the price is deducted (e.g. 100 coins, price 30 leaves 70), the id goes into the
        // bag, the coin change is broadcast, and the data is saved; otherwise the tips label fades
        // in and fades out one second later. In both cases the buy box fades out.
        UIEventListener.Get(GameUtility.FindDeepChild(gameObject, "BuyBox/content/btnBuy").gameObject).onClick = delegate (GameObject go)
        {
            if (GameData.curPlayer.coin >= bathItem.item.price)
            {
                GameData.curPlayer.coin -= bathItem.item.price;
                GameData.curPlayer.bathItemList.Add(bathItem.item.id);
                bathItem.item.state = 2;
                Facade.Instance.SendMessageCommand("ChangeCoin", GameData.curPlayer.coin);
                GameData.Save(false, null);

                // Re-sorts the list; the bought id is now in the bag, so its grid entry is
                // refreshed as owned.
                StartCoroutine("UpdateBathItem");
                Debug.Log("Money is   " + GameData.curPlayer.coin);
            }
            else
            {
                FadeInOutUtility.FadeIn(tips, delegate
                {
                    base.StartCoroutine(GameUtility.DelayToInvokeDo(delegate
                    {
                        FadeInOutUtility.FadeOut(tips, delegate
                        {
                            tips.SetActive(false);
                        });
                    }, 1f));
                });
                Debug.LogWarning("you have no enough money to buy it");
            }

            FadeInOutUtility.FadeOut(buyBox, delegate
            {
                buyBox.SetActive(false);
            });
        };
        UIEventListener.Get(GameUtility.FindDeepChild(gameObject, "BuyBox/content/btnCancel").gameObject).onClick = delegate (GameObject go)
        {
            FadeInOutUtility.FadeOut(buyBox, delegate
            {
                buyBox.SetActive(false);
            });
        };
        UIEventListener.Get(GameUtility.FindDeepChild(gameObject, "BuyBox/content/btnClose").gameObject).onClick = delegate (GameObject go)
        {
            FadeInOutUtility.FadeOut(buyBox, delegate
            {
                buyBox.SetActive(false);
            });
        };

        fg = new FigureGesture();

        proBar.value = 0;
    }


    public override void InitWindowData()
    {
        base.InitWindowData();

        windowID = WindowID.WindowID_Bath;
        // HideOther hides other windows while this one shows.
        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.windowType = UIWindowType.Normal;
    }

    SpawnPool pool;
    PrefabPool prefabPool;//从pool中获取不同类型的泡澡道具prfab
    /// <summary>
    /// Registers options for the Resources prefabs named "1" to "4" on the "BathPool" spawn pool,
    /// then creates a prefab pool from the option at the index equal to the pool's current count.
    /// </summary>
    void InitBathPool()
    {
        pool = PoolManager.Pools["BathPool"];
        prefabPool = new PrefabPool(Resources.Load<Transform>("1"));
       
        for (int i = 0; i < 4; i++)
        {
            if (pool._perPrefabPoolOptions.Contains(prefabPool) == false)
            {
                prefabPool = new PrefabPool(Resources.Load<Transform>("" + (i + 1)));
                prefabPool.preloadAmount = 1;
                // Caps each prefab at five live instances, with FIFO recycling off; despawned
                // instances above ten are culled, five per pass, after a five-second delay.
                prefabPool.limitInstances = true;
                prefabPool.limitFIFO = false;
                prefabPool.limitAmount = 5;
                prefabPool.cullDespawned = true;
                prefabPool.cullAbove = 10;
                prefabPool.cullMaxPerPass = 5;
                prefabPool.cullDelay = 5;

                pool._perPrefabPoolOptions.Add(prefabPool);

            }
        }
        pool.CreatePrefabPool(pool._perPrefabPoolOptions[pool.Count]);
    }

    /// <summary>
    /// Plays the tutorial movie full screen and measures time from just before the call. If more
    /// than BATH_MOVIE_DURATION minus two seconds have passed, it counts as watched and sets the
    /// first tutorial flag and saves; otherwise a message box says the animation was skipped. For
    /// example, with a 30-second duration, 29 seconds counts as watched and 10 as skipped.
    /// </summary>
    private IEnumerator PlayVedio(string path)
    {
        DateTime preTime = DateTime.Now;

        bool success = Handheld.PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Hidden);
        if (success)
        {

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Debug.Log("视频播放完成");
            if (DateTime.Now.Subtract(preTime).TotalSeconds > GameDefine.BATH_MOVIE_DURATION -2)
            {
                //看完
                GameData.curPlayer.isWatchingTutoriaArr[0] = 1;
                GameData.Save();
            }
            else
            {
                //跳过
                UIManager.GetInstance().ShowMessageBox("已经跳过引导动画，如需重新观看，请前往“帮助”观看！",
                                                "OK",
                                                delegate (GameObject go)
                                                {
                                                    UIManager.GetInstance().CloseMessageBox();
                                                },
                                               new Vector3(0, 0, -600));
            }
        }
        yield return null;
    }

    /// <summary>
    /// 显示泡澡界面
    /// </summary>
    public override void ShowWindow()
    {
        // Resets per-session state before the grid is rebuilt.
        base.ShowWindow();

        //开启宠物碰撞盒
        ARManager.instance.StartPetCollider();

        //转圈圈计数器
        drawCircleCnt = 0;

        //任务计数
        BathLogic.instance.selectBathItemCnt = 0;

        RandomItem<int> ri = new RandomItem<int>();
        //待完成的任务列表
        if (ri.IsEmpty() && GameData.curPlayer != null)
        {
            for (int i = 0; i < GameData.curPlayer.bathItemList.Count; i++)
            {
                ri.AddItem(GameData.curPlayer.bathItemList[i], 0);
            }
        }

        // Draws the two targets; when the player owns no bath items, ri stays empty and
        // needBathItem is not overwritten.
        for (int i = 0; i < 2; i++)
        {
            if (!ri.IsEmpty())
            {
                needBathItem[i] = ri.GetItem();
            }
        }

        selectItemList.Clear();
        // Rests the bar at the right edge of the joystick circle, whose radius is half its height;
        // a height of 100 gives (50, 0).
        bar.transform.localPosition = Vector2.right * joyStick.height * 0.5f;

        effectBowen.speed = 1;
        for (int i = 0; i < itemList.Count; i++)
        {
            itemList[i].gameObject.SetActive(false);
        }
        isPressedBar = false;
        zhenfaObj.SetActive(false);

        // Paired with RemoveMessage in HideWindow and HideWindowDirectly.
        RegisterMessage(this, messageList);

        for (int i = 0; i < NEED_CIRCLE_CNT; i++)
        {
            zhenfaDotList[i].SetActive(false);
        }

        // Turns off the AR camera and tracking for the bath scene.
        ARManager.instance.StopDeviceCamera();
        ARManager.instance.StopTrack();

        BathLogic.instance.ShowGuo();
        // Rebuilds the item grid over the next frames.
        StartCoroutine(FillBathItem());
    }

    /// <summary>
    /// 更新道具列表
    /// </summary>
    /// <returns></returns>
    public IEnumerator FillBathItem()
    {
        bool dataUpdated = false;
        GameData.Player curPlayer = GameData.curPlayer;

        //引用玩家背包与已解锁物品
        var pocketBath = curPlayer.bathItemList;
        var unlckBath = curPlayer.unlckBathItemList;

        //计数器
        ownAmount = 0;
        unBuyAmount = 0;

        bathItemList.Clear();
        newBathItemList.Clear();

        var bathsConfig = ConfigData.instance.bathsConfig;
        for (var i = 0; i < bathsConfig.Count; i++)
        {
            var item = bathsConfig[i];
            if (pocketBath.Contains(item.id))
            {
                //物品在玩家背包中
                item.state = 2;
                bathItemList.Insert(ownAmount++, item);
            }
            else if (unlckBath.Contains(item.id))
            {
                //物品在玩家的已解锁物品中
                item.state = 1;
                bathItemList.Insert(ownAmount + unBuyAmount++, item);
            }
            else if (curPlayer.mPet.GetLvByType(item.charRqd) >= item.levelRqd)
            {
                //玩家看似未解锁，但实际已经满足解锁条件
                if (item.price == 0)
                {
                    //免费物品放到背包
                    pocketBath.Add(item.id);
                    newBathItemList.Add(item.id);

                    item.state = 2;
                    bathItemList.Insert(ownAmount++, item);
                    // Marks that the save lists changed, so the data is saved at the end.
                    dataUpdated = true;
                }
                else
                {
                    //收费物品放到已解锁
                    unlckBath.Add(item.id);
                    newBathItemList.Add(item.id);

                    item.state = 1;
                    bathItemList.Insert(ownAmount + unBuyAmount++, item);
                    dataUpdated = true;
                }
            }
            else
            {
                //玩家未解锁
                bathItemList.Add(item);
                item.state = 0;
            }
        }

        //清空列表
        for(int i = 0; i < grid.transform.childCount; i++)
        {
            // Destroy only takes effect later in the frame, so the coroutine waits for the end of
            // the frame before repositioning. This lets the grid lay out without the old children.
            Destroy(grid.transform.GetChild(i).gameObject);
        }

        yield return new WaitForEndOfFrame();
        grid.Reposition();

        //根据物品信息初始化他们的外观（显示与物品名称相符合的图片）
        for (int i = 0; i < bathItemList.Count; i++)
        {
            // Each new child is initialised with its list index and then with its config entry, so
            // grid order matches bathItemList order.
            var obj = NGUITools.AddChild(grid.gameObject, bathItemPrefab).GetComponent<UIBathItem>().Init(i);
            var itemScript = obj.GetComponent<UIBathItem>();
            itemScript.InitItem(bathItemList[i]);
        }

        grid.Reposition();

        // Saves only when an item was newly moved into the bag or the unlocked list.
        if (dataUpdated == true)
        {
            GameData.Save();
        }
    }

    /// <summary>
    /// 更新道具栏
    /// </summary>
    /// <returns></returns>
    public IEnumerator UpdateBathItem()
    {
        bool dataUpdated = false;
        GameData.Player curPlayer = GameData.curPlayer;

        //引用玩家背包与已解锁物品
        var pocketBath = curPlayer.bathItemList;
        var unlckBath = curPlayer.unlckBathItemList;

        //计数器
        ownAmount = 0;
        unBuyAmount = 0;

        bathItemList.Clear();
        newBathItemList.Clear();

        var bathsConfig = ConfigData.instance.bathsConfig;
        for (var i = 0; i < bathsConfig.Count; i++)
        {
            var item = bathsConfig[i];
            if (pocketBath.Contains(item.id))
            {
                //物品在玩家背包中
                item.state = 2;
                bathItemList.Insert(ownAmount++, item);
            }
            else if (unlckBath.Contains(item.id))
            {
                //物品在玩家的已解锁物品中
                item.state = 1;
                bathItemList.Insert(ownAmount + unBuyAmount++, item);
            }
            else if (curPlayer.mPet.GetLvByType(item.charRqd) >= item.levelRqd)
            {
                //玩家看似未解锁，但实际已经满足解锁条件
                if (item.price == 0)
                {
                    //免费物品放到背包
                    pocketBath.Add(item.id);
                    newBathItemList.Add(item.id);

                    item.state = 2;
                    bathItemList.Insert(ownAmount++, item);
                    dataUpdated = true;
                }
                else
                {
                    //收费物品放到已解锁
                    unlckBath.Add(item.id);
                    newBathItemList.Add(item.id);

                    item.state = 1;
                    bathItemList.Insert(ownAmount + unBuyAmount++, item);
                    dataUpdated = true;
                }
            }
            else
            {
                //玩家未解锁
                bathItemList.Add(item);
                item.state = 0;
            }
        }

        //遍历列表
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            GameObject item = grid.transform.GetChild(i).gameObject;
            UIBathItem itemScript = item.GetComponent<UIBathItem>();
            //根据物品信息初始化他们的外观（显示与物品名称相符合的图片）
            for (int j = 0; j < bathItemList.Count; j++)
            {
                if (bathItemList[j].id == itemScript.item.id)
                {
                    itemScript.UpdateItem(bathItemList[j]);
                }
            }

        }
        
        // Waits one frame before repositioning the grid.
        yield return 0;
        grid.Reposition();

        GameData.Save();
    }

    public override void HideWindow(Action action = null)
    {
        // Unregisters before hiding so no messages arrive while hidden.
        RemoveMessage(this, messageList);

        base.HideWindow (action);
    }

    public override void HideWindowDirectly()
    {
        RemoveMessage(this, messageList);
        base.HideWindowDirectly();
    }

    public override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        switch (message.Name)
        {
            // The message body is {itemId, selected}. A selection is appended only while fewer
            // than two are picked, and any running drop coroutine is stopped before a new one
            // starts for this id.
            case "SelectBathItem":
                object[] d = (object[])message.Body;
                if ((bool)d[1] == true)
                {
                    if (selectItemList.Count < 2)
                    {
                        selectItemList.Add((int)d[0]);

                        StopCoroutine("DropBathItem");
                        StartCoroutine("DropBathItem", (int)d[0]);
                    }
                }
                else
                {
                    // Walks backwards so RemoveAt does not skip an entry. After a removal, the
                    // first Count slots show the remaining icons and the rest, up to two, are
                    // hidden.
                    for (int i = selectItemList.Count - 1; i >= 0; i--)
                    {
                        if (selectItemList[i] == (int)d[0])
                        {
                            selectItemList.RemoveAt(i);

                            int k = 0;
                            for (k = 0; k < selectItemList.Count; k++)
                            {
                                itemList[k].gameObject.SetActive(true);
                                var icon = GameUtility.FindDeepChild<UISprite>(itemList[k].gameObject, "Icon");
                                icon.spriteName = "icon_" + selectItemList[k];
                            }
                            for (; k < 2; k++)
                            {
                                itemList[k].gameObject.SetActive(false);
                            }
                        }
                    }

                    // Stir tips and the zhenfa circle show only while two items are picked.
                    stirTips.SetActive(selectItemList.Count >= 2 ? true : false);
                    zhenfaObj.SetActive(selectItemList.Count >= 2 ? true : false);
                }
                break;

            // The body is the clicked grid entry. It fills the buy box with its price, name and
            // icon, and keeps it in bathItem for the buy button.
            case "ClickUnlockBath":
                buyBox.SetActive(true);
   				FadeInOutUtility.FadeIn (buyBox, null);

                UIBathItem script = (UIBathItem)message.Body;
                costMoney.text = script.item.price.ToString();
                secName.text = "是否花费" + script.item.price.ToString() + "金购买" + ConfigData.instance.itemsConfig[script.item.id].name;
                iconImg.spriteName = "icon_" + script.item.id;
                bathItem = script;
                Debug.Log(script.item.id);
                break;
            case "PetCharLevelUp":
                // A level-up may satisfy some levelRqd, so the list is re-sorted to unlock those
                // items.
                StartCoroutine("UpdateBathItem");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Drops the picked item's model into the pot, then refreshes the slots and, when two items are
    /// picked, rolls the emotion. BathLogic.instance.isItemDrop stays true while the model is
    /// falling.
    /// </summary>
    IEnumerator DropBathItem(int itemID)
    {
        float g = 0.001f, v = 0.2f, t = 0;

        bool notHit = true;

        GameObject prefab = Resources.Load("Models/Items/" + itemID) as GameObject;
        GameObject item = Instantiate(prefab, Vector3.zero, Quaternion.identity);

        var list = item.GetComponentsInChildren<Transform>();
        foreach (Transform trans in list)
            trans.gameObject.layer = LayerMask.NameToLayer("UI");

        item.transform.localScale = Vector3.one * 0.3f;
        // Item 33 is scaled three times, to 0.9 instead of 0.3.
        if (itemID == 33)
            item.transform.localScale *= 3;
        item.transform.position = new Vector3(1000.172f, 1001.5f, 999.25f);

        BathLogic.instance.isItemDrop = true;
        // The model starts at y 1001.5 and falls until it is below 999.487. Each frame it moves by
        // v·t + g·t²/2, v then grows by g·t, and t accumulates deltaTime; the first frame moves
        // zero, and at t ≈ 0.016 the next moves about 0.0032.
        while (item.transform.position.y > 999.487f)
        {
            item.transform.position -= Vector3.up * ((v * t + g * t * t / 2));

            v += g * t;
            t += Time.deltaTime;
            Vector3 pos = item.transform.position;
            // notHit makes the splash effect and throw sound play once, when the model first
            // passes y 999.949.
            if (pos.y < 999.949f && notHit)
            {
                GameObject s_prefab = Resources.Load("Prefabs/Effect_Spurting") as GameObject;
                GameObject eff = Instantiate(s_prefab, new Vector3(1000.172f, 999.778f, 999.25f), Quaternion.identity);

                foreach (Transform trans in eff.transform)
                    trans.gameObject.layer = LayerMask.NameToLayer("UI");
                SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_BATH_THROW);
                notHit = false;
            }
            yield return null;
        }
        Destroy(item.gameObject);
        BathLogic.instance.isItemDrop = false;

        // Shows a slot for each pick and hides the rest.
        int i = 0;
        for (i = 0; i < selectItemList.Count; i++)
        {
            itemList[i].gameObject.SetActive(true);
            var icon = GameUtility.FindDeepChild<UISprite>(itemList[i].gameObject, "Icon");

            icon.spriteName = "icon_" + selectItemList[i];
        }
        for (; i < 2; i++)
        {
            itemList[i].gameObject.SetActive(false);
        }

        zhenfaObj.SetActive(selectItemList.Count >= 2 ? true : false);
        stirTips.SetActive(selectItemList.Count >= 2 ? true : false);
        if (selectItemList.Count >= 2)
        {
            stirTips.SetActive(true);
            SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_BATH_FAZHEN_START);
            //计算有几个是命中的
            rightCount = 0;
            // Compares each pick with each target. Picks {5, 7} against targets {7, 9} give
            // rightCount 1, so the emotion is rolled from oneRightProbArray.
            for (int j = 0; j < 2; j++)
            {
                for (int k = 0; k < 2; k++)
                    if (selectItemList[j] == needBathItem[k])
                        rightCount++;
            }
            if (rightCount == 1)
            {
                BathLogic.emotion = GetEmotionType(oneRightProbArray);
            }
            else if (rightCount == 2)
            {
                BathLogic.emotion = GetEmotionType(allRightProbArray);
            }
            else if (rightCount == 0)
            {
                BathLogic.emotion = GetEmotionType(allWrongProbArray);
            }

            Debug.Log("bath emotion is " + BathLogic.emotion);
        }
        yield return null;
    }

    void ShowBar(bool isBarEnable)
    {
        bar.gameObject.SetActive(isBarEnable);
    }

    private int rightCount = 0;

    /// <summary>
    /// Weights per emotion index, passed to GetEmotionType; index i is cast to ConfigData.Emotion,
    /// and each array sums to 100. Two matches can only roll index 3 or 4, and no match only index
    /// 0 or 1.
    /// </summary>
    public int[] allRightProbArray = { 0, 0, 0, 80, 20 };
    public int[] oneRightProbArray = { 10, 20, 50, 20, 0 };
    public int[] allWrongProbArray = { 20, 80, 0, 0, 0 };
    /// <summary>
    /// Makes sure the OnStart handler is added once, however often ResetWindow runs.
    /// </summary>
    private bool showInit = false;//解决Add：重现泡澡界面top退场动画失效问题

    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow();

        // Moves the back button to y = 640/ratio + half its sprite height, above the top edge;
        // with ratio 1 and height 100 that is 690.
        btnBack.transform.localPosition -= new Vector3(0, btnBack.transform.localPosition.y - (640f / GameDefine.ratio + btnBack.GetComponentInChildren<UISprite>().height / 2));

        // Moves the item bar to y = −(640/ratio + sprite height + 50), below the bottom edge; with
        // ratio 1 and height 80 that is −770.
        bathItemSelectBar.transform.localPosition -= new Vector3(0, bathItemSelectBar.transform.localPosition.y + 640 / GameDefine.ratio + bathItemSelectBar.GetComponentInChildren<UISprite>().height + 50f);

        if (!showInit)
        {
            //Bath界面执行init后执行一次
            OnStart += () =>
            {
                // Tween start points are read when OnStart runs, so they are the offscreen
                // positions set above; the bar slides to 43 − 640/ratio and the back button to
                // 640/ratio − 61.
                TweenPosition tpBottom = bathItemSelectBar.GetComponent<TweenPosition>();
          
                tpBottom.from = bathItemSelectBar.transform.localPosition;
                tpBottom.to = new Vector3(tpBottom.from.x, 43f - 640 / GameDefine.ratio, -592);

                TweenPosition tpTop = btnBack.GetComponent<TweenPosition>();
                tpTop.from = btnBack.transform.localPosition;
                tpTop.to = new Vector3(tpTop.from.x, 640f / GameDefine.ratio - 61f);
            };
            showInit = true; 
        }

        // A boolean in winData.data sets checkTutorial; BallMove reopens this window with false.
        if (winData != null && winData.data != null)
		checkTutorial = (bool)winData.data;
    }


	private bool checkTutorial = false;

	GameObject ball;
	GameObject bubbleGun;
    /// <summary>
    /// Places the energy ball 10 units in front of the gun object and spawns the bubble gun as a
    /// child of the AR camera. When the gun's position tween finishes, BallMove starts.
    /// </summary>
    void StartBubbleLogic()
    {
		ball = Instantiate (bubbleEnergyBallPrefab,
			GunLogic.instance.gameObject.transform.TransformPoint (Vector3.forward * 10),
			Quaternion.identity) as GameObject;
        
		bubbleGun = Instantiate (bubbleGunPrefab,
			bubbleGunPrefab.transform.position,
			bubbleGunPrefab.transform.rotation) as GameObject;

        //由于启动了动态ar，用手机照到东西后销毁了该物体=>下次打开不显示该物体
        bubbleGun.transform.parent = ARManager.instance.arcam.transform;

		bubbleGun.transform.GetComponent<TweenPosition> ().SetOnFinished (new EventDelegate (delegate {
			StartCoroutine(BallMove());
		}));
		bubbleGun.transform.GetComponent<TweenPosition> ().PlayForward ();
    }

    /// <summary>
    /// Picks an index with chance proportional to its weight by subtracting weights from a roll in
    /// [0, total). With {10,20,50,20,0} and a roll of 35: 35 ≥ 10 leaves 25, 25 ≥ 20 leaves 5, and
    /// 5 &lt; 50 returns index 2.
    /// </summary>
    private ConfigData.Emotion GetEmotionType(int[] probs)
    {
        int total = 0;

        for (int i = 0; i < probs.Length; i++)
        {
            total += probs[i];
        }

        int randomRangeRes = UnityEngine.Random.Range(0, total);

        for (int i = 0; i < probs.Length; i++)
        {
            if (randomRangeRes < probs[i])
                return (ConfigData.Emotion)i;
            else
                randomRangeRes -= probs[i];
        }
        // This is reached only when every weight is zero. It then returns the last index.
        return (ConfigData.Emotion)(probs.Length - 1);
    }

	/// <summary>
	/// Moves the ball at 5 units per second toward the gun's position captured at the start, until
	/// it is within 0.2. It then opens the scan window with two callbacks: one opens the bubble
	/// window, the other reopens this window with false.
	/// </summary>
	IEnumerator BallMove()
    {
        Vector3 srcPos = ball.transform.position;
        Vector3 tarPos = bubbleGun.transform.position;

		while (Vector3.Distance (ball.transform.position, tarPos) > 0.2f) {
			ball.transform.position = Vector3.MoveTowards (ball.transform.position, tarPos, Time.deltaTime * 5);
			yield return null;
		}

		UIManager.GetInstance().ShowWindow(WindowID.WindowID_Scan, new ShowWindowData(
			new object[] { new Action(delegate (){
					UIManager.GetInstance ().ShowWindow (WindowID.WindowID_Bath_Bubble);
				}),
				new Action(delegate (){
					UIManager.GetInstance ().ShowWindow (WindowID.WindowID_Bath,new ShowWindowData(false));
				})}));
    }

    float moveTime = 0;
    void Update()
    {
        if (isPressedBar)
        {
            // Stirring is ignored until two items are picked.
            if (selectItemList.Count < 2) return;//没选2个道具时，不允许投
            if (Input.touchCount == 1)
            {
                tmpPos = Input.GetTouch(0).position;
            }
            // Touch offset from the joystick centre in screen pixels, used directly as the bar's
            // local position.
            Vector2 dis = UICamera.lastTouchPosition;
            dis = new Vector2(dis.x - UICamera.currentCamera.WorldToScreenPoint(joyStick.transform.position).x,
                dis.y - UICamera.currentCamera.WorldToScreenPoint(joyStick.transform.position).y);


            // Mouse axis movement beyond ±0.1 counts as stirring: the ripple runs at full speed,
            // the stir sound loops, and moveTime accumulates; otherwise the ripple slows to 0.3.
            if (Input.GetAxis("Mouse X") > 0.1f || Input.GetAxis("Mouse Y") > 0.1f || Input.GetAxis("Mouse X") < -0.1f || Input.GetAxis("Mouse Y") < -0.1f)
            {
                effectBowen.speed = 1;
                SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_BATH_JIAOSHIGUN, true);
                moveTime += Time.deltaTime;
            }
            else
            {
                effectBowen.speed = 0.3f;
                SoundManager.instance.StopSound(SoundManager.SoundType.SOUND_BATH_JIAOSHIGUN);
            }


            Vector3 v = UICamera.currentCamera.ScreenToWorldPoint(tmpPos);
            float joyDis = Vector2.Distance(dis, Vector2.zero);
            // Keeps the bar inside the joystick radius. With height 100 and offset (80, 60), the
            // distance is 100 > 50, so the bar goes to (0.8, 0.6) × 50 = (40, 30).
            if (joyDis < (joyStick.height * 0.5f))
            {
                bar.transform.localPosition = dis;
            }
            else
            {
                bar.transform.localPosition = dis.normalized * joyStick.height * 0.5f;

            }
            bar.transform.localPosition = new Vector3(bar.transform.localPosition.x, bar.transform.localPosition.y, 0);

            // Runs on the first stirring frame of a press: it starts a new gesture record and
            // hides tips and slot icons. It also plays the item bar's tween in reverse.
            if (isStartMove == false)
            {
                fg.Init();
                fg.swipeDatas.Add(bar.transform.localPosition);

                circleStartPos = bar.transform.localPosition;
                isStartMove = true;

                stirTips.SetActive(false);

                moveTime = 0;
                for (int i = 0; i < selectItemList.Count; i++)
                {
                    itemList[i].gameObject.SetActive(false);
                }

                bathItemSelectBar.GetComponent<TweenPosition>().PlayReverse();
            }
            else if (moveTime > 0.5f)
            {
                moveTime = 0;
                drawCircleCnt ++;
                zhenfaDotList[drawCircleCnt - 1].SetActive(true);
                SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_BATH_FAZHEN_LIGHT);

                //转圈圈
                if (drawCircleCnt >= NEED_CIRCLE_CNT)
                {

                    BathLogic.instance.StartBubbleLogic();
                    drawCircleCnt = 0;
                }

            }
        }
        else
        {
            // On release, the bar returns to its rest position and the stir sound stops. If a
            // gesture was in progress, its last point is added and fg.Motion evaluates it; a
            // detected circle is only logged.
            bar.transform.localPosition = Vector2.zero + Vector2.right * joyStick.height * 0.5f;

           
            moveTime = 0;
            effectBowen.speed = 0.3f;

            SoundManager.instance.StopSound(SoundManager.SoundType.SOUND_BATH_JIAOSHIGUN);

            if (isStartMove == false)
            {
                return;
            }
            isStartMove = false;


            fg.swipeDatas.Add(bar.transform.localPosition);
            fg.Motion();

            if (fg.isCircle == true)
            {
                Debug.Log("画了个圈");
            }
        }

    }
}
