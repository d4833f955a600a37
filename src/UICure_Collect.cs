/*
 * Runs the elfin-catching step of the cure flow. Opening the window picks one random elfin type,
 * spawns the needed number of elfins around pooled targets in front of the gun, and shows
 * progress. Each CatchElfinRight message whose body matches the type advances the count. Reaching
 * the need opens the injection window with the task list. The message subscription and the gun are
 * active only while the window is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

/// <summary>
/// 抓小精灵界面：生病需要几个，就在枪的准星前放出几个小精灵；按住枪瞄准一个 2 秒把它吸进来，
/// 全部抓到后进入注射界面。
/// </summary>
public class UICure_Collect : UIBaseWindow
{
    public class TaskItem
    {
        public int taskElfinType;
        public int taskElfinNeedCnt;
        /// <summary>
        /// Starts at 0 and only grows in OnMessage, capped at the need count.
        /// </summary>
        public int taskElfinCollectCnt;
    }

    /// <summary>
    /// 小精灵的种类（池中的 ElfinItem_&lt;type&gt;）
    /// </summary>
    public int[] elfinTypes = new int[] { 1, 2, 3 };
    /// <summary>
    /// Holds one task per opening, but OnMessage and the finish test handle any number.
    /// </summary>
    private List<TaskItem> taskList = new List<TaskItem>();
    private UISprite taskIcon;
    private UILabel taskCnt;
    /// <summary>
    /// Subscribed in ShowWindow and removed in both hide paths, so catches reach this window only
    /// while it is shown.
    /// </summary>
    private string[] messageList = new string[] { "CatchElfinRight" };

    public override void InitWindowOnAwake()
    {
        InitWindowData();
        base.InitWindowOnAwake();
        taskIcon = GameUtility.FindDeepChild<UISprite>(gameObject, "Task/icon");
        taskCnt = GameUtility.FindDeepChild<UILabel>(gameObject, "Task/count");
        // The layout must contain a BtnBack descendant, or .gameObject is called on null. Back
        // loads MainScene first. Only in the load callback does it show the main window, apply the
        // cure energy cost and stop the AR camera and tracking.
        UIEventListener.Get(GameUtility.FindDeepChild(gameObject, "BtnBack").gameObject).onClick = (go) =>
        {
            GameManager.Instance.LoadGameScene("MainScene", () =>
            {
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(null));
                EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Cure);
                ARManager.instance.StopDeviceCamera();
                ARManager.instance.StopTrack();
            });
        };
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        windowID = WindowID.WindowID_Cure_Collect;
        windowData.showMode = UIWindowShowMode.HideOther;
        windowData.windowType = UIWindowType.Normal;
    }

    /// <summary>
    /// 数据为需要抓的个数：一种颜色的小精灵抓这么多个。
    /// </summary>
    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow(null);
        TaskItem task = new TaskItem();
        // Random.Range with int bounds excludes the maximum, so with three types the index runs 0
        // to 2.
        task.taskElfinType = elfinTypes[Random.Range(0, elfinTypes.Length)];
        // winData must hold a boxed int exactly; a null winData or other data throws. For example,
        // new ShowWindowData(3) binds to the object constructor and asks for three elfins.
        task.taskElfinNeedCnt = (int)winData.data;
        // Replacing the list resets progress from any earlier opening.
        taskList = new List<TaskItem>() { task };
        SpawnElfins(task);
        ShowTask();
    }

    public override void ShowWindow()
    {
        base.ShowWindow();
        RegisterMessage(this, messageList);
        GunLogic.instance.InitGun();
    }

    public override void HideWindow(System.Action action = null)
    {
        base.HideWindow(action);
        // base.HideWindow has already run the caller's action before the subscription is removed
        // and the gun hidden.
        RemoveMessage(this, messageList);
        GunLogic.instance.HideGun();
    }

    public override void HideWindowDirectly()
    {
        base.HideWindowDirectly();
        RemoveMessage(this, messageList);
        GunLogic.instance.HideGun();
    }

    /// <summary>
    /// 每个小精灵围着准星线上的一个目标点转，一个比一个远 4（目标点也从池 Elfin 里取，抓到时一起回收）。
    /// </summary>
    void SpawnElfins(TaskItem task)
    {
        SpawnPool pool = PoolManager.Pools["Elfin"];
        for (int i = 0; i < task.taskElfinNeedCnt; i++)
        {
            // Target i sits 20 + 4i units ahead along the gun's forward axis, in its local scale:
            // 20, 24 and 28 for three elfins.
            Vector3 aim = GunLogic.instance.transform.TransformPoint(Vector3.forward * (20f + 4f * i));
            Transform target = pool.Spawn(pool.prefabs["ElfinTarget"], aim, Quaternion.identity);
            // Each elfin starts within 8 units of its target point, in a random direction.
            Transform elfin = pool.Spawn(pool.prefabs["ElfinItem_" + task.taskElfinType], aim + Random.insideUnitSphere * 8f, Quaternion.identity);
            // The elfin prefab must carry ElfinAI, or setting target throws.
            ElfinAI ai = elfin.GetComponent<ElfinAI>();
            ai.target = target.gameObject;
            ai.canBeCollect = true;
        }
    }

    void ShowTask()
    {
        taskIcon.spriteName = "elfin_" + taskList[0].taskElfinType;
        // Shows collected over needed, for example 1/3.
        taskCnt.text = taskList[0].taskElfinCollectCnt + "/" + taskList[0].taskElfinNeedCnt;
    }

    public override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        switch (message.Name)
        {
            case "CatchElfinRight":
                bool finish = true;
                for (int i = 0; i < taskList.Count; i++)
                {
                    // The unboxing needs an int body. A catch of another type, or beyond the need,
                    // leaves the counts unchanged.
                    if (taskList[i].taskElfinType == (int)message.Body && taskList[i].taskElfinCollectCnt < taskList[i].taskElfinNeedCnt)
                    {
                        taskList[i].taskElfinCollectCnt++;
                    }
                    // finish stays true only if every task is complete: 3/3 keeps it, 2/3 clears
                    // it.
                    finish &= taskList[i].taskElfinCollectCnt >= taskList[i].taskElfinNeedCnt;
                }
                // Progress is redrawn even when the catch did not count.
                ShowTask();
                if (finish)
                {
                    // 注射时要打到宠物身上，重新跟踪识别图
                    ARManager.instance.StartTrack();
                    // The list passed on carries each task's type and counts.
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_Cure_Inject, new ShowWindowData(taskList));
                }
                break;
        }
    }
}
