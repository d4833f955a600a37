/*
 * A tutorial popup. Each grid child is an entry whose name, parsed as an int, selects both a
 * full-screen video and the guide window's function type. Clicking an entry plays that video and
 * opens the guide with an action that hides it. The back button reloads the main scene, then hides
 * this window and restores the main music. Showing the window switches to the help music.
 */
using UnityEngine;
using System.Collections;

public class UITutorial : UIBaseWindow
{
    Transform grid;
    GameObject btnBack;
    bool showInit = false;

    public override void ShowWindow()
    {
        base.ShowWindow();

        SoundManager.instance.PlayingBackMusic(SoundManager.BgmType.BGM_HELP);
        InitWindowData();
    }

    public override void InitWindowOnAwake()
    {
        // These settings are assigned after InitWindowData and before base.InitWindowOnAwake, so
        // the base awake sees them.
        InitWindowData();
        windowData.colliderMode = UIWindowColliderMode.WithBg;
        windowData.showMode = UIWindowShowMode.DoNothing;
        windowData.windowType = UIWindowType.PopUp;
        windowID = WindowID.Window_Tutorial;
        base.InitWindowOnAwake();

        grid = GameUtility.FindDeepChild(gameObject, "Scroll View/Grid");

        for (int i = 0; i < grid.childCount; i++)
        {
           // Each grid child needs a child named btn, and the child's own name must parse as an
           // integer. For example, an entry named 3 plays Tutorials/3.mp4 and opens the guide with
           // FunType 3. A non-numeric name throws FormatException on click.
           UIEventListener.Get(grid.GetChild(i).FindChild("btn").gameObject).onClick = (go) =>
            {
                Debug.Log("VideoPlay");
                // The coroutine is stopped and started by name, since StopCoroutine with a string
                // only finds coroutines started with that string.
                StopCoroutine("PlayVedio");
                StartCoroutine("PlayVedio", string.Format("Tutorials/{0}.mp4", int.Parse(go.transform.parent.name)));
                // The guide's data is the function type, an action that hides the guide, and
                // false.
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Guide, new ShowWindowData(new object[] { (UIMain.FunType)int.Parse(go.transform.parent.name), new System.Action(() => {
                    UIManager.GetInstance().HideWindow(WindowID.WindowID_Guide);
                }), false }));
            };
        }

        btnBack = GameUtility.FindDeepChild(gameObject, "BtnBack").gameObject;
        UIEventListener.Get(btnBack).onClick =
            ((go) =>
            {
                GameManager.Instance.LoadGameScene("MainScene", () =>
                {
                    UIManager.GetInstance().HideWindow(WindowID.Window_Tutorial);
                    SoundManager.instance.PlayingBackMusic(SoundManager.BgmType.BGM_MAIN);
                });
            });
    }

    public override void ResetWindow(ShowWindowData winData = null)
    {
        // Always passes null to the base, whatever data it was given.
        base.ResetWindow(null);

        btnBack.transform.localPosition -= new Vector3(0, btnBack.transform.localPosition.y - (1280f / GameDefine.ratio * 0.5f + btnBack.GetComponent<UISprite>().height * 0.5f));

        if (!showInit)
        {
            OnStart += delegate
           {
               TweenPosition tween = btnBack.GetComponent<TweenPosition>();
               tween.from = btnBack.transform.localPosition;
               tween.to = tween.from + new Vector3(0, -117);

           };
            showInit = true;
        }
    }

    IEnumerator PlayVedio(string path)
    {
        // Unity pauses the app while the movie plays, so the two end-of-frame waits come after
        // playback and let frames render before logging.
        var success = Handheld.PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Minimal);
        if (success)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Debug.Log("视频播放完成");
        }
        yield return null;
    }
}
