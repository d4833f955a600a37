/*
 * Shows the player's eggs in pages of seven slots that scroll sideways, with a page counter and a
 * scroll bar. FillPageItem clears the grid and adds one page per seven eggs, at least one page.
 * Each page fills its slots from eggList in Init and leaves the rest as empty bases. When the grid
 * centers a page, OnCenter updates the counter and starts that page's random egg jumps.
 * ResetWindow places the counter and scroll bar off screen, and on first use sets their tweens to
 * slide them in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class EggPageItem : MonoBehaviour 
{
    protected int _index;
    public int index
    {
        get { return _index; }
    }
    /// <summary>
    /// Holds the seven slot objects, found by their child names 1 to 7.
    /// </summary>
    private List<GameObject> eggList = new List<GameObject>();

    private void Awake()
    {
        eggList.Clear();
        for (int i = 1; i < 8; i++) 
        {
            eggList.Add(GameUtility.FindDeepChild(gameObject, "" + i).gameObject);
        }
    }

    public void DoEggJump()
    {
        // Started by name so StopCoroutine can end an earlier loop, and a page never runs two at
        // once.
        StopCoroutine("EggJump");
        StartCoroutine("EggJump");
    }
    private int eggCount;
    private IEnumerator EggJump()
    {
        while (true)
        {
            // Picks one of the first eggCount slots, the ones that hold eggs, and waits 1 to 2
            // seconds before the next pick. An egg already playing its jump is left alone.
            int index = UnityEngine.Random.Range(0, eggCount);
            float stepTime = UnityEngine.Random.Range(1f, 2f);
            if (!GameUtility.FindDeepChild<Animation>(eggList[index].gameObject, "EggContainer").IsPlaying("jump egg"))
            {
                eggList[index].GetComponentInChildren<Animation>().Play();
            }
            yield return new WaitForSeconds(stepTime);
        }
    }

    public void Init(int page)
    {
        this._index = page;
        // eggCount is the number of eggs on this page. With 10 eggs, 10 % 7 = 3; page 0 is below
        // 10 / 7 = 1, so it gets 7, and page 1 keeps 3. With 14 eggs the remainder is 0, so it
        // becomes 7 and both pages are full.
        eggCount = GameData.curPlayer.eggList.Count % 7;
        if (eggCount == 0 && GameData.curPlayer.eggList.Count > 0)
        {
            eggCount = 7;
        }
        if (page < GameData.curPlayer.eggList.Count / 7)
        {
            eggCount = 7;
        }
        int i = 0;
        for (i = 0; i < eggCount; i++)
        {
            // Egg i of page p is eggList[p * 7 + i], loaded as the prefab named after that entry.
            GameObject eggPrefab = Resources.Load("Prefabs/Egg_" + GameData.curPlayer.eggList[page * 7 + i]) as GameObject;

            GameObject mEgg = Instantiate(eggPrefab, Vector3.zero, Quaternion.identity);
            mEgg.transform.parent = GameUtility.FindDeepChild<Transform>(eggList[i].gameObject, "EggContainer");
            mEgg.transform.localPosition = new Vector3(0f, 0f, 0f);
            mEgg.transform.localScale = new Vector3(70f, 70f, 70f);


            GameUtility.FindDeepChild(eggList[i], "OwnedDizuo").gameObject.SetActive(true);
            GameUtility.FindDeepChild(eggList[i], "EmptyDizuo").gameObject.SetActive(false);
            GameUtility.FindDeepChild<BoxCollider>(eggList[i].gameObject, "EggContainer").enabled = true;

            // Tapping a filled slot plays its egg's animation.
            UIEventListener.Get(GameUtility.FindDeepChild(eggList[i].gameObject, "EggContainer").gameObject).onClick = (o) =>
            {
                o.GetComponentInChildren<Animation>().Play();
            };
        }
        // Slots after the last egg show the empty base and lose their collider, so they take no
        // taps.
        for (; i < 7; i++) 
        {
            GameUtility.FindDeepChild(eggList[i], "OwnedDizuo").gameObject.SetActive(false);
            GameUtility.FindDeepChild(eggList[i], "EmptyDizuo").gameObject.SetActive(true);
            GameUtility.FindDeepChild<BoxCollider>(eggList[i].gameObject, "EggContainer").enabled = false;
        }
    }
}
public class UIHatching : UIBaseWindow
{
    private GameObject btnBack;
    private UIScrollBar scrollBar;
    private UIScrollView scrollView;
    private GameObject pageObj;
    private GameObject barObj;
    private UILabel pageLabel;
    private UIGrid grid;
    public GameObject pageItemPrefab;

    private bool showInit;

    public override void InitWindowOnAwake()
    {
        base.InitWindowOnAwake();
        InitWindowData();

        scrollBar = GameUtility.FindDeepChild<UIScrollBar>(gameObject, "ScrollBar");
        scrollView = GameUtility.FindDeepChild<UIScrollView>(gameObject, "ScrollView");
        pageLabel = GameUtility.FindDeepChild<UILabel>(gameObject, "PageBg/PageLabel");
        grid = GameUtility.FindDeepChild<UIGrid>(scrollView.gameObject, "Grid");
        pageObj = GameUtility.FindDeepChild(gameObject, "PageBg").gameObject;

        grid.transform.GetComponent<UICenterOnChild>().onCenter += OnCenter;
    }

    private void OnCenter(GameObject centeredObj)
    {
        if (centeredObj == null)
            return;

        // Uses the same page count as FillPageItem. 10 eggs give ceil(10 / 7) = 2, so centering
        // page index 1 reads 2/2.
        int pageCnt = Mathf.Max(1, Mathf.CeilToInt(GameData.curPlayer.eggList.Count / 7f));

        pageLabel.text = centeredObj.GetComponent<EggPageItem>().index + 1 + "/" + pageCnt;
        centeredObj.GetComponent<EggPageItem>().DoEggJump();
    }

    public override void ShowWindow()
    {
        base.ShowWindow();

        SoundManager.instance.PlayingBackMusic(SoundManager.BgmType.BGM_HATCH);

        StartCoroutine("FillPageItem");

    }


    public void OnBarChange()
    {

    }

    IEnumerator FillPageItem()
    {
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }

        // Waits so that Destroy has taken effect before the grid is laid out again.
        yield return new WaitForEndOfFrame();
        grid.Reposition();

        int pageCnt = Mathf.CeilToInt(GameData.curPlayer.eggList.Count / 7f);
	    if(pageCnt==0 )
		{
		    pageCnt = 1;
		}
        pageLabel.text = "1/" + pageCnt;

        // A single page has nothing to scroll, so the bar is hidden.
        if (pageCnt == 1)
        {
            scrollBar.gameObject.SetActive(false);
        }
        else 
        {
            scrollBar.gameObject.SetActive(true);
        }

        for (int i = 0; i < pageCnt; i++)
        {
            GameObject obj = NGUITools.AddChild(grid.gameObject, pageItemPrefab);

            EggPageItem itemScript = obj.GetComponent<EggPageItem>();

            itemScript.Init(i);

            // The first page starts jumping at once, without waiting for a centering event.
            if (i == 0)
            {
                itemScript.DoEggJump();
            }
        }

        grid.Reposition();
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        windowID = WindowID.WindowID_Hatching;
        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.windowType = UIWindowType.Normal;
    }

    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow(null);
        // Subtracting (y - k) sets y to k = 1280 / ratio * 0.5 + half the sprite height; with a
        // ratio of 1 and a sprite 100 high that is 690. The next line sets the scroll bar's y to
        // -(640 / ratio + its sprite height + 50).
        pageObj.transform.localPosition -= new Vector3(0f, pageObj.transform.localPosition.y - (1280f / GameDefine.ratio * 0.5f + pageObj.GetComponentInChildren<UISprite>().height * 0.5f));
        scrollBar.transform.localPosition -= new Vector3(0f, scrollBar.transform.localPosition.y + 640f / GameDefine.ratio + scrollBar.GetComponentInChildren<UISprite>(true).height + 50);

        if (!showInit)
        {
            // Added only once because OnStart accumulates handlers. The counter slides down 102
            // from its reset spot, and the scroll bar moves to 43 - 640 / ratio.
            OnStart += () =>
            {
                TweenPosition tw = pageObj.GetComponent<TweenPosition>();
                tw.from = pageObj.transform.localPosition;
                tw.to = tw.from + new Vector3(0f, -102f);
                tw = scrollBar.GetComponent<TweenPosition>();
                tw.from = scrollBar.transform.localPosition;
                tw.to = new Vector3(tw.from.x, 43f - 640f / GameDefine.ratio);
            };

            showInit = true;
        }

    }

    public override void HideWindow(Action action = null)
    {
        base.HideWindow(action);
    }

    public override void HideWindowDirectly()
    {
        base.HideWindowDirectly();
    }
}
