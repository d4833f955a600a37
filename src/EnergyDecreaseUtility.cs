/*
 * Drains a pet's four need values on Unity Invoke timers. Each need waits two hours, then loses a
 * tenth of its total change value every five minutes, and is never allowed below zero. Callers
 * reach the single persistent instance through the static field to start, restart or stop timers.
 * At login, CheckOfflineTime charges for offline time beyond twelve hours and then notifies the
 * UI.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnergyDecreaseUtility : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awoken component.
    /// </summary>
    public static EnergyDecreaseUtility instance;
    //离线时间差
    private float timeDifference;
    private List<string> messagelist = new List<string>();
    void Awake()
    {
        instance = this;
        // Keeps the object, and with it any pending invokes, across scene loads.
        DontDestroyOnLoad(this.gameObject);
    }
    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// 洗澡（清洁），吃（饱足感），治疗（健康），厕所
    /// </summary>

    public void DoEnergyDecrease(UIMain.FunType type)
    {
        //开始是个状态值，不降低 是两个小时
        if (type == UIMain.FunType.Fun_Bath)
        {
            CancelInvoke("BathDecrease");
            // Cancelling first leaves only one repeat per need, so a repeated call restarts the
            // two-hour wait instead of adding a second 300-second tick.
            InvokeRepeating("BathDecrease", 2 * 3600, 300);
        }
        else if (type == UIMain.FunType.Fun_Cure)
        {
            CancelInvoke("CureDecrease");
            InvokeRepeating("CureDecrease", 2 * 3600, 300);
        }
        else if (type == UIMain.FunType.Fun_Feed)
        {
            CancelInvoke("FeedDecrease");
            InvokeRepeating("FeedDecrease", 2 * 3600, 300);
        }
        else if (type == UIMain.FunType.Fun_Toilet)
        {
            CancelInvoke("ToiletDecrease");
            InvokeRepeating("ToiletDecrease", 2 * 3600, 300);
        }

    }
    public void StopDecrease(UIMain.FunType type)
    {
        if (type == UIMain.FunType.Fun_Bath)
        {
            CancelInvoke("BathDecrease");
        }
        else if (type == UIMain.FunType.Fun_Cure)
        {
            CancelInvoke("CureDecrease");
        }
        else if (type == UIMain.FunType.Fun_Feed)
        {
            CancelInvoke("FeedDecrease");
        }
        else if (type == UIMain.FunType.Fun_Toilet)
        {
            CancelInvoke("ToiletDecrease");
        }
    }
    /// <summary>
    /// 进房间在执行所有的能量值扣除
    /// </summary>
    public void ExcuteAllDecrease()
    {
        // These use the same 7200-second delay and 300-second period as DoEnergyDecrease.
        InvokeRepeating("BathDecrease", 2 * 3600, 300);
        InvokeRepeating("CureDecrease", 2 * 3600, 300);
        InvokeRepeating("FeedDecrease", 2 * 3600, 300);
        InvokeRepeating("ToiletDecrease", 2 * 3600, 300);
    }
    //退出房间停止执行扣除
    public void StopAllDecrease()
    {
        // With no argument this cancels every Invoke on this component, not only the four that
        // CancelAllDecrease names.
        CancelInvoke();
    }
    private void BathDecrease()
    {
        ////干净程度
        GameData.curPlayer.mPet.energyList[0] -= (int)(GameData.GetChangeTotalValue(UIMain.FunType.Fun_Bath) * 0.1);
        if (GameData.curPlayer.mPet.energyList[0] < 0)
        {
            GameData.curPlayer.mPet.energyList[0] = 0;
        }
    }
    //治疗
    private void CureDecrease()
    {
        // Slot 2 belongs to cure; feed uses slot 1 and toilet slot 3.
        GameData.curPlayer.mPet.energyList[2] -= (int)(GameData.GetChangeTotalValue(UIMain.FunType.Fun_Cure) * 0.1);
        if (GameData.curPlayer.mPet.energyList[2] < 0)
        {
            GameData.curPlayer.mPet.energyList[2] = 0;
        }
    }
    private void FeedDecrease()
    {
        GameData.curPlayer.mPet.energyList[1] -= (int)(GameData.GetChangeTotalValue(UIMain.FunType.Fun_Feed) * 0.1);
        if (GameData.curPlayer.mPet.energyList[1] < 0)
        {
            GameData.curPlayer.mPet.energyList[1] = 0;
        }
    }
    private void ToiletDecrease()
    {
        GameData.curPlayer.mPet.energyList[3] -= (int)(GameData.GetChangeTotalValue(UIMain.FunType.Fun_Toilet) * 0.1);
        if (GameData.curPlayer.mPet.energyList[3] < 0)
        {
            GameData.curPlayer.mPet.energyList[3] = 0;
        }

    }
    //取消各项能量值扣除
    public void CancelAllDecrease()
    {
        CancelInvoke("BathDecrease");
        CancelInvoke("CureDecrease");
        CancelInvoke("FeedDecrease");
        CancelInvoke("ToiletDecrease");
    }
    //登陆时判断离线时间是否大于十二个小时
    public void CheckOfflineTime()
    {
        if (GameData.curPlayer != null)
        {
            System.TimeSpan span = new System.TimeSpan();
            int periods;
            int index;
            span = System.DateTime.Now.Subtract(GameData.curPlayer.OfflineTime);
            if (span.TotalSeconds - 12 * 3600 > 0)
            {
                // Counts whole 300-second periods past twelve hours: 13 hours offline is 46800 s,
                // 3600 s over the limit, which gives 12 periods.
                periods = Mathf.FloorToInt((float)(span.TotalSeconds - 12 * 3600) / 300);
                for (index = 0; index < GameData.curPlayer.mPet.energyList.Count; index++)
                {
                    // Truncation happens once after multiplying by periods, so a total of 25 over
                    // 12 periods removes 30, where twelve live ticks would remove 24.
                    GameData.curPlayer.mPet.energyList[index] -= (int)(GameData.GetChangeTotalValue((UIMain.FunType)(index + 1)) * 0.1 * periods);
                    if (GameData.curPlayer.mPet.energyList[index] < 0)
                    {
                        GameData.curPlayer.mPet.energyList[index] = 0;
                    }
                }

            }
            // Sent whenever a player exists, even when nothing was deducted.
            Facade.Instance.SendMessageCommand("MainUpdateEnergy", null);
        }
    }
}
