/*
 * Records a list entry's index in Init and returns its game object for placement.
 */
using UnityEngine;

/// <summary>
/// 列表条目的基类，记住自己在列表中的序号。
/// </summary>
public class UIListItem : MonoBehaviour
{
    private int mIndex;

    public int index
    {
        get { return mIndex; }
    }

    public virtual GameObject Init(int index)
    {
        mIndex = index;
        return gameObject;
    }
}
