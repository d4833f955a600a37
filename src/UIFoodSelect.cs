using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIFoodSelect:UIBaseWindow
{
    private GameObject foodSelectBar;
    private GameObject gainEffect;
    private FoodSelect foodSelect;
    private bool showInit;
    private GameObject buyBox;
    private UILabel costMoney;
    private UILabel secName;
    private Food secFood;
    private Transform bar;
    private GameObject tips;
    void Update()
    {
#if UNITY_EDITOR
        // A debug shortcut, in the editor only: on a phone Escape is the back key.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GameData.Pet cur = GameData.curPlayer.mPet;
            for (int i = 1; i <= 5; i++)
            {
                cur.ChangeLv(i, 99);
            }

            GameData.curPlayer.coin = 99999999;
            GameData.Save(true);
        }
#endif
    }

    /// <summary>
    /// Plays the feeding tutorial movie and marks it watched only if it ran close to full length.
    /// With FEED_MOVIE_DURATION of 56, playback must last over 54 seconds. A shorter run counts as
    /// skipped: the flag stays 0 and a note points the player to Help.
    /// </summary>
    private IEnumerator PlayVedio(string path)
    {
        DateTime preTime = DateTime.Now;
        bool success = Handheld.PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.CancelOnInput);
  
        if (success)
        {
            // Two frame waits after playback so the screen is drawn again before the elapsed time
            // is checked and any message box is shown.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Debug.Log("视频播放完成");

            if (DateTime.Now.Subtract(preTime).TotalSeconds > GameDefine.FEED_MOVIE_DURATION - 2)
            {
                // Slot 1 of isWatchingTutoriaArr is the feeding tutorial, the same slot ShowWindow
                // checks.
                GameData.curPlayer.isWatchingTutoriaArr[1] = 1;
                GameData.Save(false);
            }
            else
            {
                UIManager.GetInstance().ShowMessageBox("已经跳过引导动画，如需重新观看，请前往“帮助”观看！", "OK", delegate(UnityEngine.GameObject a) {
                    UIManager.GetInstance().CloseMessageBox();
                }, Vector3.zero);
            }
        }
        yield return null;
    }

    public override void ShowWindow()
    {
        base.ShowWindow();

        // The movie plays only while the feeding tutorial flag is 0. It is started by name so that
        // StopCoroutine("PlayVedio") can stop an earlier run and two playbacks never stack.
        if (GameData.curPlayer.isWatchingTutoriaArr[1] == 0)
        {
            StopCoroutine("PlayVedio");
            StartCoroutine("PlayVedio", string.Format("Tutorials/{0}.mp4", 2));
        }

        RegisterMessage(this,
            "ClickUnlockFood",
            "PetCharLevelUp",
            "FoodGain"
        );

        SoundManager.instance.PlayingBackMusic(SoundManager.BgmType.BGM_FOOD);

        // The navigation bar's back action stops the AR camera and tracking, returns to MainScene,
        // then opens the main window and applies the feeding energy decrease.
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData(new object[] { 1,
            new System.Action(() =>
            {
                ARManager.instance.StopDeviceCamera();
                ARManager.instance.StopTrack();
                GameManager.Instance.LoadGameScene("MainScene",
                    () =>
                    {
                        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData());
                        EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Feed);
                    }, false, true);
            })

        }));

        if (foodSelect != null)
        {
            foodSelect.foodCam.gameObject.SetActive(true);
        }

        // The AR camera and tracking are stopped here as well, because this screen uses
        // foodSelect's own camera.
        ARManager.instance.StopDeviceCamera();
        ARManager.instance.StopTrack();

        gainEffect.SetActive(false);

        // A shownType of -1 means no category has been picked yet, so the first open defaults to
        // category 1. Later opens restore the last category.
        foodSelect.ChangeType(foodSelect.shownType == -1 ? 1 : foodSelect.shownType);

        for (int i = 0; i < bar.childCount; i++)
        {
            GameUtility.FindDeepChild(bar.GetChild(i).gameObject, "select").gameObject.SetActive(false);
        }
        if (foodSelect.shownType != -1)
        {
            // Bar children line up with categories starting at 1, so category n highlights child
            // n-1.
            GameUtility.FindDeepChild(bar.GetChild(foodSelect.shownType - 1).gameObject, "select").gameObject.SetActive(true);
        }
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        windowData.windowType = UIWindowType.Normal;
        windowData.showMode = UIWindowShowMode.HideOther;
        windowID = WindowID.WindowID_FoodSelect;
    }

    public override void InitWindowOnAwake()
    {
        InitWindowData();
        base.InitWindowOnAwake();

        foodSelect = GameObject.FindGameObjectWithTag("FoodSelect").GetComponent<FoodSelect>();
        foodSelectBar = GameUtility.FindDeepChild(gameObject, "foodSelectBar").gameObject;
        buyBox = GameUtility.FindDeepChild(gameObject, "BuyBox").gameObject;
        costMoney = GameUtility.FindDeepChild<UILabel>(gameObject, "BuyBox/content/Label/value");
        secName = GameUtility.FindDeepChild<UILabel>(gameObject, "BuyBox/content/Label/name");
        gainEffect = GameUtility.FindDeepChild(gameObject, "food_get").gameObject;
        tips = GameUtility.FindDeepChild(gameObject, "Tips").gameObject;
        tips.SetActive(false);

        gainEffect.SetActive(false);

        UIEventListener.Get(GameUtility.FindDeepChild(gameObject, "BuyBox/content/btnBuy").gameObject).onClick = (go) =>
        {
            SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_BUTTON);
            // Buying deducts the price, adds the food to the list for its subType, sets its state
            // to 2 and saves. Without enough coins, only the tip fades in and out after one
            // second.
            if (GameData.curPlayer.coin >= secFood.config.price)
            {
                GameData.curPlayer.coin -= secFood.config.price;
                GameData.curPlayer.GetFoodByType(secFood.config.subType).Add(secFood.id);
                secFood.Brightness();
                secFood.config.state = 2;
                foodSelect.TryRecycleFlash(secFood, true);

                Facade.Instance.SendMessageCommand("ChangeCoin", GameData.curPlayer.coin);
                GameData.Save(false);
                ShowGainEffect();
            }
            else
            {
                Debug.LogWarning("you have no enough money to buy it");
                FadeInOutUtility.FadeIn(tips, () =>
                {
                    StartCoroutine(GameUtility.DelayToInvokeDo(() =>
                    {
                        FadeInOutUtility.FadeOut(tips, () =>
                        {
                            tips.SetActive(false);
                        });
                    }, 1));
                });
                secFood.Darkness();
            }
            // The buy box fades out on both paths, then re-enables foodSelect, which was disabled
            // while the box was open.
            FadeInOutUtility.FadeOut(buyBox, () =>
            {
                buyBox.SetActive(false);
                foodSelect.enabled = true;
                foodSelect.HideBuyCam();
            });
        };
        UIEventListener.Get(GameUtility.FindDeepChild(gameObject, "BuyBox/content/btnCancel").gameObject).onClick = (go) =>
        {
            SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_BUTTON);
            FadeInOutUtility.FadeOut(buyBox, () =>
            {
                secFood.Darkness();
                foodSelect.HideBuyCam();
                buyBox.SetActive(false);
                foodSelect.enabled = true;
            });
        };
        UIEventListener.Get(GameUtility.FindDeepChild(gameObject, "BuyBox/content/btnClose").gameObject).onClick = (go) =>
        {
            FadeInOutUtility.FadeOut(buyBox, () =>
            {
                secFood.Darkness();
                foodSelect.HideBuyCam();
                buyBox.SetActive(false);
                foodSelect.enabled = true;
            });
        };




        bar = GameUtility.FindDeepChild(gameObject, "foodSelectBar/bar");
        for (int i = 0; i < bar.childCount; i++)
        {
            UIEventListener.Get(bar.GetChild(i).gameObject).onClick = (go) =>
            {
                SoundManager.instance.PlayingSound(SoundManager.SoundType.COMMON_SELECT);
                // Each bar child's name is parsed as its category number, so the names must be
                // integers.
                foodSelect.ChangeType(int.Parse(go.name));
                for (int j = 0; j < bar.childCount; j++)
                {
                    GameUtility.FindDeepChild(bar.GetChild(j).gameObject, "select").gameObject.SetActive(false);
                }
                GameUtility.FindDeepChild(go, "select").gameObject.SetActive(true);
            };
        }
    }

    public override void OnMessage(IMessage message)
    {
        switch (message.Name)
        {
            case "ClickUnlockFood":
                SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_FEED_OUT_WINDOW);
                // foodSelect stays disabled while the buy box is open, so the food list underneath
                // takes no input.
                foodSelect.enabled = false;
                buyBox.SetActive(true);
                FadeInOutUtility.FadeIn(buyBox, null);

                Food f = (Food)message.Body;
                costMoney.text = f.config.price.ToString();
                secName.text = "是否花费" + f.config.price.ToString() + "金购买" + ConfigData.instance.itemsConfig[f.id].name;
                // The clicked food is kept for the Buy, Cancel and Close handlers.
                secFood = f;

                break;
            case "PetCharLevelUp":
                foodSelect.CheckNewUnlock();
                break;
            case "FoodGain":
                ShowGainEffect();
                SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_GAIN_ITEM);
                break;
            default:
                break;
        }
    }

    public override void HideWindow(Action action = null)
    {
        base.HideWindow(action);
        // Messages are unregistered on both hide paths so that a hidden window reacts to none of
        // them.
        RemoveMessage(this, "ClickUnlockFood", "PetCharLevelUp", "FoodGain");
    }

    public override void HideWindowDirectly()
    {
        base.HideWindowDirectly();
        RemoveMessage(this, "ClickUnlockFood", "PetCharLevelUp", "FoodGain");
    }

    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow(null);


        float scale = Screen.width * 1.0f / Screen.height;
        // Subtracting (y + k) puts the bar at y = -k. On a 720x1280 screen the scale is 0.5625,
        // giving y ≈ -(1137.8 + 124) = -1261.8.
        foodSelectBar.transform.localPosition -= new Vector3(0f, foodSelectBar.transform.localPosition.y + 640f / scale + 124f);
        if (!showInit)
        {
            // The handler is added only once because OnStart is accumulated with +=. The tween
            // slides the bar from below up to 75 - 640/scale, about -1062.8 in the same example.
            OnStart += () =>
            {
                TweenPosition tw = foodSelectBar.GetComponent<TweenPosition>();
                tw.from = foodSelectBar.transform.localPosition;
                tw.to = new Vector3(tw.from.x, 75f - 640f / scale);
            };
            showInit = true;
        }
    }

    private void ShowGainEffect()
    {
        // Restarts the effect: turning it off and on replays it, and the 3.2 s hide timer starts
        // again.
        StopCoroutine("WaitToClose");
        gainEffect.SetActive(false);
        gainEffect.SetActive(true);
        StartCoroutine("WaitToClose");
    }

    private IEnumerator WaitToClose()
    {
        yield return new WaitForSeconds(3.2f);
        gainEffect.SetActive(false);
    }
}
