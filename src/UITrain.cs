/*
 * A popup that lists the trainings. On each show, and again whenever a PetCharLevelUp message
 * arrives, it re-runs Init on every TrainItem under the grid, passing each child's position as its
 * index. The back button returns to the previous window, and ResetWindow places that button and
 * sets up its slide-in tween once.
 */
using UnityEngine;

public class UITrain : UIBaseWindow
{
    UIGrid grid;
    GameObject btnBack;
    bool showInit = false;

    public override void InitWindowOnAwake()
    {
        base.InitWindowOnAwake();

        InitWindowData();
        // Registered once at awake, so every PetCharLevelUp message re-runs InitTrainList.
        RegisterMessage(this, "PetCharLevelUp");
        grid = GameUtility.FindDeepChild<UIGrid>(gameObject, "Scroll View/Grid");
        btnBack = GameUtility.FindDeepChild(gameObject, "BtnBack").gameObject;
        UIEventListener.Get(btnBack).onClick =
            ((go) =>
            {
                UIManager.GetInstance().ReturnWindow();
            });
    }

    public override void InitWindowData()
    {
        base.InitWindowData();

        windowID = WindowID.WindowID_Train;
        windowData.windowType = UIWindowType.PopUp;
        windowData.showMode = UIWindowShowMode.NeedBack;
        windowData.colliderMode = UIWindowColliderMode.WithBg;
    }

    public override void ShowWindow()
    {
        base.ShowWindow();

        InitTrainList();
    }

    void InitTrainList()
    {
        // Every grid child must carry a TrainItem, and its child index becomes the training type.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Transform item = grid.transform.GetChild(i);
            TrainItem trainItem = item.GetComponent<TrainItem>();
            trainItem.Init(i);
        }
    }

    public override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        switch (message.Name)
        {
            case "PetCharLevelUp":
                InitTrainList();
                break;
        }
    }

    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow(winData);


        // This sets the button's y to 1280/ratio*0.5 plus half its sprite height, since
        // subtracting (y - target) leaves exactly target. For example, ratio 1 and height 100 give
        // y = 640 + 50 = 690.
        btnBack.transform.localPosition -= new Vector3(0, btnBack.transform.localPosition.y - (1280f / GameDefine.ratio * 0.5f + btnBack.GetComponent<UISprite>().height * 0.5f));

        // The showInit flag makes repeated resets add the OnStart handler only once. The handler
        // reads the position when it runs and tweens 117 units down from it.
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
}
