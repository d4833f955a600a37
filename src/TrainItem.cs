/*
 * One entry in the training list. Init maps the list index to a record type and picks a locked,
 * unlocked or finished state from the pet's level and the player's finished trainings. It then
 * wires the entry's button so that tapping an unlocked or finished entry opens the training info
 * window with that type and state. The state setter drives the visuals, so assigning state is what
 * switches the finish mark and the gray or normal icons.
 */
using UnityEngine;

public class TrainItem : UIListItem
{
    /// <summary>
    /// Meaningful values are -1 (locked, gray icons), 0 (unlocked) and 1 (finished, mark shown).
    /// Any other value is stored but leaves the visuals as they were.
    /// </summary>
    private int _state;
    private InternalMsgManager.RecordType type = InternalMsgManager.RecordType.SING;

    public int state
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;

            if (value == 0)
            {
                GameUtility.FindDeepChild(gameObject, "finish").gameObject.SetActive(false);
                GameUtility.FindDeepChild<UISprite_shader>(gameObject, "icon").SetNormal();
                GameUtility.FindDeepChild<UISprite_shader>(gameObject, "di").SetNormal();
            }
            else if (value == 1)
            {
                GameUtility.FindDeepChild(gameObject, "finish").gameObject.SetActive(true);
                 GameUtility.FindDeepChild<UISprite_shader>(gameObject, "icon").SetNormal();
                GameUtility.FindDeepChild<UISprite_shader>(gameObject, "di").SetNormal();
            }
            else if (value == -1)
            {
                GameUtility.FindDeepChild(gameObject, "finish").gameObject.SetActive(false);
                GameUtility.FindDeepChild<UISprite_shader>(gameObject, "icon").SetGray();
                GameUtility.FindDeepChild<UISprite_shader>(gameObject, "di").SetGray();
            }
        }
    }

    public override GameObject Init(int index)
    {
        base.Init(index);

        // The cast assumes the grid child order matches the RecordType values, so the child at
        // index 0 becomes the type whose value is 0.
        type = (InternalMsgManager.RecordType)index;
        Debug.Log("type is" + type);

        // The entry starts locked and can only be raised. The level check may set 0, and the
        // finished check then sets 1 independently, so a finished entry ends at 1 whatever its
        // level.
        state = -1;
        GameUtility.FindDeepChild<UILabel>(gameObject, "trainName").text = "等级" + GameDefine.TrainingLevels[index] + "解锁";

        // The same TrainingLevels value serves as the unlock threshold here and as the key stored
        // in finishedTrainings below.
        if (GameData.curPlayer.mPet.GetLvByType(-1) >= GameDefine.TrainingLevels[index])
        {
            state = 0;
            GameUtility.FindDeepChild<UILabel>(gameObject, "trainName").text = GameDefine.TrainingDesc[index];
        }

        if (GameData.curPlayer.finishedTrainings.Contains(GameDefine.TrainingLevels[index]))
        {
            state = 1;
            GameUtility.FindDeepChild<UILabel>(gameObject, "trainName").text = GameDefine.TrainingDesc[index];
        }

        UIEventListener.Get(GameUtility.FindDeepChild(gameObject, "btn").gameObject).onClick = OnItemClick;

        return gameObject;
    }

    void OnItemClick(GameObject item)
    {
        Debug.Log("state is " + state);
        if (state == -1)
        {
            return;
        }
        // Type and state travel as an object[] that UITrain_Info.ResetWindow unpacks as data[0]
        // and data[1].
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Train_Info, new ShowWindowData(new object[] { type, state }));
    }
}
