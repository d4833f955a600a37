/*
 * Stores the start pose and scale values for a falling collectible; FallReset puts its local
 * position, scale and rotation back to them, and the Inspector context menu can also call it.
 */
using System;
using UnityEngine;

public class Collection : FunObj
{
    [HideInInspector]
    public int id;

    public UnityEngine.Vector3 srcFallPos;//物件初始位置
    public UnityEngine.Vector3 fallEuler;//物件下落时的角度
    public UnityEngine.Vector3 flowPos;//物件翻转时的自转坐标

    public UnityEngine.Vector3 disappearPos;
    public float flushZ;

    public float fallScale;
    public float disappearScale;

    public float centerZ; //便便到了马桶中心（碗口中心）的世界坐标（z方向）

    [UnityEngine.ContextMenu("FallReset")]
    public void FallReset()
    {
        base.transform.localPosition = srcFallPos;
        // fallScale is applied on all three axes, e.g. 0.5 gives a local scale of (0.5, 0.5, 0.5).
        base.transform.localScale = fallScale * UnityEngine.Vector3.one;
        base.transform.localEulerAngles = fallEuler;//物件下落自转角度
    }

    public enum Type
    {
        Shit,
        Toy
    }

}
