/*
 * Window for the toilet scene: it hides other windows when shown and wires the back button to
 * return to the main scene. It also plays the toilet tutorial movie until that tutorial is marked
 * as watched.
 */
using UnityEngine;
using System;
using System.Collections;

public class UIToilet : UIBaseWindow
{
    public UIToilet()
    {
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.windowType = UIWindowType.Normal;
        windowID = WindowID.WindowID_Toilet;
    }

    public override void InitWindowOnAwake()
    {
        this.InitWindowData();
        base.InitWindowOnAwake();
        // The back button hides the navigation window and loads MainScene, then shows the main
        // window and applies the toilet energy decrease.
        UIEventListener.Get(GameUtility.FindDeepChild(this.gameObject, "btnBack").gameObject).onClick = delegate (GameObject go)
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_Navigation, null);
            GameManager.Instance.LoadGameScene("MainScene", delegate
            {
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
                EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Toilet);
            }, false, true);
        };
    }

    private IEnumerator PlayVedio(string path)
    {
        DateTime preTime = DateTime.Now;
        // Elapsed wall-clock time across playback decides whether the movie counts as watched.
        bool success = Handheld.PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Hidden);
        if (success)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Debug.Log("视频播放完成");
            // Watching to within two seconds of TOILET_MOVIE_DURATION marks tutorial slot 3 as
            // seen and saves. For example, with a 30 s duration, more than 28 s counts. Shorter
            // viewing shows a notice instead, and the movie plays again on the next show.
            if (DateTime.Now.Subtract(preTime).TotalSeconds > GameDefine.TOILET_MOVIE_DURATION - 2)
            {
                GameData.curPlayer.isWatchingTutoriaArr[3] = 1;
                GameData.Save(false, null);
            }
            else
            {
                UIManager.GetInstance().ShowMessageBox("已经跳过引导动画，如需重新观看，请前往“帮助”观看！", "OK", delegate (GameObject a)
                {
                    UIManager.GetInstance().CloseMessageBox(null);
                }, Vector3.zero, NGUIText.Alignment.Center);
            }
        }

        yield return null;
    }

    public override void ShowWindow()
    {
        base.ShowWindow();
        UIManager.GetInstance().waterMarkMask.SetActive(false);
        if (GameData.curPlayer.isWatchingTutoriaArr[3] == 0)
        {
            // Stopping first keeps only one playback coroutine running. The file is
            // Tutorials/4.mp4, while the watched flag lives in slot 3.
            base.StopCoroutine("PlayVedio");
            base.StartCoroutine("PlayVedio", string.Format("Tutorials/{0}.mp4", 4));
        }
    }
}
