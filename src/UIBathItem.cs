/*
 * Shows one bath item in a list: InitItem or UpdateItem binds a CBathItem and sets the icon tint
 * and overlays from its state. A click toggles selection for state 2 items or asks to unlock state
 * 1 items. Selections are counted in BathLogic.instance.selectBathItemCnt, which every entry
 * shares, and UpdateState re-derives the highlight from a list of selected ids.
 */
using UnityEngine;
using System.Collections.Generic;
using static ConfigData;

public class UIBathItem : UIListItem
{
    /// <summary>
    /// Bound data: its state picks the overlays and the click behaviour, and its id names the icon
    /// sprite and is sent in SelectBathItem messages.
    /// </summary>
    public CBathItem item;

    private int _itemID;

    /// <summary>
    /// Mirrors spriteSelect. It decides whether a click raises or lowers the shared count, and it
    /// makes UpdateItem skip rebinding.
    /// </summary>
    private bool isSelected = false;

    private UISprite icon;

    private GameObject spriteSelect;

    private GameObject spriteUnlock;

    private GameObject spriteUnbuy;
    private void Awake()
	{
        icon = GameUtility.FindDeepChild<UISprite>(gameObject, "icon");
        spriteSelect = GameUtility.FindDeepChild(gameObject, "select").gameObject;
        spriteUnlock = GameUtility.FindDeepChild(gameObject, "unlock").gameObject;
        spriteUnbuy = GameUtility.FindDeepChild(gameObject, "unbuy").gameObject;
    }

    private void Start()
    {
        UIEventListener.Get(this.gameObject).onClick = delegate (GameObject a)
        {
            if (BathLogic.instance.isItemDrop)
            {
                return;
            }

            if (item.state == 2)
            {
                if (!isSelected)
                {
                    // No more than two entries may be selected at once: with the shared count at
                    // 2, clicking an unselected item does nothing.
                    if (BathLogic.instance.selectBathItemCnt >= 2)
                    {
                        return;
                    }
                    BathLogic.instance.selectBathItemCnt++;
                }
                else
                {
                    BathLogic.instance.selectBathItemCnt--;
                }
                isSelected = !isSelected;
                spriteSelect.SetActive(isSelected);
                Facade.Instance.SendMessageCommand("SelectBathItem", new object[] { item.id, isSelected });
            }
            else if(item.state == 1)
            {
                // State 1 items pass this component to the unlock flow. State 0 has no branch, so
                // its clicks do nothing.
                Facade.Instance.SendMessageCommand("ClickUnlockBath", GetComponent<UIBathItem>());
            }
        };
    }

	void Update()
	{
	
	}
    public void UpdateState(List<int> selectItemList)
    {
        // Only the highlight is recomputed here. An empty list deselects, and selectBathItemCnt is
        // not adjusted to match.
        isSelected = false;
        for (int i = 0; i < selectItemList.Count; i++)
        {
            if (selectItemList[i] == item.id)
            {
                isSelected = true;
            }
        }
        spriteSelect.SetActive(isSelected);
    }

    public void InitItem(CBathItem item)
    {
        this.item = item;
        // The sprite name comes from the id, e.g. id 3 gives icon_3.
        icon.spriteName = "icon_" + item.id;
        icon.color = Color.white;
        if (item.state == 1)
        {
            icon.color = Color.white;
            spriteUnlock.SetActive(false);
            spriteUnbuy.SetActive(true);
            GameUtility.FindDeepChild<UILabel>(spriteUnbuy, "Label").text = item.price + string.Empty;
        }
        else if (item.state == 2)
        {
            icon.color = Color.white;
            spriteUnbuy.SetActive(false);
            spriteUnlock.SetActive(false);
        }
        else if (item.state == 0)
        {
            icon.color = Color.black;
            spriteUnbuy.SetActive(false);
        }
        Debug.Log(string.Empty + item.id);
    }

    public void UpdateItem(CBathItem item)
    {
        // A selected entry keeps its current item and visuals, so only unselected entries are
        // rebound.
        if (isSelected)
        {
            return;
        }
        this.item = item;
        icon.spriteName = "icon_" + item.id;
        icon.color = Color.white;
        if (item.state == 1)
        {
            icon.color = Color.white;
            spriteUnlock.SetActive(false);
            spriteUnbuy.SetActive(true);
            GameUtility.FindDeepChild<UILabel>(spriteUnbuy, "Label").text = item.price + string.Empty;
        }
        else if (item.state == 2)
        {
            icon.color = Color.white;
            spriteUnbuy.SetActive(false);
            spriteUnlock.SetActive(false);
        }
        else if (item.state == 0)
        {
            icon.color = Color.black;
            spriteUnbuy.SetActive(false);
        }
    }
}
