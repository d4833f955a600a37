/*
 * Pop-up window listing toys. Owned toys appear first, in bag order, in colour, and open an info
 * panel when tapped. Every other configured toy except id 33 follows in grey. Each show rebuilds
 * the grid through InitWindowData and FillToy. InitWindowOnAwake finds the grid, info panel and
 * back button once, and ResetWindow sets the back button's start position for its tween.
 */
using System.Collections;
using UnityEngine;

public class UIToyBox : UIBaseWindow
{
    [SerializeField]
    private GameObject toyItem;

    private UIGrid grid;

    private GameObject infoBox;

    private GameObject btnBack;

    /// <summary>
    /// Keeps the OnStart tween setup from being added more than once.
    /// </summary>
    private bool showInit;

    public UIToyBox()
    {
    }

    public override void ShowWindow()
    {
        base.ShowWindow();
        SoundManager.instance.PlayingBackMusic(SoundManager.BgmType.BGM_TOY);
        // Runs on every show, so the grid is rebuilt from the current bag each time.
        this.InitWindowData();
    }

    public override void InitWindowOnAwake()
    {
        windowData.colliderMode = UIWindowColliderMode.WithBg;
        windowData.showMode = UIWindowShowMode.DoNothing;
        windowID = WindowID.WindowID_ToyBox;
        windowData.windowType = UIWindowType.PopUp;
        base.InitWindowOnAwake();
        grid = GameUtility.FindDeepChild<UIGrid>(gameObject, "Scroll View/Grid");
        infoBox = GameUtility.FindDeepChild(gameObject, "info").gameObject;
        // Closing the info panel fades it out and deactivates it only when the fade finishes.
        UIEventListener.Get(GameUtility.FindDeepChild(infoBox, "content/btnClose").gameObject).onClick = delegate (GameObject a) {
            SoundManager.instance.PlayingSound(SoundManager.SoundType.COMMON_SELECT);
            FadeInOutUtility.FadeOut(infoBox, delegate {
                infoBox.SetActive(false);
            });
        };

        btnBack = GameUtility.FindDeepChild(gameObject, "BtnBack").gameObject;
        UIEventListener.Get(btnBack).onClick = delegate (GameObject a) {
            // Hides this window and restores the main music only after MainScene has loaded.
            GameManager.Instance.LoadGameScene("MainScene", delegate {
                UIManager.GetInstance().HideWindow(WindowID.WindowID_ToyBox, null);
                SoundManager.instance.PlayingBackMusic(SoundManager.BgmType.BGM_MAIN);
            }, false, true);
        };
    }

    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow(null);
        // Sets the button's local y to 1280 / GameDefine.ratio * 0.5 plus half the sprite height,
        // leaving x and z unchanged. For example, ratio 1 and height 100 give y = 690.
        btnBack.transform.localPosition -= new Vector3(0f, btnBack.transform.localPosition.y - (1280f / GameDefine.ratio * 0.5f + btnBack.GetComponent<UISprite>().height * 0.5f));
        if (!showInit)
        {
            // Added on the first reset only: each start tweens the button from its current
            // position to 117 units lower.
            OnStart += delegate {
                TweenPosition t = btnBack.GetComponent<TweenPosition>();
                t.from = btnBack.transform.localPosition;
                t.to = t.from + new Vector3(0f, -117f);
            };
            showInit = true;
        }
    }

    public override void InitWindowData()
    {
        infoBox.SetActive(false);
        StartCoroutine("FillToy");
    }

    private IEnumerator FillToy()
    {
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }

        grid.Reposition();
        // Destroy takes effect at the end of the frame, so this yield lets the old items disappear
        // before new ones are added.
        yield return null;
        var collection = GameData.curPlayer.bagCollections;
        for (int i = 0; i < collection.Count; ++i)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, toyItem);
            // The object's name carries the toy id, which the click handler parses back to look up
            // the config, name, icon and description.
            go.name = collection[i].ToString();
            go.GetComponentsInChildren<UISprite_shader>()[0].spriteName = string.Format("toy{0}", collection[i]);
            go.GetComponentsInChildren<UISprite_shader>()[0].SetNormal();

            UIEventListener.Get(go).onClick = delegate (GameObject toy) {
                infoBox.SetActive(true);
                var cfg = ConfigData.instance.collectionsConfig[int.Parse(toy.name)];
                GameUtility.FindDeepChild<UILabel>(infoBox, "content/bg1/bg3/title/Label").text = ConfigData.instance.itemsConfig[cfg.id].name;
                GameUtility.FindDeepChild<UISprite>(infoBox, "content/icon").spriteName = string.Format("toy{0}", cfg.id);
                GameUtility.FindDeepChild<UILabel>(infoBox, "content/desc/Label").text = cfg.desc;
                FadeInOutUtility.FadeIn(infoBox, null);
            };
        }

        // Remaining configured toys, excluding owned ones and id 33, are added grey and get no
        // click handler.
        foreach (var kv in ConfigData.instance.collectionsConfig)
        {
            if (collection.Contains(kv.Value.id) || kv.Value.id == 33)
            {
                continue;
            }

            GameObject go = NGUITools.AddChild(grid.gameObject, toyItem);
            go.name = kv.Value.id.ToString();
            go.GetComponentsInChildren<UISprite_shader>()[0].spriteName = string.Format("toy{0}", kv.Value.id);
            go.GetComponentsInChildren<UISprite_shader>()[0].SetGray();
        }
        // Lays out owned and unowned items together once all are added.
        grid.Reposition();
    }

}
