/*
 * Shows a pop-up of tutorial pages for one function type, moving one page on with each tap and
 * closing on the last page. ResetWindow must run first: it stores the type that picks the texture
 * folder, the finish callback and whether to save. ShowWindow then rebuilds the pages in
 * FillGuideItem, which loads numbered textures until one is missing. The guide finishes either on
 * a tap on the last page in Update or when centering settles on it. Both paths mark the tutorial
 * watched when saving is on, play the exit tween, hide the window and pass on the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIGuide : UIBaseWindow,IWindowAnimation
{
    private UIScrollView scrollView;
    private UIGrid grid;
    public GameObject guideItemTemplate;

    private System.Action onGuideFinish;

    /// <summary>
    /// Indexed by (int)type - 1, so the function type's value must be 1 to 4 to pick one of these
    /// folders.
    /// </summary>
    private string[] guideDir = new string[] { "Bath", "Feed", "Cure", "Toilet" };
    private TweenPosition twPosition;
    private bool isPressButton;
    private int guideCount;
    /// <summary>
    /// Stays false while FillGuideItem rebuilds the pages, so Update ignores taps until the new
    /// items exist.
    /// </summary>
    private bool isItemReady;
    private UIMain.FunType type;
    /// <summary>
    /// When true, finishing sets the type's watched flag and saves before the callback is handed
    /// on.
    /// </summary>
    private bool needSave;

    public override void InitWindowOnAwake()
    {
        InitWindowData();
        windowData.colliderMode = UIWindowColliderMode.WithBg;
        windowData.showMode = UIWindowShowMode.DoNothing;
        windowData.windowType = UIWindowType.PopUp;
        windowID = WindowID.WindowID_Guide;
        base.InitWindowOnAwake();

        grid = GameUtility.FindDeepChild<UIGrid>(gameObject, "content/Scroll View/Grid");
        scrollView = GameUtility.FindDeepChild<UIScrollView>(gameObject, "content/Scroll View");
        twPosition = GameUtility.FindDeepChild<TweenPosition>(gameObject, "content");
    }

    public override void ShowWindow()
    {
        base.ShowWindow();

        scrollView.ResetPosition();
        // A SpringPanel left from an earlier page move is removed so it does not pull the reset
        // view back toward its old target.
        if (scrollView.GetComponent<SpringPanel>() != null)
        {
            Destroy(scrollView.GetComponent<SpringPanel>());
        }

        StartCoroutine("FillGuideItem");
    }

    private void Update()
    {
        if (!isItemReady)
            return;

        // A tap counts only when both the press and its release are seen here, so a release
        // without a matching press does nothing.
        if (Input.GetMouseButtonDown(0))
        {
            isPressButton = true;
        }
        else if (Input.GetMouseButtonUp(0) && isPressButton)
        {
            isPressButton = false;

            // Index values past the last page do nothing.
            if (grid.GetComponent<UICenterOnChild>().centeredObject.GetComponent<UIListItem>().index > guideCount - 1)
                return;

            SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_TUTORIAL);

            // A tap on the last page ends the guide, but only when onGuideFinish is set; otherwise
            // the window stays open.
            if (grid.GetComponent<UICenterOnChild>().centeredObject.GetComponent<UIListItem>().index == guideCount - 1)
            {
                Debug.Log("已经到最后了");
                if (onGuideFinish != null)
                {
                    if (needSave)
                    {
                        // The watched flag is set before the exit tween, and onGuideFinish is
                        // passed to GameData.Save, which runs after base.HideWindow.
                        GameData.curPlayer.isWatchingTutoriaArr[(int)type - 1] = 1;
                        QuitAnimation(()=> 
                        {
                            NGUITools.SetActive(gameObject, false);
                            if (onGuideFinish != null)
                            {
                                base.HideWindow(()=> 
                                {
                                    GameData.Save(false, onGuideFinish);
                                });
                            }
                        });
                    }
                    else
                    {
                        QuitAnimation(() =>
                        {
                            NGUITools.SetActive(gameObject, false);
                            if (onGuideFinish != null)
                            {
                                base.HideWindow(onGuideFinish);
                            }
                        });
                    }
                }
                return;
            }

            // Otherwise the view springs one page on, to x = -(index + 1) * cellWidth at strength
            // 8. With a cellWidth of 720, a tap on index 0 moves to -720 and a tap on index 2
            // moves to -2160.
            SpringPanel.Begin(scrollView.gameObject, new Vector3(
                (grid.GetComponent<UICenterOnChild>().centeredObject.GetComponent<UIListItem>().index + 1) * -1 * grid.cellWidth,
                0f, 0f), 8);

        }
    }

    private IEnumerator FillGuideItem()
    {
        isItemReady = false;
        guideCount = 0;

        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }

        // Destroy takes effect at the end of the frame, so this wait lets Reposition lay out the
        // grid without the old items.
        yield return new WaitForEndOfFrame();

        grid.Reposition();

        int index = 0;

        //初始化UI
        string path = "Texture/Guide/" + guideDir[(int)type - 1] + "/";
        while (true)
        {
            // Textures are named 1, 2, 3 and so on, and the loop stops at the first missing
            // number. Three files give items 1 to 3 and a guideCount of 3.
            Texture mTexture = Resources.Load<Texture>(path + (index + 1));
            if (mTexture == null)
                break;
            GameObject imgItem = NGUITools.AddChild(grid.gameObject, this.guideItemTemplate).GetComponent<UIListItem>().Init(index);

            // Item names hold the one-based page number, which the onFinished check compares with
            // guideCount.
            imgItem.name = string.Empty + (index + 1);

            imgItem.GetComponent<UITexture>().mainTexture = mTexture;

            index++;

            guideCount++;
        }


        //在UI 结束后 有一个Spring移动的动画 该动画完成注册回调
        grid.GetComponent<UICenterOnChild>().onFinished = () =>
        {
            // Runs when centering settles. An item named after guideCount is the last page, so the
            // guide finishes the same way as a tap in Update.
            if (grid.GetComponent<UICenterOnChild>().centeredObject.name == guideCount.ToString())
            {
                Debug.Log("已经到最后了");
                if (onGuideFinish != null)
                {
                    if (needSave)
                    {
                        GameData.curPlayer.isWatchingTutoriaArr[(int)type - 1] = 1;
                        QuitAnimation(()=> 
                        {
                            NGUITools.SetActive(gameObject, false);
                            if (onGuideFinish != null)
                            {
                                base.HideWindow(()=> 
                                {
                                    GameData.Save(false, onGuideFinish);
                                });
                            }
                        });
                    }
                    else
                    {
                        QuitAnimation(() =>
                        {
                            NGUITools.SetActive(gameObject, false);
                            if (onGuideFinish != null)
                            {
                                base.HideWindow(onGuideFinish);
                            }
                        });
                    }
                }
            }
        };



        grid.Reposition();

        isItemReady = true;

        yield return 0;
    }

    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow(winData);
        ResetAnimation();

        if (winData != null)
        {
            object[] datas = (object[])winData.data;
            // data[0] is the function type as an int and data[1] the finish callback. An optional
            // data[2] is the save flag, which defaults to true.
            type = (UIMain.FunType)((int)datas[0]);

            onGuideFinish = (System.Action)datas[1];

            if (datas.Length > 2)
            {
                needSave = (bool)(datas[2]);
            }
            else
            {
                needSave = true;
            }
        }
    }

    public override void HideWindow(Action action = null)
    {
        // The window is hidden only after the exit tween, and base.HideWindow runs only when an
        // action is given.
        QuitAnimation(()=> 
        {
            NGUITools.SetActive(gameObject, false);
            if (action != null)
            {
                base.HideWindow(action);
            }
        });
    }

    public override void HideWindowDirectly()
    {
        base.HideWindowDirectly();
    }

    public void EnterAnimation(EventDelegate.Callback onComplete)
    {
    }

    public void QuitAnimation(EventDelegate.Callback onComplete)
    {
        twPosition.PlayForward();
        // EventDelegate.Set replaces any earlier onFinished handlers, so only the latest
        // completion callback runs.
        EventDelegate.Set(twPosition.onFinished, onComplete);
    }

    public void ResetAnimation()
    {
        if (twPosition != null)
        {
            // Rewinds the exit tween so the next show starts from the tween's start position.
            twPosition.ResetToBeginning();
        }
    }
}
